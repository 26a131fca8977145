using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;
using Android.Provider;
using Android.Runtime;

namespace BelveDex
{
    /// <summary>
    /// Overlay step: asks for the draw-over-other-apps permission, or goes straight on to
    /// MainActivity when it is already granted. It is kept while the settings screen is open, so
    /// it gets that screen's result, and finishes itself when it moves on.
    /// </summary>
    [Activity(Label = "permit_breakingnewsandoverlays")]
    public class permit_breakingnewsandoverlays : AppCompatActivity
    {
        public ImageView img;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.image_viewer);

            // Settings.CanDrawOverlays exists only from API 23 on.
            if (!Settings.CanDrawOverlays(this.ApplicationContext))
            {

                ImageView photo = FindViewById<ImageView>(Resource.Id.photoview);
                photo.SetImageResource(Resource.Drawable.nod);
                ImageView forImage = FindViewById<ImageView>(Resource.Id.forimage);
                forImage.SetImageResource(Resource.Drawable.perm_o);
            }
            else
            {
                StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
                Finish();
            }
            Button retry = FindViewById<Button>(Resource.Id.retrybutton);
            img = FindViewById<ImageView>(Resource.Id.photoview);

            retry.Click += (object sender, System.EventArgs e) =>
            {
                Android.Net.Uri packageUri = Android.Net.Uri.Parse("package:" + this.PackageName);
                Intent overlayIntent = new Intent("android.settings.action.MANAGE_OVERLAY_PERMISSION", packageUri);
                // Request code 12 is matched in OnActivityResult; the settings result is ignored
                // and the flow goes back to the storage step.
                StartActivityForResult(overlayIntent, 12);
            };
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);


            if (requestCode == 12)
            {
                StartActivity(new Intent(Android.App.Application.Context, typeof(permit_atkeri_act)));
                Finish();
            }
        }

        public override void OnBackPressed()
        {
            StartActivity(new Intent(Android.App.Application.Context, typeof(MainActivity)));
            Finish();
        }

    }
}
