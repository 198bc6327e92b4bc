// Stand-in for Xamarin.Firebase.Iid and Xamarin.Firebase.Messaging: the token, topic subscriptions
// and the service base classes that the phone stand-in delivers token refreshes and push messages to.
using System.Collections.Generic;
using Android.App;
using Android.StandIn;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        private FirebaseInstanceId()
        {
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The token Firebase gave the phone last (Phone.RefreshToken), or null before any.</summary>
        public string Token => Phone.firebaseToken;
    }

    /// <summary>Gets OnTokenRefresh when Firebase gives a new token.</summary>
    public class FirebaseInstanceIdService : Service
    {
        internal const string InstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";

        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        private FirebaseMessaging()
        {
        }

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>Recorded in Phone.Topics.</summary>
        public void SubscribeToTopic(string topic)
        {
            Phone.subscribe(topic);
        }
    }

    public class RemoteMessage
    {
        internal RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data;
        }

        public string From { get; }

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>Gets OnMessageReceived for each push message.</summary>
    public class FirebaseMessagingService : Service
    {
        internal const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}
