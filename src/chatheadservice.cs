using System;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace BelveDex
{
    /// <summary>
    /// Draws a floating bubble with the message text over other apps; a tap opens MainActivity and
    /// a drag onto the bottom target removes it.
    /// </summary>
    [Service]
    public class chatheadservice : Service, View.IOnTouchListener
    {
        IWindowManager windowManager;
        ImageView chatHead;
        ImageView delete_thing, pida;
        TextView chtext;
        LinearLayout floatingView,layout2;

        public string MessageText;
        WindowManagerLayoutParams param, dele,paratxt,delete_par;
        int initialX, initialY;
        float initialTouchX, initialTouchY;
        public bool moved;
        public int cijfer;

        public MediaPlayer Player;

        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            // Parsing and sound run on a worker task; every view change is posted to the main
            // looper because views may only be touched on the UI thread.
            new Task(() =>
            {
                Handler mainHandler = new Handler(Looper.MainLooper);
                // A sticky restart delivers a null intent, which becomes an empty message and
                // hides the text part of the bubble.
                MessageText = intent?.GetStringExtra("MyData") ?? "";
                if (MessageText.Trim().Length <= 0)
                {
                    mainHandler.Post(() =>
                    {
                        pida.Visibility = ViewStates.Invisible;
                        layout2.Visibility = ViewStates.Invisible;
                    });
                }

                cijfer = 0;

                AudioManager audio = (AudioManager)base.GetSystemService(Context.AudioService);
                int sound = Resource.Raw.alert;

                ISharedPreferences prefz = Android.App.Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                string psound = "";
                psound = prefz.GetString("soundlarm", "1");
                string ssound = "";
                ssound = prefz.GetString("softtone", "0");//softtone
                if (ssound == "1")
                {
                    sound = Resource.Raw.softsound;//softtone
                }
                // "<urgent>" plays the sound even when sounds are off or the ringer is silent, and
                // every occurrence is stripped from the shown text.
                int urgent = MessageText.IndexOf("<urgent>");
                if (urgent != -1)
                {
                    MessageText = MessageText.Replace("<urgent>", "");
                    Player = MediaPlayer.Create(this, sound);
                    Player.Looping = false;
                    Player.Start();
                }
                else if (psound=="1" || ssound=="1")
                {
                    if (audio.RingerMode == RingerMode.Normal)
                    {

                        Player = MediaPlayer.Create(this, sound);
                        Player.Looping = false;
                        Player.Start();
                    }
                }
                // A "<<|N|" marker carries an integer for MainActivity; for example "Hello<<|42|"
                // shows "Hello" and sets cijfer to 42. Without a closing "|" cijfer stays 0, but
                // the text is still cut at "<<|".
                int ind = MessageText.IndexOf("<<|");
                if (ind != -1)
                {
                    int length = 0;
                    for(int j = ind+3; j < MessageText.Length; j++)
                    {
                        string letter= MessageText[j].ToString();
                        if (letter != "|")
                        {
                            length++;
                        }
                        else
                        {
                            cijfer = Convert.ToInt32(MessageText.Substring(ind + 3, length));
                            break;
                        }
                    }

                    MessageText = MessageText.Substring(0, MessageText.IndexOf("<<|"));
                }

                // Hard-wraps every 24 characters; the step also skips the inserted newline. With a
                // one-character newline, a 60-character text gets breaks after its 24th and 48th
                // characters.
                for (int i = 24; i < MessageText.Length; i += 24 + System.Environment.NewLine.Length)
                {
                    MessageText = MessageText.Substring(0, i) + System.Environment.NewLine + MessageText.Substring(i, MessageText.Length - i);
                }

                mainHandler.Post(() =>
                {
                    chtext.Text = MessageText;
                    // The window is wrap-content, so it must be re-laid out to fit the new text.
                    windowManager.UpdateViewLayout(floatingView, param);
                });
            })
               .Start();
            // Sticky lets the system restart the service with a null intent, which is handled
            // above.
            return StartCommandResult.Sticky;
        }




        /// <summary>
        /// Runs before the first OnStartCommand, so the views exist before the worker task posts to
        /// them.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            var context = this.ApplicationContext;
            windowManager = this.GetSystemService(WindowService).JavaCast<IWindowManager>();
            floatingView = new LinearLayout(this);

            LayoutInflater inflater = LayoutInflater.From(this);
            View vie = inflater.Inflate(Resource.Layout.layout_chat_head_txt, null);
            floatingView = vie.FindViewById<LinearLayout>(Resource.Id.layout5);




            layout2 = vie.FindViewById<LinearLayout>(Resource.Id.layot);
            chatHead = new ImageView(this);
            chatHead.SetImageResource(Resource.Drawable.comtete2);
            chatHead.Clickable = true;
            chatHead.Click += ChatHead_Click;





            chtext = new TextView(this);
            chtext = vie.FindViewById<TextView>(Resource.Id.textView1);


            pida = new ImageView(this);
            pida = vie.FindViewById<ImageView>(Resource.Id.imageViewq);

            //Default param for chathead img
            param = new WindowManagerLayoutParams(WindowManagerLayoutParams.WrapContent,
                                                  WindowManagerLayoutParams.WrapContent,
                                                  WindowManagerTypes.Phone,
                                                  WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.LayoutNoLimits | WindowManagerFlags.NotFocusable,
                                                  Android.Graphics.Format.Translucent);


            // Top-left gravity makes X and Y plain offsets from the screen corner, which the drag
            // arithmetic relies on.
            param.Gravity = GravityFlags.Left | GravityFlags.Top;


            // This is the same object as param, not a copy.
            paratxt = param;


            delete_thing = new ImageView(this);
            delete_thing.SetImageResource(Resource.Drawable.jsj);




            //Default param for delete ic
            dele = new WindowManagerLayoutParams(WindowManagerLayoutParams.WrapContent,
                                                               WindowManagerLayoutParams.WrapContent,
                                                               WindowManagerTypes.Phone,
                                                               WindowManagerFlags.NotFocusable,
                                                               Android.Graphics.Format.Translucent);
            delete_par = new WindowManagerLayoutParams(WindowManagerLayoutParams.WrapContent,
                                                              WindowManagerLayoutParams.WrapContent,
                                                              WindowManagerTypes.Phone,
                                                              WindowManagerFlags.LayoutInScreen,
                                                              Android.Graphics.Format.Translucent);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                delete_par.Type = WindowManagerTypes.ApplicationOverlay;


            }


            dele.Gravity = GravityFlags.Left | GravityFlags.Top;
            delete_par.Gravity = GravityFlags.Left | GravityFlags.Top;



            var disp_obj = this.Resources.DisplayMetrics;
            int widthPix = disp_obj.WidthPixels;
            int heightPix = disp_obj.HeightPixels;



            param.X = 0; param.Y = 100;
            // Because paratxt is param, these values override the line above and the bubble starts
            // at (50, 60).
            paratxt.X = 50; paratxt.Y = 60;
            // The removal target sits near the bottom centre; on a 1080x1920 screen it is placed
            // at (490, 1820).
            delete_par.X = widthPix / 2 - 50; delete_par.Y = heightPix - 100;
            dele.X = 100; dele.Y = 100;

            floatingView.SetOnTouchListener(this);
            moved = true;

            // From Android O, apps must use ApplicationOverlay for windows drawn over other apps
            // instead of the phone window type.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                param.Type = WindowManagerTypes.ApplicationOverlay;


            }

            windowManager.AddView(floatingView, param);




        }

        private void ChatHead_Click(object sender, EventArgs e)
        {
            Intent launchActivity1 = new Intent(this, typeof(MainActivity));
            // NewTask is required to start an activity from a service context.
            launchActivity1.AddFlags(ActivityFlags.NewTask);
            if (cijfer!= 0)
            {
                launchActivity1.PutExtra("MyData", cijfer.ToString());
            }
            this.StartActivity(launchActivity1);
            this.StopSelf();
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            switch (e.Action)
            {

                // Records where the gesture began and hides the text while the bubble may be
                // dragged.
                case MotionEventActions.Down:
                    moved = false;
                    pida.Visibility = ViewStates.Invisible;
                    layout2.Visibility = ViewStates.Invisible;
                    initialX = param.X;
                    initialY = param.Y;
                    initialTouchX = e.RawX;
                    initialTouchY = e.RawY;
                    break;

                case MotionEventActions.Up:
                    // A tap with no drag: floatingView is nulled after removal so OnDestroy does
                    // not try to remove it again.
                    if (!moved)
                    {
                        this.StopSelf();
                        windowManager.RemoveView(floatingView);

                        floatingView = null;
                        delete_thing = null;
                        Intent launchActivity1 = new Intent(this, typeof(MainActivity));
                        launchActivity1.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);
                        if (cijfer != 0)
                        {
                            launchActivity1.PutExtra("MyData", cijfer.ToString());
                        }
                        this.StartActivity(launchActivity1);
                    }
                    if (moved)
                    {
                        windowManager.RemoveView(delete_thing);


                    }
                    // Dropping the bubble's top within 300 px above the target's Y stops the
                    // service; with a target Y of 1820, any Y above 1520 counts.
                    if (param.Y + 300 > delete_par.Y)
                    {

                        this.StopSelf();
                        delete_thing = null;



                    }
                    pida.Visibility = ViewStates.Visible;
                    layout2.Visibility = ViewStates.Visible;
                    break;
                case MotionEventActions.Move:
                    // Moves by the finger's raw screen delta, so the result does not depend on the
                    // view's own coordinates.
                    param.X = initialX + (int)(e.RawX - initialTouchX);
                    param.Y = initialY + (int)(e.RawY - initialTouchY);
                    if (!moved)
                    {
                        // A 12 px slop separates a tap from a drag; setting moved means the target
                        // is added only once per gesture.
                        if (Math.Abs((int)(e.RawX - initialTouchX)) > 12 || Math.Abs((int)(e.RawY - initialTouchY)) > 12)
                        {
                            windowManager.AddView(delete_thing, delete_par);
                            moved = true;
                        }





                    }
                    windowManager.UpdateViewLayout(floatingView, param);
                    break;
            }
            return true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (floatingView != null)
            {
                windowManager.RemoveView(floatingView);
            }
            // The target is attached only during a drag, so it is removed only if it is still
            // attached.
            if (delete_thing != null && delete_thing.IsAttachedToWindow)
            {
                windowManager.RemoveView(delete_thing);

            }

        }
        /// <summary>
        /// Used only as a started service; binding is not supported.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }


    }
}
