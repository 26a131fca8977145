using System;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveDex.Tests
{
    /// <summary>Starts the app on the Device and walks it as a user does.</summary>
    static class Phone
    {
        /// <summary>Runs each command in turn and returns what the last one showed.</summary>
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
    }
}
