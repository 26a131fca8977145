using Xunit;

namespace BelveDex.Tests
{
    public class ArticleTests
    {
        [Fact]
        public void NewsArticleShowsItsPartsAndOpensItsPictures()
        {
            // Row 4 is the football article here; without the ad row it sits one row higher (row 3
            // in the ad-free test below).
            using (var handset = User.ToHome())
            {
                string article = handset.Do("item lang2_listview_news 4", "screen");
                Assert.Contains("TextView article_header_text \"ATK Deporte | Edishon 21\"", article);
                Assert.Contains("TextView news_text_ex \"25/11/2026 | Deporte\"", article);
                Assert.Contains("TextView news_text_text \"Final di futbol na stadion.\\nDetaye aki.\\n\"", article);
                Assert.Contains("ImageView pin3 bitmap 20x50", article);
                Assert.Contains("ImageView localads bitmap 120x40 size 1080x350", article);
                Assert.Contains("TextView comment3_text \"Mi tabata eibé\"", article);
                // The "View more" label has to be the last thing on the article screen.
                Assert.EndsWith("TextView viewmore \"View more\"", article);
                Assert.Contains("ImageView commentsimage1 bitmap 26x26", article);
                // The picture dialog opened from a comment shows that picture at its own size,
                // 61x51 here.
                Assert.Contains("dialog comment_photo_dialog\n  ImageView imageView3 bitmap 61x51", handset.Do("tap imN1", "screen"));
                Assert.Contains("dialog comment_photo_dialog\n  ImageView imageView3 bitmap 50x20", handset.Do("back", "tap pin2", "screen"));
                Assert.Contains("intent: android.intent.action.VIEW data=http://ads.example/promo", handset.Do("back", "tap localads"));
                Assert.Contains("[android.intent.action.SEND type=text/plain android.intent.extra.SUBJECT=Final di futbol na stadion", handset.Do("tap fabsharearticle"));
            }
        }

        [Fact]
        public void FollowSubscribesAndATapAgainUnsubscribes()
        {
            using (var handset = User.ToHome())
            {
                // The topic number matches the article's number 21, which a push ending in |21|
                // also opens in PushTests.
                Assert.Contains("push: subscribe /topics/21", handset.Do("item lang2_listview_news 4", "tap follownotifications"));
                // The follow state survives leaving and reopening the article, so the label has
                // switched to the stop text.
                Assert.Contains("\"Stop Di Risibi notifikashon ora hende komenta\"", handset.Do("back", "item lang2_listview_news 4", "screen"));
                Assert.Contains("push: unsubscribe /topics/21", handset.Do("tap follownotifications"));
                Assert.Contains("\"Risibi Notifikashon ora hende komenta\"", handset.Do("screen"));
                // The video row follows under its own number, 24, through a different button id
                // than the news article.
                Assert.Contains("push: subscribe /topics/24", handset.Do("back", "item lang2_listview_news 0", "tap follow"));
                Assert.Contains("push: unsubscribe /topics/24", handset.Do("tap follow"));
            }
        }

        [Fact]
        public void AudioArticlePlaysOncePreparedAndATapPausesIt()
        {
            using (var handset = User.ToHome())
            {
                // Playback starts when the row opens, without a tap, so the play line is in the
                // output of the item command itself.
                Assert.Contains("sound: play https://newsapp.example/news/sounds/a22.wav", handset.Do("item lang2_listview_news 3"));
                string audio = handset.Do("screen");
                Assert.Contains("ImageView imageViewcaptions @drawable/pause_btn", audio);
                Assert.Contains("TextView text_ex \"26/11/2026 | Wega di number\"", audio);
                Assert.Contains("TextView textt \"Wega di number: resultado di awe.\\nDetaye aki.\\n\"", audio);
                // The pause/play toggle is on imgd, while the icon that shows the state is
                // imageViewcaptions.
                Assert.Contains("sound: pause", handset.Do("tap imgd"));
                Assert.Contains("ImageView imageViewcaptions @drawable/play_btn", handset.Do("screen"));
                Assert.Contains("sound: play", handset.Do("tap imgd"));
            }
        }

        [Fact]
        public void VideoArticleOpensThePlayerWithItsVideo()
        {
            using (var handset = User.ToHome())
            {
                string video = handset.Do("item lang2_listview_news 0", "screen");
                Assert.Contains("TextView textex \"28/11/2026 | Karnaval 2019\"", video);
                Assert.Contains("TextView texttext \"Video: parada grandi di Karnaval.\\nDetaye aki.\\n\"", video);
                // The player opens only from the picture tap, not from opening the row.
                string player = handset.Do("tap picture");
                Assert.Contains("player: initialize key=YOUR_YOUTUBE_API_KEY", player);
                Assert.Contains("player: load video vidA1b2C3d4", player);
            }
        }

        [Fact]
        public void WithoutAnAdEachArticleAndTopicScreenStillShowsItsContent()
        {
            using (var handset = User.ToHome(User.DataWithoutAd()))
            {
                // With no ad data, topic row 4 still shows its body, and tapping the empty ad slot
                // divider2_8 must open no activity.
                Assert.Contains("TextView divider2_13 \"Topiko 10: ", handset.Do("tap topicbutton", "item list_data_view2 4", "screen"));
                Assert.DoesNotContain("activity", handset.Do("tap divider2_8"));
                handset.Do("tap homebutton");
                // Without the ad row every later article sits one row higher: the football article
                // is row 3 and the audio row 2, instead of 4 and 3.
                Assert.Contains("TextView news_text_text \"Final di futbol na stadion.", handset.Do("item lang2_listview_news 3", "screen"));
                Assert.Contains("sound: play https://newsapp.example/news/sounds/a22.wav", handset.Do("back", "item lang2_listview_news 2"));
                Assert.Contains("TextView textt \"Wega di number: resultado di awe.", handset.Do("screen"));
                Assert.Contains("TextView texttext \"Video: parada grandi di Karnaval.", handset.Do("back", "item lang2_listview_news 0", "screen"));
                Assert.DoesNotContain("activity", handset.Do("tap localads"));
            }
        }

        [Fact]
        public void AttachmentsOpenTheDownloadLinkThatServesTheFile()
        {
            using (var handset = User.ToHome())
            {
                // Row 6 is the article with attachments; the holder opens the list of file names.
                string list = handset.Do("item lang2_listview_news 6", "tap attachementholder", "screen");
                Assert.Contains("TextView title \"Skedul.txt\"", list);
                Assert.Contains("TextView title \"Reglamento.pdf\"", list);
                string url = "http://www.downloads.example/downloader/download_file_file.php?skhf874wdkxn33748=NDE=";
                // Opening an attachment hands its download link to the system instead of showing
                // anything in the app.
                Assert.Contains("intent: android.intent.action.VIEW data=" + url, handset.Do("item main_ListView 0"));
                Assert.DoesNotContain("dialog", handset.Do("screen"));
                // The link must serve exactly the bytes of data/files/skedul.txt from the test
                // output folder.
                Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "data", "files", "skedul.txt")), handset.Fetch(url));
            }
        }

        [Fact]
        public void UnknownArticleShowsTheNoInternetScreen()
        {
            using (var handset = User.ToHome())
            {
                // Id 999 matches no article. Pressing and releasing the chat head without a move
                // counts as a tap, and the unknown article ends on the no-internet screen.
                handset.Do("push Nada<<|999|", "touch layout5 down 5 5", "touch layout5 up");
                Assert.Contains("Button retrybutton \"Retry\"", handset.Do("screen"));
            }
        }
    }
}
