/*
 * Closing the menu only raises Closed; when nothing subscribes, the null-conditional call does
 * nothing.
 */
using System;
using Telralia.Core.Services;

namespace Telralia.Droid.Services
{
	/// <summary>
	/// Close raises Closed.
	/// </summary>
	public class BurgerMenuService : IBurgerMenuService
	{
		public event EventHandler Closed;

		public void Close()
		{
			Closed?.Invoke(this, EventArgs.Empty);
		}
	}
}
