using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace BelveDex
{
    /// <summary>
    /// Starts push registration again after boot; the manifest also needs the boot-completed
    /// permission.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class Onbootcr : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Checks the action because a receiver can also be sent intents other than the
            // filtered one.
            if (intent.Action == "android.intent.action.BOOT_COMPLETED")
            {
                
                context.StartService(new Intent(context, typeof(RegistrationIntentService)));
            }
        }
    }
}
