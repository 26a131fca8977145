// Stand-in of the phone: it starts the backend replacement, points the app at it through the proxy
// setting, starts the app's launcher activity as Android would, and carries out the user's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Platform;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Backend;
using Felipecsl.GifImageViewLibrary;

namespace Device
{
    public sealed class Handset : IDisposable
    {
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

        public BackendServer Backend { get; }
        public string DataDir { get; }

        /// <summary>What the app asked of the system while it started.</summary>
        public string Output { get; }

        Handset(string dataDir, string backendData)
        {
            DataDir = dataDir;
            Backend = BackendServer.Start(backendData);
            var proxy = new WebProxy("http://127.0.0.1:" + Backend.Port);
            HttpClient.DefaultProxy = proxy;
            WebRequest.DefaultWebProxy = proxy;
            Phone.TrustedRoot = Backend.RootCertificate;
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => Phone.ValidateCertificate(certificate, errors);
            Assembly app = Assembly.Load("BelveDex");
            Phone.Boot(app, dataDir);
            Type launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Application.Context.StartActivity(new Intent(Application.Context, launcher));
            Output = Settle();
        }

        /// <summary>
        /// Starts the phone with the app; a data folder of an earlier start keeps its preferences and permissions.
        /// The backend serves its own seed unless another data folder is given.
        /// </summary>
        public static Handset Start(string dataDir = null, string backendData = null) =>
            new Handset(dataDir ?? Path.Combine(Path.GetTempPath(), "belvedex-" + Guid.NewGuid().ToString("N")), backendData);

        public void Dispose()
        {
            Phone.Shutdown();
            Backend.Dispose();
        }

        /// <summary>Carries out one command, runs the app until idle and returns what it showed and asked for.</summary>
        public string Run(string command)
        {
            string[] words = command.Split(' ');
            string answer;
            try
            {
                answer = words[0] == "network" ? Network(words[1] == "off") : Phone.Invoke(() => Do(words, command));
            }
            catch (Exception e) when (e is InvalidOperationException || e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                answer = e.Message;
            }
            string log = Settle();
            return answer == null ? log : log.Length == 0 ? answer : answer + "\n" + log;
        }

        string Network(bool off)
        {
            Backend.Offline = off;
            return null;
        }

        static string Settle()
        {
            string busy = Phone.WaitIdle(Limit) ? "" : "(still busy)\n";
            return busy + string.Join("\n", Phone.TakeLog());
        }

        static string Do(string[] words, string command)
        {
            string Rest(int skip) => string.Join(" ", words.Skip(skip));
            switch (words[0])
            {
                case "screen":
                    return Screen();
                case "tap":
                    if (words[1] == "snackbar")
                    {
                        return Snackbar.TapAction() ? null : "no snackbar action";
                    }
                    return Find<View>(words[1]).PerformClick() ? null : "nothing happens";
                case "item":
                    Find<AbsListView>(words[1]).ClickItem(int.Parse(words[2]));
                    return null;
                case "scroll":
                    Find<AbsListView>(words[1]).ScrollToEnd();
                    return null;
                case "refresh":
                    Find<SwipeRefreshLayout>(words[1]).PullDown();
                    return null;
                case "type":
                    Find<EditText>(words[1]).Text = Rest(2);
                    return null;
                case "back":
                    return Back();
                case "swipe":
                    Phone.Swipe(words[1] == "left");
                    return null;
                case "grant":
                case "deny":
                    return Phone.Answer(words[0] == "grant") ? null : "nothing to answer";
                case "pick":
                    return Phone.AnswerExternal(Intent.ActionGetContent, new Intent { Data = Android.Net.Uri.FromFile(Rest(1)) }) ? null : "no chooser open";
                case "push":
                    Phone.Push(Rest(1));
                    return null;
                case "boot":
                    Phone.Broadcast("android.intent.action.BOOT_COMPLETED");
                    return null;
                case "touch":
                    var overlay = Phone.Overlays.Select(o => o.FindViewById<View>(Android.Platform.Resource.Id("Id", words[1]))).FirstOrDefault(v => v != null)
                        ?? throw new InvalidOperationException("no overlay " + words[1]);
                    var action = Enum.Parse<MotionEventActions>(words[2], true);
                    Phone.Touch(overlay, action, action == MotionEventActions.Up ? 0 : float.Parse(words[3]), action == MotionEventActions.Up ? 0 : float.Parse(words[4]));
                    return null;
                default:
                    return "unknown command: " + command;
            }
        }

        static string Back()
        {
            Activity top = Phone.Top ?? throw new InvalidOperationException("the app is closed");
            if (top.Dialogs.Count > 0)
            {
                // The back key here dismisses the top dialog directly, even one set not cancelable
                // and without a cancel notice. On Android the back key reaches the dialog's
                // OnBackPressed, which cancels it only when it is cancelable, and a cancel also
                // fires its cancel listener.
                top.Dialogs.Last().Dismiss();
            }
            else
            {
                top.OnBackPressed();
            }
            return null;
        }

        /// <summary>The windows a user sees, the top one first: dialogs, the activity, overlays.</summary>
        static IEnumerable<View> Windows()
        {
            Activity top = Phone.Top;
            var windows = new List<View>();
            if (top != null)
            {
                windows.AddRange(top.Dialogs.Select(d => d.View).Where(v => v != null).Reverse());
                windows.Add(top.ContentView);
            }
            return windows.Where(v => v != null).Concat(Phone.Overlays);
        }

        static IEnumerable<View> Shown(View view) => view.Visibility != ViewStates.Visible
            ? Enumerable.Empty<View>()
            : new[] { view }.Concat(view.Children.SelectMany(Shown));

        static T Find<T>(string name) where T : View
        {
            int id = Android.Platform.Resource.Id("Id", name);
            return Windows().SelectMany(Shown).OfType<T>().FirstOrDefault(v => id != 0 && v.Id == id)
                ?? throw new InvalidOperationException("no " + name + " on the screen");
        }

        static string Screen()
        {
            var text = new StringBuilder();
            Activity top = Phone.Top;
            if (top == null)
            {
                return "the app is closed";
            }
            text.AppendLine("activity " + top.GetType().Name);
            Describe(top.ContentView, 1, text);
            foreach (var dialog in top.Dialogs)
            {
                text.AppendLine("dialog " + dialog.GetType().Name);
                Describe(dialog.View, 1, text);
            }
            foreach (View overlay in Phone.Overlays)
            {
                text.AppendLine("overlay");
                Describe(overlay, 1, text);
            }
            return text.ToString().TrimEnd();
        }

        static void Describe(View view, int depth, StringBuilder text)
        {
            if (view == null)
            {
                return;
            }
            string name = Android.Platform.Resource.Name("Id", view.Id);
            var line = new StringBuilder(view.GetType().Name + (name != null ? " " + name : ""));
            if (view is TextView label)
            {
                line.Append(" \"" + label.Text.Replace("\r", "").Replace("\n", "\\n") + "\"");
            }
            if (view is GifImageView gif)
            {
                line.Append(gif.Animating ? " gif animating" : " gif");
            }
            else if (view is ImageView image)
            {
                line.Append(image.Drawable is BitmapDrawable drawn ? " bitmap " + drawn.Bitmap.Width + "x" + drawn.Bitmap.Height
                    : image.ResourceName != null ? " @drawable/" + image.ResourceName : " empty");
                line.Append(" size " + view.Width + "x" + view.Height);
            }
            if (view.Visibility != ViewStates.Visible)
            {
                line.Append(" (" + view.Visibility.ToString().ToLower() + ")");
            }
            bool container = view is ViewGroup && name == null;
            if (!container || view.Visibility != ViewStates.Visible)
            {
                text.AppendLine(new string(' ', depth * 2) + line);
            }
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            int inner = container ? depth : depth + 1;
            if (view is AbsListView list)
            {
                int position = list.FirstVisiblePosition;
                foreach (View row in list.Children)
                {
                    text.AppendLine(new string(' ', inner * 2) + "row " + position++);
                    Describe(row, inner + 1, text);
                }
                return;
            }
            foreach (View child in view.Children)
            {
                Describe(child, inner, text);
            }
        }
    }
}
