// Stand-in for the Plugin.FirebasePushNotification package, which NuGet does not serve here. Only the
// members the app calls. Registering gives a generated token of fixed format ("standin-" + 32 hex
// digits); subscribed and unsubscribed topics are recorded. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.FirebasePushNotification
{
    public interface IFirebasePushNotification
    {
        string Token { get; }
        void RegisterForPushNotifications();
        Task<string> GetTokenAsync();
        void Subscribe(string topic);
        void Unsubscribe(string topic);
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; set; } = new FirebasePushNotificationStandIn();
    }

    public class FirebasePushNotificationStandIn : IFirebasePushNotification
    {
        public string Token { get; private set; }
        public bool IsRegistered { get; private set; }
        public List<string> SubscribedTopics { get; } = new List<string>();
        public List<string> UnsubscribedTopics { get; } = new List<string>();

        public void RegisterForPushNotifications()
        {
            IsRegistered = true;
            Token ??= NewToken();
        }

        /// <summary>
        /// The device has a token even before registering, as the real service does.
        /// </summary>
        public Task<string> GetTokenAsync()
        {
            Token ??= NewToken();
            return Task.FromResult(Token);
        }

        public void Subscribe(string topic)
        {
            SubscribedTopics.Add(topic);
        }

        public void Unsubscribe(string topic)
        {
            UnsubscribedTopics.Add(topic);
        }

        private static string NewToken()
        {
            return "standin-" + Guid.NewGuid().ToString("N");
        }
    }
}
