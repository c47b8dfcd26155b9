using System;

namespace Telrotec.MvvmCross.Plugins.Analytics.Enums
{
	/// <summary>
	/// Event Action that is being taken.
	/// </summary>
	public enum EventAction
	{
		/// <summary>
		/// Action of product details being viewed.
		/// </summary>
		Detail = 0,
		/// <summary>
		/// Action is a click when user gets to the page with intention of going to another product details.
		/// </summary>
		Click = 1,
		/// <summary>
		/// Action of product being added to cart or wish list.
		/// </summary>
		Add = 2,
		/// <summary>
		/// Action of product being removed from cart or wishlist.
		/// </summary>
		Remove = 3,
		/// <summary>
		/// Products in cart page.
		/// </summary>
		Checkout = 4,
		/// <summary>
		/// Products were added to cart and user has checked out cart.
		/// </summary>
		Checkout_option = 5,
		/// <summary>
		/// A valid credit card was accepted and purchase has completed.
		/// </summary>
		Purchase = 6,
		/// <summary>
		/// Product that the user wanted to return and product was refunded.
		/// </summary>
		Refund = 7,
	}

	/// <summary>
	/// Type of hit that is being recorded.
	/// </summary>
	public enum HitType
	{
		/// <summary>
		/// Action of a page view.
		/// </summary>
		Pageview = 0,
		/// <summary>
		/// Action is a event that occured.
		/// </summary>
		Event = 1,
		/// <summary>
		/// Action of a social hit is being recorded.
		/// </summary>
		Social = 2,
		/// <summary>
		/// Action of a transaction.
		/// </summary>
		Transaction = 3,
		/// <summary>
		/// Action relating to a required item.
		/// </summary>
		Item = 4,
		/// <summary>
		/// Action being recorded about the occurance of an exception.
		/// </summary>
		Exception = 5,
		/// <summary>
		/// Action indicating an application view form being taken
		/// </summary>
		Appview = 6,
		/// <summary>
		/// Action recordiung timing events across the application.
		/// </summary>
		Timing = 7,
	}
}
