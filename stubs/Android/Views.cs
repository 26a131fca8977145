// Stand-in of Android.Views and Android.Widget: the views the app's layouts and code use, the
// inflater that builds them from Resources/layout, the layout pass and the window manager.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Platform;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { NoTitle = 1 }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2 }

    [Flags]
    public enum GravityFlags { Left = 3, Top = 48 }

    public enum WindowManagerTypes { Phone = 2002, ApplicationOverlay = 2038 }

    [Flags]
    public enum WindowManagerFlags { NotFocusable = 8, LayoutInScreen = 256, LayoutNoLimits = 512, ShowWhenLocked = 524288 }

    public class Window : Java.Lang.Object
    {
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            RawX = x;
            RawY = y;
        }

        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float RawY { get; }

        public float GetX() => RawX;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-2, -2);
        public bool Clickable { get; set; }
        public bool Enabled { get; set; } = true;
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public event EventHandler Click;
        public IOnTouchListener TouchListener { get; private set; }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public void SetOnTouchListener(IOnTouchListener listener) => TouchListener = listener;

        public void PostInvalidate() { }

        /// <summary>True while the view is in a window: an overlay, or an open activity's or dialog's content.</summary>
        public bool IsAttachedToWindow => Phone.Overlays.Concat(Phone.Activities.SelectMany(a => a.Dialogs.Select(d => d.View).Prepend(a.ContentView)))
            .Any(window => window != null && window.Holds(this));

        bool Holds(View view) => this == view || Children.Any(c => c.Holds(view));

        public virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        /// <summary>A tap: nothing happens on a disabled view.</summary>
        public bool PerformClick()
        {
            if (!Enabled || Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(widthMeasureSpec, heightMeasureSpec);

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        internal virtual (int width, int height) ContentSize(int width, int height) => (0, 0);

        /// <summary>Sizes the view from its layout parameters: match_parent takes the parent's size, wrap_content its content's.</summary>
        internal virtual void Measure(int parentWidth, int parentHeight)
        {
            var content = ContentSize(parentWidth, parentHeight);
            int Resolve(int spec, int parent, int own) => spec == ViewGroup.LayoutParams.MatchParent ? parent : spec == ViewGroup.LayoutParams.WrapContent ? own : spec;
            OnMeasure(Resolve(LayoutParameters.Width, parentWidth, content.width), Resolve(LayoutParameters.Height, parentHeight, content.height));
            Width = MeasuredWidth;
            Height = MeasuredHeight;
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override IEnumerable<View> Children => children;

        public void AddView(View child) => children.Add(child);

        public void RemoveAllViews() => children.Clear();

        internal override (int width, int height) ContentSize(int width, int height)
        {
            var shown = Children.Where(c => c.Visibility != ViewStates.Gone).ToList();
            shown.ForEach(c => c.Measure(width, height));
            return (shown.Select(c => c.Width).DefaultIfEmpty().Max(), shown.Sum(c => c.Height));
        }

        internal override void Measure(int parentWidth, int parentHeight)
        {
            base.Measure(parentWidth, parentHeight);
            foreach (View child in Children.Where(c => c.Visibility != ViewStates.Gone))
            {
                child.Measure(Width, Height);
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams(int w, int h, WindowManagerTypes type, WindowManagerFlags flags, Format format) : base(w, h)
        {
            Type = type;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public GravityFlags Gravity { get; set; }
        public WindowManagerTypes Type { get; set; }
    }

    public interface IWindowManager
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }

    /// <summary>Overlays drawn over other apps; adding needs the overlay setting.</summary>
    sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();

        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            if (!Android.Provider.Settings.CanDrawOverlays(null))
            {
                throw new InvalidOperationException("permission denied for window type");
            }
            if (Phone.Overlays.Contains(view))
            {
                throw new InvalidOperationException("View has already been added to the window manager");
            }
            view.LayoutParameters = @params;
            Phone.Overlays.Add(view);
        }

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) => view.LayoutParameters = @params;

        public void RemoveView(View view)
        {
            if (!Phone.Overlays.Remove(view))
            {
                throw new ArgumentException("View not attached to window manager");
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly ConcurrentDictionary<string, XElement> layouts = new ConcurrentDictionary<string, XElement>();
        static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            string name = Platform.Resource.Name("Layout", resource) ?? throw new ArgumentException("no layout " + resource);
            View view = Build(layouts.GetOrAdd(name, n => XElement.Load(Platform.Resource.Path("Resources", "layout", n + ".xml"))));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static Type TypeOf(string element) => types.GetOrAdd(element, e => e.Contains('.')
            ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => string.Equals(t.FullName, e, StringComparison.OrdinalIgnoreCase))
            : typeof(View).Assembly.GetTypes().First(t => t.Name == e && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views")));

        View Build(XElement element)
        {
            Type type = TypeOf(element.Name.LocalName);
            View view = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? (View)Activator.CreateInstance(type, context, null)
                : (View)Activator.CreateInstance(type, context);
            string Attr(string name) => (string)element.Attribute(XName.Get(name, AndroidNs));
            string id = Attr("id");
            if (id != null)
            {
                view.Id = Platform.Resource.Id("Id", id.Substring(id.IndexOf('/') + 1));
            }
            if (Attr("text") != null)
            {
                ((Android.Widget.TextView)view).Text = Attr("text");
            }
            if (Attr("src") != null)
            {
                ((Android.Widget.ImageView)view).SetImageResource(Platform.Resource.Id("Drawable", Attr("src").Substring(Attr("src").IndexOf('/') + 1)));
            }
            view.Visibility = Enum.Parse<ViewStates>(Attr("visibility") ?? "visible", true);
            view.LayoutParameters = new ViewGroup.LayoutParams(Size(Attr("layout_width")), Size(Attr("layout_height")));
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Build(child));
            }
            return view;
        }

        static int Size(string value) => value switch
        {
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            "wrap_content" or null => ViewGroup.LayoutParams.WrapContent,
            _ when value.EndsWith("dp") => (int)(int.Parse(value[..^2]) * Phone.Density),
            _ => int.Parse(value.TrimEnd('p', 'x')),
        };
    }

    /// <summary>The layout pass run when the UI queue drains: sizes every window and fills lists.</summary>
    static class Layout
    {
        internal static void Pass()
        {
            var windows = new List<View>();
            var top = Phone.Top;
            if (top?.ContentView != null)
            {
                windows.Add(top.ContentView);
            }
            if (top != null)
            {
                windows.AddRange(top.Dialogs.Select(d => d.View).Where(v => v != null));
            }
            windows.AddRange(Phone.Overlays);
            foreach (View window in windows)
            {
                window.Measure(Phone.ScreenWidth, Phone.ScreenHeight);
                Lists(window);
            }
        }

        static void Lists(View view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (view is Android.Widget.AbsListView list)
            {
                list.LayoutRows();
            }
            foreach (View child in view.Children.ToList())
            {
                Lists(child);
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Phone.Log("toast: " + text);
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text { get; set; } = "";
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Drawable { get; private set; }
        public string ResourceName { get; private set; }

        public void SetImageBitmap(Bitmap bm)
        {
            Drawable = bm == null ? null : new BitmapDrawable(bm);
            ResourceName = null;
        }

        public void SetImageResource(int resId)
        {
            Drawable = new Drawable();
            ResourceName = Platform.Resource.Name("Drawable", resId);
        }

        public void SetImageURI(Android.Net.Uri uri)
        {
            using (var stream = System.IO.File.OpenRead(uri.Path))
            {
                SetImageBitmap(BitmapFactory.DecodeStream(stream));
            }
        }

        internal override (int width, int height) ContentSize(int width, int height)
        {
            Bitmap bitmap = (Drawable as BitmapDrawable)?.Bitmap;
            return bitmap == null ? (0, 0) : (bitmap.Width, bitmap.Height);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }
    }
}
