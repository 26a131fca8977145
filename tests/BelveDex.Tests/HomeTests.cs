using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace BelveDex.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomeShowsTheHeaderWithVideoTilesAndOneAd()
        {
            using (var handset = User.ToHome())
            {
                string home = handset.Do("screen");
                Assert.Contains("TextView tepatitlo \"Video: parada grandi di Karnaval\"", home);
                Assert.Contains("ImageView videoupbg bitmap 64x54", home);
                Assert.Contains("ImageView videodownbg bitmap 57x47", home);
                // The ad sits in row 1 or 2, so the pattern accepts either; its 120x40 image is
                // drawn at 1080x350.
                Assert.Matches("row [12]\n *ImageView imaB bitmap 120x40 size 1080x350\n *TextView tepatitlo \"Promo di siman\"", home);
                Assert.Contains("ImageView showtype @drawable/htn_audio", home);
                Assert.Contains("TextView duvaCometyJud \"5\"", home);
                // The lower video tile opens the video screen of its own article, not of the
                // header video.
                Assert.Contains("TextView textname \"Video: kareda di 5 km\"", handset.Do("tap videodownbg", "screen"));
            }
        }

        [Fact]
        public void TappingTheAdOpensItsLink()
        {
            using (var handset = User.ToHome())
            {
                // Reads the ad's row from the screen because it can be row 1 or row 2.
                string row = Regex.Match(handset.Do("screen"), "row ([12])\n *ImageView imaB bitmap 120x40").Groups[1].Value;
                Assert.Contains("intent: android.intent.action.VIEW data=http://ads.example/promo", handset.Do("item lang2_listview_news " + row));
            }
        }

        [Fact]
        public void ScrollingLoadsEachNextPageUntilTheArticlesRunOut()
        {
            using (var handset = User.ToHome())
            {
                // The first page and two more loads come from three scrolls; the third is checked
                // separately below.
                handset.Do("scroll lang2_listview_news", "scroll lang2_listview_news");
                string end = handset.Do("scroll lang2_listview_news", "screen");
                // With the ad data the list ends at 26 rows (0 to 25); without it, at 24 rows (0
                // to 23), so the ads add two rows by the end.
                Assert.Contains("row 25\n", end);
                Assert.DoesNotContain("row 26", end);
                Assert.Matches("Biblioteka ta renobá(.|\n)*Video: tormenta den Karibe(.|\n)*Farmacéutiko ta duna konseho(.|\n)*Preparashon pa Karnaval ta kuminsá", end);
                // Refreshing shows the list from row 0 again.
                Assert.Contains("row 0\n", handset.Do("refresh replistswiperefresh", "screen"));
            }
        }

        [Fact]
        public void WithoutAnAdScrollingStillLoadsEachNextPage()
        {
            using (var handset = User.ToHome(User.DataWithoutAd()))
            {
                string end = handset.Do("scroll lang2_listview_news", "scroll lang2_listview_news", "scroll lang2_listview_news", "screen");
                Assert.Contains("row 23\n", end);
                Assert.DoesNotContain("row 24", end);
            }
        }

        [Fact]
        public void TappingARowOpensTheScreenOfItsType()
        {
            using (var handset = User.ToHome())
            {
                // The audio screen is laid out in articlemain and the news screen in scrollll; the
                // text_name check alone does not tell them apart.
                Assert.Contains("TextView text_name \"Wega di number: resultado di awe\"", handset.Do("item lang2_listview_news 3", "screen"));
                Assert.Contains("ScrollView articlemain", handset.Do("screen"));
                Assert.Contains("TextView text_name \"Final di futbol na stadion\"", handset.Do("back", "item lang2_listview_news 4", "screen"));
                Assert.Contains("ScrollView scrollll", handset.Do("screen"));
                Assert.Contains("TextView textname \"Video: kareda di 5 km\"", handset.Do("back", "item lang2_listview_news 8", "screen"));
            }
        }

        [Fact]
        public void AudioAndVideoButtonsListOnlyThatType()
        {
            using (var handset = User.ToHome())
            {
                string audio = handset.Do("tap audiobutton", "screen");
                // The audio list has three rows (0 to 2), and only two of them carry the audio
                // mark.
                Assert.Equal(2, Regex.Matches(audio, "showtype @drawable/htn_audio").Count);
                Assert.Contains("row 2", audio);
                Assert.DoesNotContain("row 3", audio);
                string video = handset.Do("tap videobutton", "screen");
                // The video list has four rows (0 to 3), three of them marked as video, and no
                // audio row.
                Assert.Equal(3, Regex.Matches(video, "showtype @drawable/htn_video").Count);
                Assert.Contains("row 3", video);
                Assert.DoesNotContain("htn_audio", video);
            }
        }

        [Fact]
        public void AReplyThatIsNoNumberShowsTheNoInternetScreen()
        {
            using (var handset = User.ToHome())
            using (var garbage = new TcpListener(IPAddress.Loopback, 0))
            {
                // Port 0 lets the system choose a free port; it is read from LocalEndpoint only
                // after Start.
                garbage.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        using (var client = await garbage.AcceptTcpClientAsync())
                        {
                            var stream = client.GetStream();
                            // The request is read once and ignored; every request gets the same
                            // reply.
                            await stream.ReadAsync(new byte[4096]);
                            // The 4-byte body "oops" matches Content-Length 4. It is an HTTP 200
                            // reply whose body is not a number.
                            await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 4\r\nConnection: close\r\n\r\noops"));
                        }
                    }
                });
                var proxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)garbage.LocalEndpoint).Port);
                // DefaultWebProxy is process-wide, so every WebRequest made after this goes
                // through the listener above.
                WebRequest.DefaultWebProxy = proxy;
                Assert.Contains("Button retrybutton \"Retry\"", handset.Do("tap homebutton", "screen"));
            }
        }
    }
}
