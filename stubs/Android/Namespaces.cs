// Stand-in: the namespaces that the app's `using` lines name but whose types it never calls. They are
// declared empty here and compiled into the app, so they exist without any type.
namespace Android.Animation { }
namespace Android.Graphics.Drawables.Shapes { }
namespace Android.Icu.Util { }
namespace Android.Print { }
namespace Android.Support.V4.Content { }
namespace Android.Support.V4.Content.Res { }
namespace Android.Support.V4.View { }
namespace Android.Support.V7 { }
namespace Android.Support.V7.Widget.Helper { }
namespace Android.Text { }
namespace Android.Text.Method { }
namespace Android.Text.Style { }
namespace Android.Text.Util { }
namespace Android.Transitions { }
namespace Android.Views.Animations { }
namespace Android.Views.InputMethods { }
namespace Java.Interop { }
namespace Java.Nio { }
namespace Java.Security { }
namespace Java.Util { }
namespace Org.Json { }
namespace Refractored.Controls { }
namespace Xamarin.Android { }
namespace Xamarin.Android.Net { }
