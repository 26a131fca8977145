// Stand-in of the Android support library's activities and fragments (Android.Support.V4.App,
// Android.Support.V7.App).
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Platform;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager { get; }

        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                Finish();
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal bool created;

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        public string Tag { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        public virtual void OnResume() { }

        public virtual void OnDestroyView() { }

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>
        /// The result goes to the activity's OnActivityResult here, while the support library hands
        /// it to this fragment's OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);
    }

    public class DialogFragment : Fragment
    {
        internal bool dismissed;

        public Dialog Dialog { get; internal set; }

        public void Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

        public void Dismiss()
        {
            dismissed = true;
            FragmentManager?.Remove(this);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        readonly List<Fragment> added = new List<Fragment>();
        readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();
        readonly Stack<(int container, Fragment previous, Fragment next)> backStack = new Stack<(int, Fragment, Fragment)>();

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

        internal bool PopBackStackImmediate()
        {
            if (backStack.Count == 0)
            {
                return false;
            }
            var (container, previous, next) = backStack.Pop();
            Detach(next, container);
            if (previous != null)
            {
                Attach(previous, container);
            }
            return true;
        }

        internal void Replace(int container, Fragment next, string tag, bool addToBackStack)
        {
            shown.TryGetValue(container, out Fragment previous);
            if (previous != null)
            {
                Detach(previous, container);
            }
            next.Tag = tag;
            Attach(next, container);
            if (addToBackStack)
            {
                backStack.Push((container, previous, next));
            }
        }

        void Attach(Fragment fragment, int container)
        {
            fragment.Activity = activity;
            added.Add(fragment);
            shown[container] = fragment;
            if (!fragment.created)
            {
                fragment.created = true;
                fragment.OnCreate(null);
            }
            var group = activity.FindViewById<ViewGroup>(container);
            fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), group, null);
            group.RemoveAllViews();
            if (fragment.View != null)
            {
                group.AddView(fragment.View);
            }
            fragment.OnActivityCreated(null);
            fragment.OnResume();
        }

        void Detach(Fragment fragment, int container)
        {
            added.Remove(fragment);
            shown.Remove(container);
            fragment.OnDestroyView();
            activity.FindViewById<ViewGroup>(container)?.RemoveAllViews();
            fragment.View = null;
        }

        internal void Show(DialogFragment dialog, string tag)
        {
            dialog.Tag = tag;
            dialog.Activity = activity;
            added.Add(dialog);
            dialog.OnCreate(null);
            if (dialog.dismissed)
            {
                return;
            }
            dialog.Dialog = new Dialog();
            dialog.View = dialog.OnCreateView(LayoutInflater.From(activity), null, null);
            if (dialog.dismissed)
            {
                return;
            }
            activity.Dialogs.Add(dialog);
            dialog.OnActivityCreated(null);
            dialog.OnResume();
        }

        internal void Remove(DialogFragment dialog)
        {
            added.Remove(dialog);
            if (activity.Dialogs.Remove(dialog))
            {
                dialog.OnDestroyView();
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<System.Action> operations = new List<System.Action>();
        bool toBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() => manager.Replace(containerViewId, fragment, tag, toBackStack));
            return this;
        }

        internal FragmentTransaction Add(DialogFragment dialog, string tag)
        {
            operations.Add(() => manager.Show(dialog, tag));
            return this;
        }

        /// <summary>
        /// The name is ignored, whereas the support library keeps it on the back stack entry.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            toBackStack = true;
            return this;
        }

        /// <summary>Runs the transaction on the UI thread's next turn, as the support library does.</summary>
        public int Commit()
        {
            Phone.Post(() => operations.ForEach(o => o()));
            // This always returns 0, unlike the support library, which returns the back stack
            // entry's id after AddToBackStack and a negative number otherwise.
            return 0;
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity { }
}
