// Stand-in of the Java bridge types (Java.Lang, Android.Runtime), Android.OS and the types that the
// app's `using static` and alias lines name.
using System;
using Android.Platform;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// This does nothing here, whereas in Xamarin.Android it releases the handle to the Java
        /// peer.
        /// </summary>
        public void Dispose() { }
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action action)
        {
            this.action = action;
        }

        public void Run() => action();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object { }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        internal readonly System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();

        public string GetString(string key) => values.TryGetValue(key, out string value) ? value : null;
    }

    public interface IBinder { }

    public sealed class Looper
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// The looper is ignored, so Post always goes to the UI queue.
        /// </summary>
        public Handler(Looper looper) { }

        public bool Post(Action action)
        {
            Phone.Post(action);
            return true;
        }
    }

    public enum BuildVersionCodes { O = 26 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This always reports API 26, whatever the device.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }

    public static class Environment { }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Internet = "android.permission.INTERNET";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string WakeLock = "android.permission.WAKE_LOCK";
            public const string SystemAlertWindow = "android.permission.SYSTEM_ALERT_WINDOW";
            public const string ReceiveBootCompleted = "android.permission.RECEIVE_BOOT_COMPLETED";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";

            /// <summary>Dangerous permissions are asked of the user at run time; normal ones come with the install.</summary>
            internal static bool IsRuntime(string permission) => permission == WriteExternalStorage || permission == ReadExternalStorage || permission == ReadPhoneState;
        }
    }
}

namespace Android.App
{
    public class AlertDialog { }
}

namespace Android.Support.V7.App
{
    public class AlertDialog { }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar { }
}

namespace Android.Widget
{
    public enum Orientation { Horizontal, Vertical }
}

namespace Android.Provider
{
    public static class ContactsContract
    {
        public static class CommonDataKinds { }
    }
}

namespace Android.Renderscripts
{
    public class Allocation { }
}

namespace Android.Support.Design.Widget
{
    public class NavigationView { }
}

namespace Android.Net.Wifi
{
    public class WifiEnterpriseConfig { }
}
