using System.IO;
using System.Net;
using System.Net.Http;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveDex.Tests
{
    /// <summary>Walks the app on the Device as a user does.</summary>
    static class User
    {
        /// <summary>Runs each command in turn and returns what the last one printed.</summary>
        public static string Do(this Handset handset, params string[] commands)
        {
            string output = "";
            foreach (string command in commands)
            {
                output = handset.Run(command);
                Assert.DoesNotContain("crash:", output);
            }
            return output;
        }

        /// <summary>A first start through the permission and overlay steps, up to the terms.</summary>
        public static Handset ToTerms()
        {
            var handset = Handset.Start();
            handset.Do("tap retrybutton", "grant", "tap retrybutton", "grant", "tap retrybutton");
            return handset;
        }

        /// <summary>A first start on to the home list.</summary>
        public static Handset ToHome()
        {
            var handset = ToTerms();
            handset.Do("tap button3");
            return handset;
        }

        public static string Preferences(this Handset handset) => File.ReadAllText(Path.Combine(handset.DataDir, "shared_prefs", "MyApp.json"));

        /// <summary>Asks the backend directly, as another client on the same network would.</summary>
        public static string Fetch(this Handset handset, string url)
        {
            using (var client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:" + handset.Backend.Port) }))
            {
                return client.GetStringAsync(url).Result;
            }
        }
    }
}
