// Stand-in: the phone's system side (UI looper, activity manager, permissions, log of what the app
// asked of the system). The Device drives it; the app reaches it only through the Android types.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Platform
{
    public static class Phone
    {
        public const string DeviceId = "358240051111110";
        public const int ScreenWidth = 1080, ScreenHeight = 1920;
        public const float Density = 2.0f;

        static MainThread main;
        static readonly List<string> log = new List<string>();

        public static Assembly App { get; private set; }
        public static string DataDir { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<View> Overlays = new List<View>();
        public static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        static (Activity activity, string[] permissions, int code)? pendingPermission;
        static (Activity activity, int code, string action)? pendingExternal;
        internal static bool LayoutDirty;

        public static bool IsUiThread => Thread.CurrentThread == main?.Thread;

        /// <summary>Starts the phone afresh for the app in the given assembly, keeping its data in dataDir.</summary>
        public static void Boot(Assembly app, string dataDir)
        {
            main?.Stop();
            App = app;
            DataDir = dataDir;
            Directory.CreateDirectory(dataDir);
            Resource.Load(app);
            Activities.Clear();
            Overlays.Clear();
            Services.Clear();
            pendingPermission = null;
            pendingExternal = null;
            TakeLog();
            Application.Context = new Application();
            main = new MainThread();
        }

        public static void Shutdown() => main?.Stop();

        public static void Post(Action action) => main.Post(action);

        /// <summary>Runs an action on the UI thread and waits for it.</summary>
        public static T Invoke<T>(Func<T> func)
        {
            T result = default;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            return error == null ? result : throw error;
        }

        /// <summary>Counts work in flight until EndRequest, so the phone is not taken to be idle.</summary>
        internal static MainThread BeginRequest()
        {
            var thread = main;
            Interlocked.Increment(ref thread.Pending);
            return thread;
        }

        internal static void EndRequest(MainThread thread) => Interlocked.Decrement(ref thread.Pending);

        /// <summary>Waits until the UI queue is empty, nothing is in flight and no pool work waits, for a short quiet spell.</summary>
        public static bool WaitIdle(TimeSpan limit)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var quiet = System.Diagnostics.Stopwatch.StartNew();
            while (watch.Elapsed < limit)
            {
                if (!main.Idle || ThreadPool.PendingWorkItemCount > 0)
                {
                    quiet.Restart();
                }
                else if (quiet.ElapsedMilliseconds > 150)
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return false;
        }

        public static void Log(string line)
        {
            lock (log) { log.Add(line); }
        }

        public static List<string> TakeLog()
        {
            lock (log)
            {
                var lines = log.ToList();
                log.Clear();
                return lines;
            }
        }

        public static Activity Top => Activities.LastOrDefault();

        // ---- activities ----
        internal static void Start(Intent intent, int requestCode, Activity caller)
        {
            if (intent.ComponentType == null)
            {
                Log("intent: " + intent.Describe());
                string action = intent.Action == Intent.ActionChooser ? intent.Target?.Action : intent.Action;
                if (caller != null && (action == Intent.ActionGetContent || action == Android.Provider.Settings.ActionManageOverlayPermission))
                {
                    pendingExternal = (caller, requestCode, action);
                    if (caller.NoHistory)
                    {
                        caller.Finish();
                    }
                }
                return;
            }
            Post(() =>
            {
                var leaving = Top;
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                Activities.Add(activity);
                if (leaving != null && leaving.NoHistory)
                {
                    leaving.Finish();
                }
                activity.Create();
            });
        }

        /// <summary>The user leaves the open chooser or setting screen of that action (data null: nothing chosen).</summary>
        public static bool AnswerExternal(string action, Intent data)
        {
            if (pendingExternal?.action != action)
            {
                return false;
            }
            var (activity, code, _) = pendingExternal.Value;
            pendingExternal = null;
            if (Activities.Contains(activity))
            {
                Post(() => activity.DeliverResult(code, data == null ? Result.Canceled : Result.Ok, data));
            }
            return true;
        }

        internal static void Finished(Activity activity)
        {
            Activities.Remove(activity);
            if (activity.Caller != null && Activities.Contains(activity.Caller))
            {
                var caller = activity.Caller;
                Post(() => caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
            }
        }

        // ---- services ----
        internal static void StartService(Intent intent)
        {
            Post(() =>
            {
                if (!Services.TryGetValue(intent.ComponentType, out Service service))
                {
                    service = (Service)Activator.CreateInstance(intent.ComponentType);
                    Services[intent.ComponentType] = service;
                    service.OnCreate();
                }
                service.Deliver(intent);
            });
        }

        internal static void StopService(Service service)
        {
            Post(() =>
            {
                if (Services.TryGetValue(service.GetType(), out Service running) && running == service)
                {
                    Services.Remove(service.GetType());
                    service.OnDestroy();
                }
            });
        }

        /// <summary>Sends a broadcast to every receiver of the app whose intent filter names the action.</summary>
        public static void Broadcast(string action)
        {
            foreach (Type type in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t)))
            {
                if (type.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                {
                    var receiver = (BroadcastReceiver)Activator.CreateInstance(type);
                    Post(() => receiver.OnReceive(Application.Context, new Intent(action)));
                }
            }
        }

        // ---- what the user does outside the app's views ----
        public static void Touch(View view, MotionEventActions action, float x, float y) => Post(() => view.TouchListener?.OnTouch(view, new MotionEvent(action, x, y)));

        /// <summary>A horizontal swipe across the top activity, from one edge to the other.</summary>
        public static void Swipe(bool left) => Post(() =>
        {
            var activity = Top;
            // Only a down and an up are sent, without the move events that a real swipe brings
            // between them.
            activity.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, left ? ScreenWidth - 50 : 50, ScreenHeight / 2));
            activity.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, left ? 50 : ScreenWidth - 50, ScreenHeight / 2));
        });

        /// <summary>A push message arrives for the app's messaging service.</summary>
        public static void Push(string text)
        {
            Type type = App.GetTypes().First(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t));
            Post(() =>
            {
                var service = (Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type);
                service.OnCreate();
                service.Deliver(text);
            });
        }

        // ---- the phone trusts the certificate the Device gives it, and no other ----
        public static X509Certificate2 TrustedRoot { get; set; }

        public static bool ValidateCertificate(X509Certificate certificate, SslPolicyErrors errors)
        {
            if ((errors & ~SslPolicyErrors.RemoteCertificateChainErrors) != SslPolicyErrors.None || TrustedRoot == null)
            {
                return false;
            }
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.CustomTrustStore.Add(TrustedRoot);
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return chain.Build(new X509Certificate2(certificate));
            }
        }

        // ---- permissions and settings, kept in the data folder ----
        static Dictionary<string, string> Settings()
        {
            string file = Path.Combine(DataDir, "settings.json");
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public static string Setting(string key) => Settings().TryGetValue(key, out string value) ? value : null;

        public static void SetSetting(string key, string value)
        {
            var settings = Settings();
            settings[key] = value;
            File.WriteAllText(Path.Combine(DataDir, "settings.json"), JsonSerializer.Serialize(settings));
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int code)
        {
            pendingPermission = (activity, permissions, code);
            if (permissions.Any(p => Manifest.Permission.IsRuntime(p) && Setting(p) != "granted"))
            {
                Log("permission request: " + string.Join(", ", permissions.Where(Manifest.Permission.IsRuntime)));
                return;
            }
            AnswerPermissions(null);
        }

        /// <summary>The user answers the open permission request; null leaves it as the stored state.</summary>
        internal static void AnswerPermissions(bool? grant)
        {
            if (pendingPermission == null)
            {
                return;
            }
            var (activity, permissions, code) = pendingPermission.Value;
            pendingPermission = null;
            foreach (string p in permissions.Where(Manifest.Permission.IsRuntime))
            {
                if (grant != null && Setting(p) != "granted")
                {
                    SetSetting(p, grant.Value ? "granted" : "denied");
                }
            }
            var results = permissions.Select(p => Content.PM.PermissionCheck.Check(p)).ToArray();
            Post(() => activity.OnRequestPermissionsResult(code, permissions, results));
        }

        /// <summary>grant or deny: answers the open permission request, else the overlay setting.</summary>
        public static bool Answer(bool grant)
        {
            if (pendingPermission != null)
            {
                AnswerPermissions(grant);
                return true;
            }
            if (pendingExternal?.action == Android.Provider.Settings.ActionManageOverlayPermission)
            {
                SetSetting("overlay", grant ? "allowed" : "denied");
            }
            return AnswerExternal(Android.Provider.Settings.ActionManageOverlayPermission, null);
        }
    }

    /// <summary>The UI thread: one queue of work, with a SynchronizationContext that posts to it.</summary>
    sealed class MainThread
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        volatile bool stopped;
        int busy;
        internal int Pending;
        internal readonly Thread Thread;

        internal MainThread()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        internal bool Idle => queue.Count == 0 && busy == 0 && Pending == 0;

        internal void Post(Action action)
        {
            if (!stopped)
            {
                queue.Add(action);
            }
        }

        internal void Stop() => stopped = true;

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext(this));
            while (!stopped)
            {
                if (!queue.TryTake(out Action action, 100))
                {
                    continue;
                }
                Interlocked.Increment(ref busy);
                Run(action);
                if (queue.Count == 0 && Phone.LayoutDirty)
                {
                    Phone.LayoutDirty = false;
                    Run(Layout.Pass);
                }
                Interlocked.Decrement(ref busy);
            }
        }

        static void Run(Action action)
        {
            // An exception is logged as a crash and the loop goes on, whereas on Android an
            // uncaught exception on the UI thread ends the app's process.
            try { action(); }
            catch (Exception e) { Phone.Log("crash: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()); }
            Phone.LayoutDirty = true;
        }
    }

    sealed class UiSynchronizationContext : SynchronizationContext
    {
        readonly MainThread thread;

        internal UiSynchronizationContext(MainThread thread)
        {
            this.thread = thread;
        }

        public override void Post(SendOrPostCallback d, object state) => thread.Post(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref thread.Pending);

        public override void OperationCompleted() => Interlocked.Decrement(ref thread.Pending);

        public override SynchronizationContext CreateCopy() => this;
    }

    /// <summary>Maps the app's generated Resource ids to their names.</summary>
    public static class Resource
    {
        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();

        internal static void Load(Assembly app)
        {
            Type resource = app.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Id") != null);
            foreach (Type kind in resource.GetNestedTypes())
            {
                names[kind.Name] = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
                    .GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);
            }
        }

        public static string Name(string kind, int id) => names.TryGetValue(kind, out var map) && map.TryGetValue(id, out string name) ? name : null;

        public static int Id(string kind, string name) => names.TryGetValue(kind, out var map) ? map.FirstOrDefault(p => p.Value == name).Key : 0;

        public static string Path(params string[] parts) => System.IO.Path.Combine(new[] { AppContext.BaseDirectory }.Concat(parts).ToArray());
    }
}
