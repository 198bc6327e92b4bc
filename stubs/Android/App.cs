// Stand-in for Mono.Android's Android.App: activities and services with their lifecycle, the
// application object, the manifest attributes, dialogs, notifications and pending intents. The
// phone (Android.StandIn.Phone) creates and drives them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    /// <summary>
    /// The process-wide application context. On Android Application.Context is static; here it is
    /// read through Activity.Application (code inside an activity writes Application.Context, where
    /// the name Application is that member), so it is an instance member.
    /// </summary>
    public class Application : ContextWrapper
    {
        public Context Context => this;
    }

    internal enum LifecycleState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    public class Activity : ContextWrapper
    {
        internal LifecycleState State { get; private set; }

        /// <summary>The application object; Application.Context inside an activity reads through it.</summary>
        public Application Application => Phone.application;

        /// <summary>The intent that started this activity.</summary>
        public Intent Intent { get; set; }

        internal bool IsFinishing { get; private set; }

        /// <summary>Ends the activity; the phone destroys it in a later main-thread message.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            Phone.looper.Post(() => Phone.finishActivity(this));
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>Runs at once on the main thread, else posts there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Phone.looper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Phone.looper.Post(action);
            }
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal void performCreate()
        {
            State = LifecycleState.Created;
            OnCreate(null);
        }

        internal void performStart()
        {
            State = LifecycleState.Started;
            OnStart();
        }

        internal void performRestart()
        {
            OnRestart();
        }

        internal void performResume()
        {
            State = LifecycleState.Resumed;
            OnResume();
        }

        internal void performPause()
        {
            State = LifecycleState.Paused;
            OnPause();
        }

        internal void performStop()
        {
            State = LifecycleState.Stopped;
            OnStop();
        }

        internal void performDestroy()
        {
            State = LifecycleState.Destroyed;
            OnDestroy();
        }
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    public class Dialog
    {
        internal bool IsShowing { get; set; }

        /// <summary>Whether the back key closes it; true unless set.</summary>
        internal bool Cancelable { get; private set; } = true;

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public virtual void Show()
        {
            IsShowing = true;
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
        }
    }

    /// <summary>A dialog with a message and buttons; there is no screen to press them on, so showing it is an event.</summary>
    public class AlertDialog : Dialog
    {
        internal string Message { get; set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public override void Show()
        {
            base.Show();
            Phone.emit("dialog: " + Message);
        }

        public class Builder
        {
            private readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                return this;
            }

            public AlertDialog Create()
            {
                return dialog;
            }
        }
    }

    /// <summary>A spinner with a message; Phone.ProgressDialogMessage tells the one showing.</summary>
    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context)
        {
            Owner = context;
        }

        /// <summary>The activity it shows over; it goes when that activity is destroyed.</summary>
        internal Context Owner { get; }

        public override void Show()
        {
            IsShowing = true;
            Phone.progressDialogShown(this, true);
        }

        public override void Dismiss()
        {
            IsShowing = false;
            Phone.progressDialogShown(this, false);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000
    }

    /// <summary>
    /// An intent that the phone sends later for the app. As on Android, asking again for the same
    /// request code and an equal intent (same target, action and data; extras do not count) gives
    /// the existing one, with its first extras unless UpdateCurrent replaces them. A OneShot one is
    /// cancelled once sent.
    /// </summary>
    public sealed class PendingIntent
    {
        private readonly int requestCode;
        private readonly PendingIntentFlags flags;

        private PendingIntent(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.requestCode = requestCode;
            this.flags = flags;
            Intent = intent;
        }

        /// <summary>The intent it sends (not in Android's API: the device and tests read it).</summary>
        public Intent Intent { get; }

        internal bool IsCanceled { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (Phone.pendingIntents)
            {
                PendingIntent existing = Phone.pendingIntents.Find(p => p.requestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                    {
                        existing.Intent.ReplaceExtras(intent);
                    }
                    return existing;
                }
                var created = new PendingIntent(requestCode, new Intent(intent), flags);
                Phone.pendingIntents.Add(created);
                return created;
            }
        }

        internal void Cancel()
        {
            lock (Phone.pendingIntents)
            {
                IsCanceled = true;
                Phone.pendingIntents.Remove(this);
            }
        }

        public void Send()
        {
            if (IsCanceled)
            {
                throw new CanceledException();
            }
            if ((flags & PendingIntentFlags.OneShot) != 0)
            {
                Cancel();
            }
            Phone.startActivity(new Intent(Intent));
        }

        public class CanceledException : Exception
        {
            public CanceledException() : base("PendingIntent was canceled")
            {
            }
        }
    }

    /// <summary>A notification as built; Id is set when it is posted.</summary>
    public class Notification
    {
        public int Id { get; internal set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public PendingIntent ContentIntent { get; private set; }
        internal bool AutoCancel { get; private set; }
        internal long When { get; private set; }
        internal int SmallIcon { get; private set; }
        internal Bitmap LargeIcon { get; private set; }
        internal Android.Net.Uri Sound { get; private set; }

        public class Builder
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                notification.AutoCancel = autoCancel;
                return this;
            }

            public Builder SetLargeIcon(Bitmap icon)
            {
                notification.LargeIcon = icon;
                return this;
            }

            public Builder SetWhen(long when)
            {
                notification.When = when;
                return this;
            }

            public Builder SetSound(Android.Net.Uri sound)
            {
                notification.Sound = sound;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Notification Build()
            {
                return notification;
            }
        }
    }

    public class NotificationManager
    {
        private NotificationManager()
        {
        }

        public static NotificationManager FromContext(Context context)
        {
            return new NotificationManager();
        }

        /// <summary>Shows it; one already shown with the same id is replaced.</summary>
        public void Notify(int id, Notification notification)
        {
            Phone.notify(id, notification);
        }
    }
}
