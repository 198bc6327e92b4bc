using System;
using System.Net.Http;
using System.Text;
using Android.Content;
using Newtonsoft.Json;
using TorteTra.Droid.model;
using TorteTra.Droid.utilities;

namespace TorteTra.Droid.FCM
{
    public partial class RegisterFcm
    {
        /// <summary>
        /// Runs on the BackgroundWorker thread. Posts the stored token, the version name, the
        /// primary email and the device id; only a reply with status success sets the sent flag.
        /// The sending flag is 1 while the request runs and 0 after it, whatever the outcome.
        /// </summary>
        private void registerFcm(Context context)
        {
            SharedPreferencesUtil prefUtil = new SharedPreferencesUtil(context);

            if (!isNetworkAvailable(context))
            {
                AppLog.writeLog(TAG, "No network, token not sent");
                return;
            }

            prefUtil.setFcmTokenSendingToServer(1);
            try
            {
                TokenDetail tokenDetail = new TokenDetail
                {
                    regid = AppUtil_Android.getFcmToken(context),
                    appversion = AppUtil_Android.getVersionName(context),
                    email = AppUtil_Android.getPrimaryEmail(context),
                    deviceid = AppUtil_Android.getDeviceId(context),
                    devicetype = "android"
                };

                // ApiConstants holds the full address; AppConstants_Android's shorter host is not used.
                using (HttpClient client = new HttpClient())
                {
                    StringContent content = new StringContent(JsonConvert.SerializeObject(tokenDetail), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = client.PostAsync(ApiConstants.URL_ANDROID_FCM, content).Result;
                    string responseText = response.Content.ReadAsStringAsync().Result;
                    AppLog.writeLog(TAG, "Response: " + responseText);

                    FcmRegisterResponse fcmRegisterResponse = JsonConvert.DeserializeObject<FcmRegisterResponse>(responseText);
                    if (fcmRegisterResponse != null && fcmRegisterResponse.status.ToLower().Equals("success"))
                    {
                        prefUtil.setFcmTokenSentToServer(1);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.writeLog(TAG, "Exception::" + ex.Message);
            }
            finally
            {
                prefUtil.setFcmTokenSendingToServer(0);
            }
        }
    }
}
