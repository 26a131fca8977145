using Device;
using Xunit;

namespace BelveDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void LauncherSendsAFirstStartToThePermissionScreen()
        {
            using (var handset = Handset.Start())
            {
                // A fresh data folder always starts on the permission screen.
                Assert.StartsWith("activity permit_atkeri_act", handset.Run("screen"));
            }
        }

        [Fact]
        public void FirstStartGoesThroughPermissionsAndTermsToTheHomeList()
        {
            using (var handset = Handset.Start())
            {
                Assert.Contains("permission request: android.permission.WRITE_EXTERNAL_STORAGE", handset.Do("tap retrybutton"));
                handset.Do("grant");
                Assert.StartsWith("activity permit_breakingnewsandoverlays", handset.Do("screen"));
                Assert.Contains("ImageView forimage @drawable/perm_o", handset.Do("screen"));
                Assert.Contains("intent: android.settings.action.MANAGE_OVERLAY_PERMISSION", handset.Do("tap retrybutton"));
                handset.Do("grant");
                Assert.StartsWith("activity permit_atkeri_act", handset.Do("screen"));
                handset.Do("tap retrybutton");
                Assert.Contains("Button button3 \"I agree\"", handset.Do("screen"));
                string home = handset.Do("tap button3", "screen");
                Assert.Contains("TextView headline \"Video: parada grandi di Karnaval :: Botika nobo ta habri na Punda :: ", home);
                Assert.Contains("row 5", home);
            }
        }

        [Fact]
        public void DeniedStorageShowsTheSameScreenThenTheRationale()
        {
            using (var handset = Handset.Start())
            {
                // The first denial only gives a snackbar. The next tap shows the rationale, whose
                // action asks again.
                Assert.Contains("snackbar: Permission is denied...", handset.Do("tap retrybutton", "deny"));
                Assert.Contains("snackbar: Phone storage is needed by the ATK News app to save user information [OK]", handset.Do("tap retrybutton"));
                Assert.Contains("permission request:", handset.Do("tap snackbar"));
                // Denying again and going back must stay on the permission screen.
                handset.Do("deny", "back");
                Assert.StartsWith("activity permit_atkeri_act", handset.Do("screen"));
            }
        }

        [Fact]
        public void BackOnTheOverlayStepOpensTheApp()
        {
            using (var handset = Handset.Start())
            {
                // Going back on the overlay step skips to the terms instead of staying on that
                // screen.
                handset.Do("tap retrybutton", "grant", "back");
                Assert.Contains("Button button3 \"I agree\"", handset.Do("screen"));
            }
        }

        [Fact]
        public void LaterStartsOpenHomeAndTheTermsButtonShowsTermsWithoutAgree()
        {
            string data;
            // The data folder is kept after the first handset is disposed, so the second start is
            // a later start.
            using (var handset = User.ToHome())
            {
                data = handset.DataDir;
            }
            using (var handset = Handset.Start(data))
            {
                Assert.Contains("ListView lang2_listview_news", handset.Do("screen"));
                string terms = handset.Do("tap termsbutton", "screen");
                Assert.Contains("Button button3 \"OK\"", terms);
                Assert.Contains("ListView lang2_listview_news", handset.Do("tap button3", "screen"));
            }
        }

        [Fact]
        public void NewTopicsMarkShowsUntilTheTopicsAreOpened()
        {
            using (var handset = User.ToHome())
            {
                // The mark is shown until the topic list has been opened once.
                Assert.Contains("ImageView newtopics @drawable/unreadred size 0x0\n", handset.Do("screen"));
                Assert.Contains("ImageView newtopics @drawable/unreadred size 0x0 (gone)", handset.Do("tap topicbutton", "screen"));
                // Opening the topics stores 13 as highstid. The mark stays gone after returning
                // home because that value is kept.
                Assert.Contains("\"highstid\":\"13\"", handset.Preferences());
                Assert.Contains("ImageView newtopics @drawable/unreadred size 0x0 (gone)", handset.Do("tap homebutton", "screen"));
            }
        }

        [Fact]
        public void ButtonsOpenEachScreen()
        {
            using (var handset = User.ToHome())
            {
                Assert.Contains("GridView gridView", handset.Do("tap photobutton", "screen"));
                Assert.Contains("ListView list_data_view2", handset.Do("tap topicbutton", "screen"));
                Assert.Contains("Button button3 \"OK\"", handset.Do("tap termsbutton", "screen"));
                Assert.Contains("ListView lang2_listview_news", handset.Do("tap homebutton", "screen"));
            }
        }

        [Fact]
        public void NoConnectionShowsRetryThatReopensHome()
        {
            using (var handset = User.ToHome())
            {
                // With the network off, both topics and home end on the retry screen; retry
                // reopens home once the network is back.
                Assert.Contains("Button retrybutton \"Retry\"", handset.Do("network off", "tap topicbutton", "screen"));
                Assert.Contains("Button retrybutton \"Retry\"", handset.Do("tap homebutton", "screen"));
                Assert.Contains("ListView lang2_listview_news", handset.Do("network on", "tap retrybutton", "screen"));
            }
        }
    }
}
