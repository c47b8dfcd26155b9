namespace Telralia.Core.Settings
{
    /// <summary>
    /// The shop the app wraps and the keys it registers for push with.
    /// </summary>
    public interface IAppSettings
    {
        /// <summary>
        /// A composite format string; ShopId fills its {0} placeholder.
        /// </summary>
        string BaseUrl { get; }
        string ShopId { get; }
        string SecretToken { get; }
        string AndroidSenderID { get; }
        string ApplicationId { get; }
        string ApiKey { get; }
        string DatabaseUrl { get; }
        string StorageBucket { get; }
    }
}
