using System;
using Telralia.Core.Services;

namespace Telralia.Droid.Services
{
	/// <summary>
	/// The menu view listens to Closed and closes itself.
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
