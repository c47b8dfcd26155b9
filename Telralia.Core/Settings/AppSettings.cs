/*
 * Supplies fixed values for every shop setting: a page address format whose {0} becomes ShopId
 * "1", a push secret, and the Firebase keys used for push registration.
 */
namespace Telralia.Core.Settings
{
    public class AppSettings : IAppSettings
    {
        public string BaseUrl => "https://shop.example/?ShopID={0}";
        public string ShopId => "1";
        public string SecretToken => "shop-push-secret";
        public string AndroidSenderID => "100000000001";
        public string ApplicationId => "1:100000000001:android:0000000000000001";
        public string ApiKey => "shop-api-key";
        public string DatabaseUrl => "https://shop-app.firebaseio.example";
        public string StorageBucket => "shop-app.appspot.example";
    }
}
