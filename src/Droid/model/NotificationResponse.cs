/*
 * Shape of the JSON in an FCM "message" entry, which FirebaseMessagingService_Android deserializes
 * to build the notification and its tap target.
 */
namespace TorteTra.Droid.model
{
    public class NotificationResponse
    {
        public string title { get; set; }
        public string message { get; set; }
        public string newsId { get; set; }
        public string send_date { get; set; }
        public int notificationId { get; set; }

        public NotificationResponse()
        {
        }
    }
}
