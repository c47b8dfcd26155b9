namespace Telralia.Core.Services
{
    /// <summary>
    /// Closes the burger menu.
    /// </summary>
    public interface IBurgerMenuService
    {
        void Close();
    }

    /// <summary>
    /// Clears the web view's cache.
    /// </summary>
    public interface IWebviewService
    {
        void ClearCache();
    }

    /// <summary>
    /// The platform's QR code scanner, handed to the web pages.
    /// </summary>
    public interface IQRScannerService
    {
    }

    /// <summary>
    /// Installs the app's handler for received push messages.
    /// </summary>
    public interface IPushNoticationHandler
    {
        void Setup();
    }
}
