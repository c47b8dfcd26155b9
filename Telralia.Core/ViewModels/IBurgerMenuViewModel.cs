using System;

namespace Telralia.Core.ViewModels
{
    /// <summary>
    /// The menu's view model, shared by every page as one singleton.
    /// </summary>
    public interface IBurgerMenuViewModel
    {
    }

    /// <summary>
    /// Decides whether a web view loads a link itself (true) or the link is taken over (false).
    /// </summary>
    public interface IHandleActionForUrlLoad
    {
        bool HandleActionForUrlLoad(Uri uri);
    }
}
