// Stand-in of Android.App: activities with their back stack and results, services, receivers and the
// attributes that register them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Platform;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public enum StartCommandResult { Sticky = 1 }

    [Flags]
    public enum StartCommandFlags { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; internal set; }
    }

    public class Activity : ContextWrapper
    {
        bool finished;

        public Intent Intent { get; set; }
        public View ContentView { get; private set; }
        internal Activity Caller;
        internal int RequestCode;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        public readonly List<Android.Support.V4.App.DialogFragment> Dialogs = new List<Android.Support.V4.App.DialogFragment>();

        internal bool NoHistory => GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;

        internal virtual void Create() => OnCreate(null);

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.From(this).Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Start(intent, requestCode, this);

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (!finished)
            {
                finished = true;
                Phone.Finished(this);
            }
        }

        public virtual void OnBackPressed() => Finish();

        public void RunOnUiThread(Action action)
        {
            if (Phone.IsUiThread) action();
            else Phone.Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable runnable) => RunOnUiThread(runnable.Run);

        public virtual bool DispatchTouchEvent(MotionEvent ev) => true;

        public void RequestPermissions(string[] permissions, int requestCode) => Phone.RequestPermissions(this, permissions, requestCode);

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>True once the user has denied the permission.</summary>
        public bool ShouldShowRequestPermissionRationale(string permission) => Phone.Setting(permission) == "denied";
    }

    public class Dialog : Java.Lang.Object
    {
        public Window Window { get; } = new Window();
    }

    public abstract class Service : ContextWrapper
    {
        int starts;

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public virtual void OnDestroy() { }

        public abstract IBinder OnBind(Intent intent);

        public void StopSelf() => Phone.StopService(this);

        internal virtual void Deliver(Intent intent) => OnStartCommand(intent, 0, ++starts);
    }

    /// <summary>Handles each intent on a worker thread, then stops itself.</summary>
    public abstract class IntentService : Service
    {
        protected IntentService(string name) { }

        protected abstract void OnHandleIntent(Intent intent);

        public override IBinder OnBind(Intent intent) => null;

        internal override void Deliver(Intent intent)
        {
            var thread = Phone.BeginRequest();
            new Thread(() =>
            {
                try { OnHandleIntent(intent); }
                catch (Exception e) { Phone.Log("crash: " + e.GetType().Name + ": " + e.Message); }
                finally
                {
                    StopSelf();
                    Phone.EndRequest(thread);
                }
            }).Start();
        }
    }
}
