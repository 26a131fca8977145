using System;
using System.IO;
using Xunit;

namespace BelveDex.Tests
{
    public class TopicTests
    {
        /// <summary>
        /// Found next to the test binaries under data/pics; both the create and edit tests pick
        /// this file.
        /// </summary>
        static readonly string Picture = Path.Combine(AppContext.BaseDirectory, "data", "pics", "article7.png");

        [Fact]
        public void TopicListShowsTheHeaderAndTopics()
        {
            using (var handset = User.ToHome())
            {
                string list = handset.Do("tap topicbutton", "screen");
                // Row 0 is the create row, with an empty 100x100 image and "Anonimo". Tapping it
                // opens the create form.
                Assert.Contains("row 0\n            ImageView imageView1 empty size 100x100\n            TextView textView1 \"Anonimo\"", list);
                Assert.Contains("TextView textView1 \"Bakansi na bonaire\"", list);
                // Long descriptions are cut to 70 characters and followed by "...".
                Assert.Contains("TextView textView3 \"Topiko 12: un diskushon largu kaminda tur hende por duna nan opinion t...\"", list);
                Assert.Contains("TextView textView1 \"Promo di siman\"", list);
                // One scroll reaches row 11.
                Assert.Contains("row 11\n", handset.Do("scroll list_data_view2", "screen"));
            }
        }

        [Fact]
        public void WhenTheAdFailsScrollingStillLoadsTheNextPage()
        {
            using (var handset = User.ToHome())
            {
                // The ad request fails for every topic page, yet two scrolls must still reach the
                // oldest topics.
                handset.Relay("app3_get_localads", 0, failing: true);
                Assert.Contains("TextView textView1 \"Bon binida na e forum\"", handset.Do("tap topicbutton", "scroll list_data_view2", "scroll list_data_view2", "screen"));
            }
        }

        [Fact]
        public void TopicReadShowsTheTopicWithoutTheEditRowForOthers()
        {
            using (var handset = User.ToHome())
            {
                string topic = handset.Do("tap topicbutton", "item list_data_view2 4", "screen");
                // Topic row 4 is not the user's own, so the edit row is gone; row 10 in the owner
                // test shows it.
                Assert.Contains("LinearLayout closetopicc (gone)", topic);
                Assert.Contains("TextView closedtopicname \"Plaka i banko\"", topic);
                Assert.Contains("TextView divider_7 \"This topic created on 21/10/2026\"", topic);
                Assert.Contains("ImageView divider_6 bitmap 81x61", topic);
                Assert.Contains("TextView mentalpriv \"Promo di siman\"", topic);
                Assert.Contains("ImageView divider2_8 bitmap 120x40 size 1080x350", topic);
                Assert.Contains("TextView comment3_text \"Komentario 3 riba topiko 11\"", topic);
                // Tapping the topic picture opens it in the dialog at its own size, 81x61.
                Assert.Contains("dialog comment_photo_dialog\n  ImageView imageView3 bitmap 81x61", handset.Do("tap divider_6", "screen"));
            }
        }

        [Fact]
        public void CreatingATopicChecksEachFieldThenUploadsTheScaledPicture()
        {
            using (var handset = User.ToHome())
            {
                handset.Do("tap topicbutton", "item list_data_view2 0");
                // The checks run in this order: name missing, name too short ("abc", 3
                // characters), description missing, description too short ("kortiku", 7
                // characters) and picture missing. Each step fixes one field to reach the next
                // check.
                Assert.Contains("toast: Bo mester hinka un nomber pa e topiko", handset.Do("tap button3"));
                Assert.Contains("toast: Bo topiko su nomber ta muchu kortiku", handset.Do("type editText1 abc", "tap button3"));
                Assert.Contains("toast: Bo mester hinka un diskripshon pa e topiko", handset.Do("type editText1 Topiko nobo", "tap button3"));
                Assert.Contains("toast: Bo topiko su diskripshon ta muchu kortiku", handset.Do("type dev_hib_txt_box kortiku", "tap button3"));
                Assert.Contains("toast: Bo mester buta un potret pa e topiko", handset.Do("type dev_hib_txt_box Un deskripshon largu", "tap button3"));
                Assert.Contains("[android.intent.action.GET_CONTENT type=image/*]", handset.Do("tap button4"));
                // The picked file is 47x37, previewed at 1080x400.
                Assert.Contains("ImageView imageView2 bitmap 47x37 size 1080x400", handset.Do("pick " + Picture, "screen"));
                string list = handset.Do("tap button3", "screen");
                // The list shows the uploaded picture at 800x290, not at the 47x37 of the picked
                // file.
                Assert.Contains("ImageView imageView1 bitmap 800x290 size 1080x300\n            TextView textView1 \"Topiko nobo\"", list);
                // The new topic must be within min=0&max=1 and carry today's date as dd/MM/yyyy.
                Assert.Contains("Un deskripshon largu<br>0<br>" + DateTime.Today.ToString("dd/MM/yyyy") + "<br>0<br>Anonimo",
                    handset.Fetch("http://forum.example/pais/app3_get_topics.php?min=0&max=1"));
                // The new topic gets id 14, one above the 13 stored as highstid, and its record
                // ends with the number also in the push token.
                Assert.EndsWith("<br>358240051111110", handset.Fetch("http://forum.example/pais/app3_read_topic.php?id=14"));
            }
        }

        [Fact]
        public void TheOwnerEditsThenDeletesTheTopic()
        {
            using (var handset = User.ToHome())
            {
                // Row 10 is the user's own topic 5, so the edit row closetopicc is visible.
                string topic = handset.Do("tap topicbutton", "item list_data_view2 10", "screen");
                Assert.Contains("LinearLayout closetopicc\n", topic);
                string edit = handset.Do("tap welcome_x4", "screen");
                Assert.Contains("TextView textView21 \"Modifika post\"", edit);
                Assert.Contains("EditText topic_post_create_name_edit_text \"mI TOPIKO di prueba\"", edit);
                handset.Do("type topic_post_create_name_edit_text Topiko editá", "tap topic_post_create_select_photo_btn", "pick " + Picture);
                Assert.Contains("ListView list_data_view2", handset.Do("tap topic_post_create_post_btn", "screen"));
                // The edited name reaches the backend before the list is reopened.
                Assert.StartsWith("Topiko editá<br>", handset.Fetch("http://forum.example/pais/app3_read_topic.php?id=5"));
                Assert.Contains("TextView closedtopicname \"Topiko editá\"\n", handset.Do("item list_data_view2 10", "screen"));
                Assert.Contains("ImageView divider_6 bitmap 47x37", handset.Do("screen"));
                Assert.Contains("ListView list_data_view2", handset.Do("tap welcome_x4", "tap delete", "screen"));
                Assert.DoesNotContain("Topiko editá", handset.Fetch("http://forum.example/pais/app3_get_topics.php?min=0&max=20"));
            }
        }

        [Fact]
        public void DeletingATopicThatIsGoneSaysSo()
        {
            using (var handset = User.ToHome())
            {
                handset.Do("tap topicbutton", "item list_data_view2 10", "tap welcome_x4");
                // Deletes topic 5 on the backend first, so the app's own delete finds it gone.
                handset.Fetch("http://forum.example/pais/app3_delete_topic.php?idd=5");
                Assert.Contains("toast: Bo topiko no a ser kita, purba atrobe", handset.Do("tap delete"));
            }
        }
    }
}
