using Android.App;
using Android.Content;
using Firebase.Messaging;

namespace BelveDex
{
    /// <summary>
    /// Shows each push message as the chat head.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class pushlistenerservice : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            Intent chathead = new Intent(this, typeof(chatheadservice));
            // A message without a "message" data key makes the indexer throw, so no chat head
            // starts.
            chathead.PutExtra("MyData", message.Data["message"]);
            StartService(chathead);
        }
    }
}
