/*
 * Contract for storing the FCM token, its sent flag and the notification setting.
 * ISharedPrefs_droid implements it on Android, with caller-chosen keys.
 */
using System;

namespace TorteTra
{
    public interface ISharePrefs
    {
        void storeFcmToken(string token, string key);

        String getFcmToken(string key);


        void setFcmTokenSentToServer(bool flag, string key);

        bool isFcmTokenSentToServer(string key);

        void setNotificationSetting(bool isTrue);

        Boolean getNotificationSetting();
    }
}
