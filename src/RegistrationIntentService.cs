using Android.App;
using Android.Content;
using Firebase.Iid;

namespace BelveDex
{
    /// <summary>
    /// Registers with the push service and keeps the push token in the "MyApp" preferences.
    /// </summary>
    [Service(Exported = false)]
    public class RegistrationIntentService : IntentService
    {
        public RegistrationIntentService() : base("RegistrationIntentService")
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            string token = FirebaseInstanceId.Instance.Token;
            ISharedPreferences prefs = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
            prefs.Edit().PutString("token", token).Commit();
        }
    }
}
