/*
 * Runs FCM registration work off the UI thread. sendTokenToServer starts a BackgroundWorker whose
 * DoWork calls registerFcm with the given context and logs when the work is completed.
 * isNetworkAvailable reports whether the device's active network is connected or still connecting.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Firebase.Iid;
using Firebase.Messaging;
using TorteTra.Droid.utilities;
using TorteTra.Droid.model;
using Newtonsoft.Json;
using Android.Support.V4.Content;
using Android;
using Android.Support.V4.App;
using Android.Widget;
using Android.Support.V4.Content.Res;
using System.Net.Http;
using System.ComponentModel;
using Android.Net;

namespace TorteTra.Droid.FCM
{
    public partial class RegisterFcm
    {
        private static string TAG = "RegisterFcm";

        public RegisterFcm()
        {
        }

        public void sendTokenToServer(Context context)
        {

            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += (sender, e) =>
            {
                AppLog.writeLog(TAG, "Getting data from server");
                registerFcm(context);
            };

            // The completion log is written even when DoWork threw, because BackgroundWorker puts
            // that exception into args.Error instead of raising it.
            bgw.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs args) { AppLog.writeLog(TAG, "work completed"); };
            bgw.RunWorkerAsync();
        }

        public bool isNetworkAvailable(Context context)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            // Returns false when there is no active network at all.
            return activeNetworkInfo != null && activeNetworkInfo.IsConnectedOrConnecting;
        }


    }
}
