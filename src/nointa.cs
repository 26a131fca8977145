using System;
using Android.Support.V4.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;

namespace BelveDex
{
    /// <summary>
    /// Retry screen shown when a load fails; tpe picks the screen that retry reopens.
    /// </summary>
    class nointa : Android.Support.V4.App.Fragment
    {
        public int tpe;
        public string ftag;
        public nointa(int typ, string tag)
        {
            tpe = typ;
            ftag = tag;
        }
        /// <summary>
        /// A no-argument constructor is kept so the fragment can be created again on restore; it
        /// gives type 0 and an empty tag.
        /// </summary>
        public nointa()
        {
            tpe = 0;
            ftag = "";
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.no_internet, container, false);
            Button retrybut = view.FindViewById<Button>(Resource.Id.retrybutton);

            retrybut.Click += (object a, EventArgs b) =>
            {
                string tag = ftag;
                // An empty tag falls back to "home" so the fragment is always added under some
                // tag.
                if (tag == "")
                {
                    tag = "home";
                }
                // Only type 0 is handled; any other value leaves retry doing nothing.
                switch (tpe)
                {
                    case 0:
                        {
                            ((MainActivity)Activity).addfragment(new Home_frag(), tag);
                            break;
                        }
                }
            };
            return view;
        }
    }
}
