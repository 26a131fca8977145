using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Provider;
using Android.Runtime;

namespace BelveDex
{
    /// <summary>
    /// NoHistory removes this screen from the back stack once it is left.
    /// </summary>
    [Activity(Label = "permit_atkeri_act", NoHistory = true)]
    public class permit_atkeri_act : AppCompatActivity
    {

        public ImageView img;

        private readonly string[] Permissionslist = {
            Android.Manifest.Permission.Internet,Android.Manifest.Permission.AccessNetworkState,Android.Manifest.Permission.WakeLock,
            Android.Manifest.Permission.SystemAlertWindow, Android.Manifest.Permission.ReceiveBootCompleted, Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.ReadExternalStorage, 
            Android.Manifest.Permission.ReadPhoneState
        };
        const int RequestPermissionsId = 0;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.image_viewer);
            Button retry = FindViewById<Button>(Resource.Id.retrybutton);
            img = FindViewById<ImageView>(Resource.Id.photoview);

            retry.Click += (object sender, System.EventArgs e) =>
            {
                GetPermission();
            };

        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {

            // grantResults[5] is the sixth entry of Permissionslist, WriteExternalStorage, so the
            // order of that array must not change.
            if (requestCode == RequestPermissionsId)
            {
                if (grantResults.Length > 5 && grantResults[5] == Permission.Granted)
                {
                    //Permission granted
                    StartActivity(new Intent(Android.App.Application.Context, typeof(permit_breakingnewsandoverlays)));
                }
                else
                {
                    //Permission Denied :(
                    Snackbar.Make(img, "Permission is denied...", Snackbar.LengthShort).Show();
                    // On denial the same screen is started again, so the user cannot go on without
                    // the storage permission.
                    StartActivity(new Intent(Android.App.Application.Context, typeof(permit_atkeri_act)));
                }
            }
        }


        async Task GetPermission()
        {
            // The rationale applies only to storage; the request always asks for the whole list.
            if (ShouldShowRequestPermissionRationale(Android.Manifest.Permission.WriteExternalStorage))
            {

                Snackbar.Make(img, "Phone storage is needed by the ATK News app to save user information", Snackbar.LengthIndefinite)
                .SetAction("OK", v => RequestPermissions(Permissionslist, RequestPermissionsId)).Show();
            }

            else
            {

                RequestPermissions(Permissionslist, RequestPermissionsId);
            }
        }


        /// <summary>
        /// Back is swallowed so the permission step cannot be skipped.
        /// </summary>
        public override void OnBackPressed()
        {

            //do nothing block   
        }
    }
}
