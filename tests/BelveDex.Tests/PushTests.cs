using Xunit;

namespace BelveDex.Tests
{
    public class PushTests
    {
        [Fact]
        public void APushShowsTheChatHeadWhoseTapOpensTheArticle()
        {
            using (var handset = User.ToHome())
            {
                // The |21| suffix is not shown.
                Assert.Contains("sound: play alert", handset.Do("push Un notisia importante pa tur hende<<|21|"));
                // The text "Un notisia importante pa tur hende" is split after its 24th character,
                // and the space stays at the start of the second line.
                Assert.Contains("overlay\n  LinearLayout layout5\n    ImageView imageViewq @drawable/comtete2 size 0x0\n    LinearLayout layot\n      TextView textView1 \"Un notisia importante pa\\n tur hende\"", handset.Do("screen"));
                string article = handset.Do("touch layout5 down 5 5", "touch layout5 up", "screen");
                Assert.Contains("TextView text_name \"Final di futbol na stadion\"", article);
                Assert.DoesNotContain("overlay", article);
            }
        }

        [Fact]
        public void UrgentAndEmptyPushes()
        {
            using (var handset = User.ToHome())
            {
                // The <urgent> prefix is stripped from the shown text.
                Assert.Contains("sound: play alert", handset.Do("push <urgent>Awa grandi"));
                Assert.Contains("TextView textView1 \"Awa grandi\"", handset.Do("screen"));
                // A blank push still opens the chat head, but the picture and text are hidden.
                string empty = handset.Do("push  ", "screen");
                Assert.Contains("ImageView imageViewq @drawable/comtete2 size 0x0 (invisible)", empty);
                Assert.Contains("LinearLayout layot (invisible)", empty);
            }
        }

        [Fact]
        public void DraggingTheChatHeadOntoTheDeleteTargetClosesIt()
        {
            using (var handset = User.ToHome())
            {
                // A 7-pixel drag (y 5 to 12) is not enough to show the delete target.
                handset.Do("push Notisia", "touch layout5 down 5 5", "touch layout5 move 5 12");
                Assert.DoesNotContain("@drawable/jsj", handset.Do("screen"));
                // Dragging to y 1700 shows the delete target as a second overlay item; releasing
                // there closes the overlay.
                Assert.Contains("overlay\n  ImageView @drawable/jsj", handset.Do("touch layout5 move 5 1700", "screen"));
                Assert.DoesNotContain("overlay", handset.Do("touch layout5 up", "screen"));
            }
        }

        [Fact]
        public void BootRegistersWithThePushService()
        {
            using (var handset = User.ToHome())
            {
                Assert.Contains("push: token registered", handset.Do("boot"));
                // The token must be stored in the preferences, not only registered.
                Assert.Contains("\"token\":\"push-token-358240051111110\"", handset.Preferences());
            }
        }
    }
}
