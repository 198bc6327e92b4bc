/*
 * Launcher activity shown with the splash theme. On each resume it waits 500 ms on a background
 * task, then starts MainActivity on the UI thread and finishes itself. It also holds a permission
 * flow: checkPermission checks phone state first and accounts second. It either requests both
 * permissions, shows a rationale dialog first, or sends the user to the app's settings page once a
 * never-ask-again flag is stored. OnRequestPermissionsResult opens MainActivity only when both
 * permissions are granted, and otherwise records the never-ask-again state for the permission that
 * was denied and closes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using TorteTra.Droid;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorteTra.Droid.DependencyService;
using Plugin.DeviceInfo;
using Android.Views;
using Android.Graphics;
using Android.Util;
using Android.Support.V4.Content;
using Android;
using Android.Support.V4.App;
using Android.Annotation;
using TorteTra.Droid.utilities;

namespace TorteTra.Droid
{
    /// <summary>
    /// MainLauncher makes this the app's entry point. Orientation and screen-size changes are
    /// handled without recreating the activity, and the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "TorteTra", Icon = "@drawable/ic_launcher", MainLauncher = true, Theme = "@style/splashTheme",ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        private SharedPreferencesUtil prefUtil;


        /// <summary>
        /// Every request asks for both permissions in this order, so grantResults index 0 is phone
        /// state and index 1 is accounts.
        /// </summary>
        private string[] permissions =
        {
            Manifest.Permission.ReadPhoneState,
            Manifest.Permission.GetAccounts
        };

        private const string READ_PHONE_STATE_PERMISSION = Manifest.Permission.ReadPhoneState;
        private const string GET_ACCOUNTS_PERMISSION = Manifest.Permission.GetAccounts;
        /// <summary>
        /// One request code covers both permissions, including the accounts branch and the dialog's
        /// retry.
        /// </summary>
        private const int REQUEST_ID_READ_PHONE_STATE_PERMISSION = 1001;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

        }

        protected override void OnResume()
        {
            base.OnResume();

            prefUtil = new SharedPreferencesUtil(this);

            // Created without starting, so the UI-thread continuation is attached before the delay
            // begins at Start().
            Task startupWork = new Task(() =>
            {
                // Blocks a thread-pool thread for 500 ms, not the UI thread.
                Task.Delay(500).Wait();
            });

            //Continue in UI thread after finishing task
            startupWork.ContinueWith(t =>
            {
                // Runs on the scheduler captured from OnResume's synchronization context, so the
                // activity switch happens on the UI thread.
                StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                Finish();
            }, TaskScheduler.FromCurrentSynchronizationContext());

            startupWork.Start();
        }

        /// <summary>
        /// Accounts are checked only after phone state is granted. MainActivity opens from here
        /// only when both are already granted.
        /// </summary>
        private void checkPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, READ_PHONE_STATE_PERMISSION) != (int)Permission.Granted)
            {
                // With no never-ask-again flag stored, the system dialog can still appear. A
                // rationale is shown first when Android reports an earlier denial.
                if (!PermissionUtil.getIfUserCheckedNeverAskAgainForReadPhoneStatePermission(this))
                {
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(this, READ_PHONE_STATE_PERMISSION))
                    {
                        showAlertDialog("You should allow Read Phone State permission to receive notifications.");
                    }
                    else
                    {
                        ActivityCompat.RequestPermissions(this, permissions, REQUEST_ID_READ_PHONE_STATE_PERMISSION);
                    }
                }
                else
                {
                    // The flag is stored, so the system dialog would not appear again. OK opens
                    // this app's settings page, and both buttons finish the activity.
                    var alert = "You should allow Read Phone State permission to receive notifications.";
                    var dialog = new AlertDialog.Builder(this);
                    dialog.SetMessage(alert);
                    dialog.SetCancelable(false);
                    dialog.SetPositiveButton("OK", delegate (Object senderAlert, DialogClickEventArgs args)
                    {
                        var intent = new Intent();
                        intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
                        intent.AddCategory(Intent.CategoryDefault);
                        // The "package:" URI points the settings screen at this app's own details
                        // page.
                        intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
                        intent.AddFlags(ActivityFlags.NewTask);
                        intent.AddFlags(ActivityFlags.NoHistory);
                        intent.AddFlags(ActivityFlags.ExcludeFromRecents);
                        this.StartActivity(intent);
                        Finish();
                    });
                    dialog.SetNegativeButton("Cancel", delegate (Object senderAlert, DialogClickEventArgs args)
                    {
                        Finish();
                    });

                    dialog.Create().Show();
                }
            }
            else if (ContextCompat.CheckSelfPermission(this, GET_ACCOUNTS_PERMISSION) != (int)Permission.Granted)
            {
                // Same decision as for phone state, using the accounts never-ask-again flag.
                if (!PermissionUtil.getIfUserCheckedNeverAskAgainForGetAccountsPermission(this))
                {
                    if (ActivityCompat.ShouldShowRequestPermissionRationale(this, GET_ACCOUNTS_PERMISSION))
                    {
                        showAlertDialog("You should allow Get Accounts permission to receive notifications.");
                    }
                    else
                    {
                        // Requests both permissions again. Phone state is already granted, so it
                        // comes back granted at index 0.
                        ActivityCompat.RequestPermissions(this, permissions, REQUEST_ID_READ_PHONE_STATE_PERMISSION);
                    }
                }
                else
                {
                    var alert = "You should allow Get Accounts permission to receive notifications.";
                    var dialog = new AlertDialog.Builder(this);
                    dialog.SetMessage(alert);
                    dialog.SetCancelable(false);
                    dialog.SetPositiveButton("OK", delegate (Object senderAlert, DialogClickEventArgs args)
                    {
                        var intent = new Intent();
                        intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
                        intent.AddCategory(Intent.CategoryDefault);
                        intent.SetData(Android.Net.Uri.Parse("package:" + PackageName));
                        intent.AddFlags(ActivityFlags.NewTask);
                        intent.AddFlags(ActivityFlags.NoHistory);
                        intent.AddFlags(ActivityFlags.ExcludeFromRecents);
                        this.StartActivity(intent);
                        Finish();
                    });
                    dialog.SetNegativeButton("Cancel", delegate (Object senderAlert, DialogClickEventArgs args)
                    {
                        Finish();
                    });

                    dialog.Create().Show();
                }
            }
            else
            {
                StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                Finish();
            }
        }


        private void showAlertDialog(string message)
        {
            var dialog = new AlertDialog.Builder(this);
            dialog.SetMessage(message);
            dialog.SetCancelable(false);
            dialog.SetPositiveButton("OK", delegate (Object senderAlert, DialogClickEventArgs args)
            {
                // OK repeats the request for both permissions, and the result comes back through
                // OnRequestPermissionsResult. Cancel closes the splash without opening
                // MainActivity.
                ActivityCompat.RequestPermissions(this, permissions, REQUEST_ID_READ_PHONE_STATE_PERMISSION);

            });
            dialog.SetNegativeButton("Cancel", delegate (Object senderAlert, DialogClickEventArgs args)
            {
                Finish();
            });

            dialog.Create().Show();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Only results for this activity's own request code are handled.
            if (requestCode == SplashActivity.REQUEST_ID_READ_PHONE_STATE_PERMISSION)
            {
                // Both indexes must be granted. A single grant leads to one of the denial branches
                // below.
                if (grantResults[0] == global::Android.Content.PM.Permission.Granted && grantResults[1] == global::Android.Content.PM.Permission.Granted)
                {
                    StartActivity(new Intent(Application.Context, typeof(MainActivity)));
                    Finish();
                }
                else if (grantResults[0] == global::Android.Content.PM.Permission.Denied)
                {
                    // Right after a denial, a false rationale answer means the user chose not to
                    // be asked again. Storing true sends the next checkPermission down the
                    // settings path.
                    if (!ActivityCompat.ShouldShowRequestPermissionRationale(this, READ_PHONE_STATE_PERMISSION))
                    {
                        PermissionUtil.setIfUserCheckedNeverAskAgainForReadPhoneStatePermission(this, true);
                    }
                    else
                    {
                        PermissionUtil.setIfUserCheckedNeverAskAgainForReadPhoneStatePermission(this, false);
                    }
                    // Any denial closes the splash without opening MainActivity.
                    Finish();
                }
                else if (grantResults[1] == global::Android.Content.PM.Permission.Denied)
                {
                    // Reached only when phone state was granted but accounts was denied. The
                    // never-ask-again flag is recorded the same way.
                    if (!ActivityCompat.ShouldShowRequestPermissionRationale(this, GET_ACCOUNTS_PERMISSION))
                    {
                        PermissionUtil.setIfUserCheckedNeverAskAgainForGetAccountsPermission(this, true);
                    }
                    else
                    {
                        PermissionUtil.setIfUserCheckedNeverAskAgainForGetAccountsPermission(this, false);
                    }
                    Finish();
                }
            }
        }
    }
}
