using Xunit;

namespace BelveDex.Tests
{
    public class CommentTests
    {
        [Fact]
        public void PostedArticleCommentShowsOnTheScreenAndOnTheServer()
        {
            using (var handset = User.ToHome())
            {
                // Row 5 is the article whose comments the backend serves under idd=20.
                handset.Do("item lang2_listview_news 5", "tap commentlinear");
                Assert.Contains("activity Fullscreen_comment_activity\n  EditText editText1 \"\"", handset.Do("screen"));
                // The editor opens empty for this article because no draft has been typed for it.
                Assert.Contains("toast: Comment has been posted", handset.Do("type editText1 Mi ta di akuerdo", "tap button1"));
                string article = handset.Do("screen");
                // The new comment takes the first slot, and older comments move down, so "Mi ta
                // bai mañan" is now third.
                Assert.Contains("TextView comment1_text \"Mi ta di akuerdo\"", article);
                Assert.Contains("TextView comment1_name \"Anonimo\"", article);
                Assert.Contains("TextView comment3_text \"Mi ta bai mañan\"", article);
                // The backend must list the new comment first for article 20.
                Assert.StartsWith("3<br>Mi ta di akuerdo<br>", handset.Fetch("http://www.news-backend.example/pais/app2_get_article_comments.php?idd=20"));
            }
        }

        [Fact]
        public void TopicCommentGoesToTheTopicEndpoint()
        {
            using (var handset = User.ToHome())
            {
                // Topic row 3 is topic 12; its comment button is divider2_6, not commentlinear.
                handset.Do("tap topicbutton", "item list_data_view2 3", "tap divider2_6");
                Assert.Contains("toast: Comment has been posted", handset.Do("type editText1 Bon topiko", "tap button1"));
                Assert.Contains("TextView comment_text \"Bon topiko\"", handset.Do("screen"));
                Assert.StartsWith("1<br>Bon topiko<br>", handset.Fetch("http://forum.example/pais/app3_topics_get_comments.php?idd=12"));
            }
        }

        [Fact]
        public void AnEmptyCommentIsNotSentAndADraftIsKept()
        {
            using (var handset = User.ToHome())
            {
                handset.Do("item lang2_listview_news 4", "tap commentlinear");
                // An empty comment gives no output at all: nothing is sent, no toast appears and
                // the editor stays open.
                Assert.Equal("", handset.Do("tap button1"));
                Assert.StartsWith("activity Fullscreen_comment_activity", handset.Do("screen"));
                // Going back keeps the typed text as a draft, shown on the article under commentl
                // and put back into the editor when it opens again.
                Assert.Contains("TextView commentl \"Mi borador\"", handset.Do("type editText1 Mi borador", "back", "screen"));
                Assert.Contains("EditText editText1 \"Mi borador\"", handset.Do("tap commentlinear", "screen"));
            }
        }

        [Fact]
        public void AFailedPostStaysInTheEditor()
        {
            using (var handset = User.ToHome())
            {
                // The network is switched off only after typing, so the post itself is what fails.
                handset.Do("item lang2_listview_news 4", "tap commentlinear", "type editText1 Sin internet", "network off");
                Assert.Contains("toast: Error posting comment, please try again", handset.Do("tap button1"));
                Assert.Contains("activity Fullscreen_comment_activity\n  EditText editText1 \"Sin internet\"", handset.Do("screen"));
                // The text kept after the failure can be posted again without retyping.
                Assert.Contains("toast: Comment has been posted", handset.Do("network on", "tap button1"));
            }
        }

        [Fact]
        public void CommentPicturesShowWhenTheCommentsComeSlowly()
        {
            using (var handset = User.ToHome())
            {
                // The pattern matches both app2_get_article_comments.php and
                // app3_topics_get_comments.php, so one rule covers the article, video and topic
                // screens below.
                handset.Relay("_comments.php", 1500);
                Assert.Contains("ImageView commentsimage1 bitmap 26x26", handset.Do("item lang2_listview_news 4", "screen"));
                Assert.Contains("ImageView userpicturecommenttext1 bitmap 26x26", handset.Do("back", "item lang2_listview_news 0", "screen"));
                Assert.Contains("ImageView comment_ff bitmap 22x22", handset.Do("back", "tap topicbutton", "item list_data_view2 4", "screen"));
            }
        }

        [Fact]
        public void CommentsThatCannotLoadAreTriedAFewTimesOnly()
        {
            using (var handset = User.ToHome())
            {
                // Every article comment request fails. The article body must still show, and the
                // later retries must stop so that opening another article is not blocked as still
                // busy.
                handset.Relay("get_article_comments", 0, failing: true);
                Assert.Contains("toast: Error retrieving comments...", handset.Do("item lang2_listview_news 4"));
                Assert.Contains("TextView news_text_text \"Final di futbol na stadion.", handset.Do("screen"));
                Assert.DoesNotContain("(still busy)", handset.Do("back", "item lang2_listview_news 0"));
                Assert.Contains("TextView texttext \"Video: parada grandi di Karnaval.", handset.Do("screen"));
            }
        }

        [Fact]
        public void ViewMoreListsEveryCommentWithItsPictureOrThePlaceholder()
        {
            using (var handset = User.ToHome())
            {
                string all = handset.Do("item lang2_listview_news 4", "tap viewmore", "screen");
                Assert.Contains("dialog comments_dialog", all);
                // Row 0 has a commenter picture and row 4 the unreadred placeholder; both are
                // drawn at 80x80.
                Assert.Contains("row 0\n        ImageView imageView1h bitmap 26x26 size 80x80\n        TextView textView2h \"Maria\"", all);
                Assert.Contains("row 4\n        ImageView imageView1h @drawable/unreadred size 80x80\n        TextView textView2h \"Ana\"", all);
                Assert.Contains("dialog comment_photo_dialog\n  ImageView imageView3 bitmap 26x26", handset.Do("back", "tap commentsimage1", "screen"));
            }
        }

        [Fact]
        public void TopicViewMoreShowsTheTopicsComments()
        {
            using (var handset = User.ToHome())
            {
                string all = handset.Do("tap topicbutton", "item list_data_view2 4", "tap viewmore", "screen");
                Assert.Contains("dialog topic_comments_dialog", all);
                // Topic row 4 is topic 11, so its comments are the ones listed.
                Assert.Contains("TextView textView1h \"Komentario 4 riba topiko 11\"", all);
                Assert.Contains("row 0\n        ImageView imageView1h bitmap 22x22", all);
                // With the network off the dialog must not open; only the toast appears.
                Assert.Contains("toast: There is no internet connection available", handset.Do("back", "network off", "tap viewmore"));
                Assert.DoesNotContain("dialog", handset.Do("screen"));
            }
        }
    }
}
