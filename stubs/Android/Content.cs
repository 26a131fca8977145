// Stand-in of Android.Content and the system services the app asks its Context for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Platform;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, SingleTop = 0x20000000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string WindowService = "window";
        public const string TelephonyService = "phone";

        public Context ApplicationContext => Application.Context;
        public string PackageName => "com.belvedex.atknews";
        public Resources Resources { get; } = new Resources();
        public AssetManager Assets { get; } = new AssetManager();

        public void StartActivity(Intent intent) => Phone.Start(intent, -1, null);

        public void StartService(Intent intent) => Phone.StartService(intent);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case AudioService: return new Media.AudioManager();
                case WindowService: return Views.WindowManager.Instance;
                case TelephonyService: return new Telephony.TelephonyManager();
                default: return null;
            }
        }

        public Permission CheckSelfPermission(string permission) => PermissionCheck.Check(permission);
    }

    public class ContextWrapper : Context { }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";

        public Intent() { }

        public Intent(Context context, Type type)
        {
            ComponentType = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Type ComponentType { get; }
        public string Action { get; private set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public Bundle Extras { get; } = new Bundle();
        internal Intent Target { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            Extras.values[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.GetString(name);

        public Intent AddFlags(ActivityFlags flags) => this;

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser) { Target = target }.PutExtra("android.intent.extra.TITLE", title);

        internal string Describe()
        {
            string text = Action + (Data != null ? " data=" + Data : "") + (Type != null ? " type=" + Type : "")
                + string.Concat(Extras.values.Select(p => " " + p.Key + "=" + p.Value.Replace("\r", "").Replace("\n", "\\n")));
            return Target == null ? text : text + " [" + Target.Describe() + "]";
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept as a JSON file in the phone's data folder, so they last between starts.</summary>
    sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        static readonly object sync = new object();
        readonly string file;
        readonly Dictionary<string, string> changes = new Dictionary<string, string>();

        public SharedPreferences(string name)
        {
            file = Path.Combine(Phone.DataDir, "shared_prefs", name + ".json");
        }

        Dictionary<string, string> Read() => File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        public string GetString(string key, string defValue)
        {
            lock (sync) { return Read().TryGetValue(key, out string value) ? value : defValue; }
        }

        public ISharedPreferencesEditor Edit() => this;

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            changes[key] = value;
            return this;
        }

        public bool Commit()
        {
            lock (sync)
            {
                var values = Read();
                foreach (var change in changes)
                {
                    values[change.Key] = change.Value;
                }
                changes.Clear();
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonSerializer.Serialize(values));
            }
            return true;
        }

        public void Apply() => Commit();
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    static class PermissionCheck
    {
        internal static Permission Check(string permission)
        {
            if (permission == Manifest.Permission.SystemAlertWindow)
            {
                return Android.Provider.Settings.CanDrawOverlays(null) ? Permission.Granted : Permission.Denied;
            }
            return !Manifest.Permission.IsRuntime(permission) || Phone.Setting(permission) == "granted" ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Android.Platform.Resource.Path("Assets", fileName));
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => Phone.ScreenWidth;
        public int HeightPixels => Phone.ScreenHeight;
        public float Density => Phone.Density;
    }

    public enum ComplexUnitType { Dip = 1 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => value * metrics.Density;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string text) => new Uri(text);

        public static Uri FromFile(string path) => new Uri("file://" + System.IO.Path.GetFullPath(path));

        public string Path => new System.Uri(text).LocalPath;

        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionManageOverlayPermission = "android.settings.action.MANAGE_OVERLAY_PERMISSION";

        public static bool CanDrawOverlays(Android.Content.Context context) => Phone.Setting("overlay") == "allowed";
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => Phone.DeviceId;
    }
}
