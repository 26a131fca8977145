using System;
using System.IO;
using Android.App;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using ModernHttpClient;
using Felipecsl.GifImageViewLibrary;
using System.Net.Http;
using Android.Support.V4.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Graphics.Drawables.Shapes;

namespace BelveDex
{
    public class termsandconditions : Android.Support.V4.App.Fragment
    {
        public bool bia;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        public termsandconditions(bool b)
        {
            bia = b;
        }
        /// <summary>
        /// The parameterless constructor, which Android uses when it recreates the fragment,
        /// defaults to showing the agree button text.
        /// </summary>
        public termsandconditions()
        {
            bia = true;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.termsandconditions,container, false);
            TextView terms = view.FindViewById<TextView>(Resource.Id.textView1);
            Button but = view.FindViewById<Button>(Resource.Id.button3);
            if (bia)
            {
                but.Text = "I agree";
            }
            terms.Text= "Terms & Conditions \r\n"
                        + "USER TERMS & CONDITIONS ('the agreement') \r\n"
                        + "Please read this agreement carefully. It sets out the terms under which Placeholder Studios offers you use of its interactive services as defined in clause 1.1 of this agreement.' BY USING ANY OF THE INTERACTIVE SERVICES AND/OR THE MOBILE APPLICATION YOU AGREE THAT YOU HAVE READ AND ACCEPT THESE TERMS AND CONDITIONS AND THAT THEY SHALL APPLY TO YOUR USE. IF YOU DO NOT WISH TO BE BOUND BY THEM, PLEASE CLOSE AND UNINSTAL THIS MOBILE APPLICATION. \r\n"
                        + "This agreement is made between you and Placeholder Studios \r\n"
                        + "1. Interactive Services \r\n"
                        + "1.1 Placeholder Studios may make available to you chat areas, forums and/or other means by which communications, including User Generated Content, may be made available and/or disseminated publicly on the Mobile application; shopping and other commercial and/or transactional services; advisory services; and/or competitions and/or prize draws (all together the 'Interactive Services'). \r\n"
                        + "1.2 The Interactive Services may be operated by third parties and where they are this will be made clear to you. Where such Interactive Services are operated by a third party you may be asked to supply information and/or data (including, without limitation, financial, credit card and/or bank data), where that third party may have specific additional terms and conditions which apply. Further, when using such Interactive Services operated by such third parties, you will be dealing with them directly and as such any contracts and/or arrangements will be formed between you and them, without Placeholder Studios as a party and Placeholder Studios cannot be held liable for your use of or any liability arising out of the same (save to the extent required by law). \r\n"
                        + "2. Use of the Mobile application and the Interactive Services \r\n"
                        + "2.1 The Mobile application and the Interactive Services are for personal and non-commercial use only. You may download and print portions of the Mobile application and/or the Interactive Services for your personal, non-commercial use only. In particular, you may not use any information from any directory or other listing or information retrieval service (if any) made available on or by the Mobile application and/or the Interactive Services, in connection with any business or commercial undertaking (whether or not for profit). Any other use of materials on the Mobile application and/or the Interactive Services, including User Generated Content (including without limitation reproduction for a purpose other than that noted above and any modification, distribution or republication) without the prior written permission of Placeholder Studios is strictly prohibited. You also agree not to frame the Mobile application for any purpose, unless specifically authorised by Placeholder Studios to do so. \r\n"
                        + "2.2 You agree that you shall not use the Mobile application or the Interactive Services to transmit or knowingly or recklessly receive or give (or knowingly or recklessly authorise or permit any other person to receive, give or transmit) material which is obscene, threatening, menacing, offensive, defamatory, invasive of another's privacy, abusive, in breach of confidence, in breach of any intellectual property right (including copyright) or otherwise violates any applicable law or regulation or code, or which makes excessive demands for bandwidth or contains any virus or which may otherwise impair or harm Placeholder Studios's computer systems or any third party computer system; and \r\n"
                        + "2.3 (a) You agree that you will not submit any material to the Mobile application, including, without limitation, comments, reviews, ratings and material: \r\n"
                        + "(i) that is in any way, threatening, abusive, offensive, defamatory, invasive of another's privacy, abusive, in breach of confidence, embarrassing to any person or likely to deceive any person, hateful, blasphemous, pornographic, or racially, ethnically or otherwise objectionable; \r\n"
                        + "(ii) in respect of which you do not have the necessary licences or approvals; \r\n"
                        + "(iii) which constitutes or encourages conduct that would be considered a criminal offence or otherwise contrary to any law, regulation or code of practice, give rise to civil liability or infringe the rights of any third party anywhere in the world; \r\n"
                        + "(iv) which is or could be technically harmful; \r\n"
                        + "(v) which is or may be deemed to be advertising or promotional materials including 'spam' email; \r\n"
                        + "(vi) which makes excessive demands for bandwidth; \r\n"
                        + "(vii) which is inaccurate or misleading. \r\n"
                        + "(b) You will not impersonate any person or entity when submitting User Generated Content or misrepresent any affiliation with any person or entity. \r\n"
                        + "(c) You acknowledge that Placeholder Studios has no obligation to monitor any User Generated Content but Placeholder Studios has the sole discretion to modify or delete any such User Generated Content in its sole discretion and may remove any such material at any time. Notwithstanding this, you are solely responsible for and bear the legal risk associated with such User Generated Content anywhere in the world. \r\n"
                        + "(d) In the event that you are in breach of these Terms and Conditions and/or Placeholder Studios's Standards for User Generated Content at any time, Placeholder Studios may forthwith terminate any account that you have with it and you may not open another account with Placeholder Studios and Placeholder Studios reserves the right to terminate any such account. In the event that you continue to contravene these Terms and Conditions and/or the Standards for User Generated Content Placeholder Studios reserves the right to contact your employer, school or college or your internet service provider. \r\n"
                        + "(e) Placeholder Studios will co-operate with law enforcement or regulatory authorities or any court order requesting or requiring it to disclose the identity or location of or any other information in relation to anyone who has submitted User Generated Content to Placeholder Studios in breach or allegedly in breach of these Terms and Conditions and/or the Standards for User Generated Content. We may also disclose such information where we are advised by our lawyers that a court order would be granted requiring us to disclose it, even if no legal proceedings have been commenced in relation to the same. \r\n"
                        + "(f) The Mobile application enables users of the Mobile application to view the Profile pages of registered users and enables registered users with Profile pages to share personal data with other registered users who have Profile pages. You agree that you will only use other users' personal data published on the Mobile application in accordance with the applicable laws and regulations (including, without limitation, data protection laws) and, without limitation to the other provisions of these Terms and Conditions, that you will only use other users' personal data for lawful purposes and as expressly permitted by such other user(s). \r\n"
                        + "(g) You will not access or attempt to access the accounts of other users or penetrate or attempt to penetrate Placeholder Studios's security measures. \r\n"
                        + "(h) You acknowledge that submitting any 'redu' to the Mobile application does not guarantee that the 'redu' or any part of it will appear on the Mobile application. You cannot edit or remove 'redu' once you have submitted it to the Mobile application. However, if you become aware of any inaccuracy in UGC submitted by you, please contact Placeholder Studios at support@studio.example \r\n"
                        + "2.4 If you publish any User Generated Content via the Interactive Services by way of contributions to chats, discussions or user reviews or comments, you automatically and hereby grant to Placeholder Studios a perpetual, royalty free, irrevocable, non-exclusive right and license to use, reproduce, modify, publish, translate, create derivative works from and distribute such User Generated Content into any form, medium or technology now known or hereafter developed. In addition, as between you and Placeholder Studios, you assert and waive any and all moral rights in such User Generated Content. \r\n"
                        + "2.5 The intellectual property in all design, text, graphics and other material (other than User Generated Content) and the selection or arrangement of such material in the Mobile application and/or the Interactive Services is owned by Placeholder Studios and/or its respective licensors. \r\n"
                        + "2.6 Save to the extent required by law, no representations, warranties or terms of any kind are made in respect of the Mobile application and/or the Interactive Services or their contents (including, without limitation, any views or comment made). All information and/or data included in and/or on the Mobile applications, the Interactive Services, including any 'redu', and/or in any directory or other listings or information retrieval service made available on or by the Mobile application and/or the Interactive Services and/or the 'redu' has been so made available for guidance only. Placeholder Studios has no responsibility or control over the contents of 'redu' which may not be accurate and Placeholder Studios cannot be held liable for any contents of 'redu' or any consequences of you relying on it. Please be aware that any information and/or data in 'redu' provided by another user may be incorrect or misleading and it is your responsibility to take precautions and use common sense when using any information and/or data contained in any 'redu'.Your use of all and any information and/or data included in and/or on the Mobile applications, the Interactive Services, including any 'redu', and/or in any directory or other listings or information retrieval service made available on or by the Mobile application and/or the Interactive Services and/or the 'redu' is therefore entirely at your own risk. All liability of Placeholder Studios, its directors, employees or other representatives howsoever arising for any loss suffered as a result of your use of the Mobile application and/or the Interactive Services is expressly excluded to the fullest extent permitted by law. \r\n"
                        + "2.7 The Mobile application and/or the Interactive Services may include links to Mobile applications and/or services owned and/or operated by third parties. These are provided for your convenience only and Placeholder Studios is not responsible for and does not give any warranties or make any representations regarding any such web Mobile applications and/or services and is not responsible for or liable in relation to the content or your use of such web Mobile applications (save to the extent required by law). \r\n"
                        + "2.8 The onus for ensuring that material presented on the Internet is legal rests with the original content provider, and Placeholder Studios will not be under any obligations to limit access to material unless notified that it is illegal or otherwise in breach of these Terms and Conditions. Notwithstanding, Placeholder Studios shall have the right to remove any items it believes may be illegal or otherwise in breach of these Terms and Conditions. \r\n"
                        + "2.9 Placeholder Studios is the owner of: \r\n"
                        + "(a) those trade mark(s) indicated as such throughout the Mobile application from time to time; and \r\n"
                        + "(b) all other trade marks used in the Mobile application and/or the Interactive Service which are not licensed to it by any third party. \r\n"
                        + "All other trade marks, product names and company names or logos cited therein are the property of their respective owners. \r\n"
                        + "3. Availability and Security of the Mobile application and the Interactive Service \r\n"
                        + "3.1 Due to the nature of the Internet, Placeholder Studios does not promise full and error free operation of the Mobile application and/or the Interactive Services at all times. All liability of Placeholder Studios, its directors or employees howsoever arising for any loss whatsoever arising from your use of or inability to use the Mobile application and/or the Interactive Services is excluded, insofar as it is possible to do so in law. \r\n"
                        + "3.2 Placeholder Studios shall use reasonable endeavours to ensure that the Mobile application, the Interactive Services and any information it holds on you are kept secure. However, due to the nature of the Internet, Placeholder Studios cannot accept any liability for those who intentionally attempt to and/or gain unauthorised access to the same by means such as, without limitation, computer hacking (save to the extent that Placeholder Studios is unable to exclude such liability by law). \r\n"
                        + "4. Payment \r\n"
                        + "The Mobile application and the Interactive Services are currently made available without charge to you by Placeholder Studios. However, you are responsible for all telephone charges necessary to access and use the Mobile application and the Interactive Services which are made available. \r\n"
                        + "5. Termination \r\n"
                        + "Placeholder Studios may permanently terminate your access to the Interactive Services immediately for any reason. \r\n"
                        + "6. Claims \r\n"
                        + "Where a claim is brought against Placeholder Studios by a third party in relation to your use of the Mobile application and/or the Interactive Services and/or any User Generated Content you agree to fully reimburse Placeholder Studios and all companies within the Placeholder Studios group for all losses, costs, actions, claims, damages, expenses (including legal costs and expenses) or liabilities, whatsoever suffered or incurred by Placeholder Studios or companies within the Placeholder Studios group in or as a consequence of your breach of this Agreement and/or your use of the Mobile application and/or Interactive Services and/or any User Generated Content which is included on the Mobile application and/or the Interactive Services. \r\n"
                        + "7. Force Majeure \r\n"
                        + "Neither party shall be liable to the other, for any loss or damage which may be suffered by the other party due to any cause beyond the first party's reasonable control including without limitation any power failure. \r\n"
                        + "8. Notices \r\n"
                        + "Any notices shall, unless otherwise expressly stated, be in writing and shall be given by sending the same by e-mail, first class post, or facsimile transmission to the other party's address as may be designated in writing from time to time. Any notice sent by first class post shall be deemed (in the absence of evidence of early receipt) to have been delivered two days after dispatch. Any notice given by e-mail or facsimile transmission shall be deemed to have been delivered on the next working day following transmission. \r\n"
                        + "9. Assignment \r\n"
                        + "9.1 This Agreement shall be personal to you and you may not assign, transfer, sublet, lease or delegate all or any of your rights and obligations, without Placeholder Studios's prior written consent. \r\n"
                        + "9.2 Placeholder Studios reserves the right to assign or transfer all or any of its rights and obligations under this Agreement to any companies in the same group as Placeholder Studios or other third party. In the event of assignment or transfer, notification will either be given to you by e-mail or posted on the Mobile application. \r\n"
                        + "10. No Waiver \r\n"
                        + "Failure by either party to exercise or enforce any right conferred shall not be deemed to be a waiver of any such right nor operate so as to bar that exercise or enforcement thereof or of any other right on any later occasion. \r\n"
                        + "11. Variation of Terms \r\n"
                        + "Placeholder Studios reserves the right to vary this Agreement from time to time and such changes shall become effective as soon as they are posted. Your continued use of the Mobile application constitutes your agreement to all such changes. \r\n"
                        + "12. Law and Jurisdiction \r\n"
                        + "Where the Mobile application and/or the Interactive Services are accessed from the Netherlands or Curacao, or from outside of the previously mentioned regions this Agreement shall be governed by the laws of The Netherlands and you hereby submit to the exclusive jurisdiction of the Dutch courts.";
            // Both branches open the home screen, so the button behaves the same whatever bia is.
            but.Click += delegate
            {
                if (bia == true)
                {
                    ((MainActivity)Activity).addfragment(new Home_frag(), "home");
                }
                else
                {
                    ((MainActivity)Activity).addfragment(new Home_frag(), "home");
                }
            };
            return view;
        }
    }
    public class TopicListViewAdapter : BaseAdapter<TopicClass>
    {
        public List<TopicClass> mItems;
        private Context mContext;
        public TopicListViewAdapter(Context context, List<TopicClass> items)
        {
            mItems = items;
            mContext = context;
        }

        public override int Count
        {
            get { return mItems.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row position doubles as the item id.
            return position;
        }

        public override TopicClass this[int index]
        {
            get { return mItems[index]; }
        }
        /// <summary>
        /// This replaces the list reference only. The caller must call NotifyDataSetChanged for the
        /// change to show.
        /// </summary>
        public void update(List<TopicClass> m)
        {
            mItems = new List<TopicClass>();
            mItems = m;
        }

        /// <summary>
        /// This returns 0 when no context is given. Otherwise it converts dp to pixels using the
        /// screen density.
        /// </summary>
        public int ConvertDpIntoPx(Context mcontext, float ourdpmeasure)
        {
            if (mcontext == null)
            {
                return 0;
            }
            else
            {
                Resources r = mcontext.Resources;
                int px = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ourdpmeasure, r.DisplayMetrics);
                return px;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // convertView is never reused, because each branch inflates a fresh layout.
            View view = convertView;
            // A row whose type is "Ads" always uses the ad layout. Otherwise, position 0 is always
            // the write-new header, and every other position is a normal topic row.
            if (mItems[position].type != "Ads")
            {
                if (position == 0)
                {
                    view = LayoutInflater.From(mContext).Inflate(Resource.Layout.topic_write_new, null, false);
                    // The header shows the profile picture only when one is set, and always shows
                    // the name.
                    if(mItems[position].ProfilePic != null)
                    {
                        ImageView image1 = view.FindViewById<ImageView>(Resource.Id.imageView1);
                        image1.SetImageBitmap(mItems[position].ProfilePic);
                    }
                    
                    TextView name = view.FindViewById<TextView>(Resource.Id.textView1);
                    name.Text = mItems[position].name;
                }
                else
                {
                    view = LayoutInflater.From(mContext).Inflate(Resource.Layout.topic_list, null, false);
                    // The topic picture is shown only when imageString is non-empty. The bitmap
                    // comes from Image, not from the string.
                    if (mItems[position].imageString != "")
                    {
                        ImageView image1 = view.FindViewById<ImageView>(Resource.Id.imageView1);
                        image1.SetImageBitmap(mItems[position].Image);
                    }
                    TextView name = view.FindViewById<TextView>(Resource.Id.textView1);
                    name.Text = mItems[position].name;
                    // The name is shown with its first character upper-cased and the rest
                    // lower-cased, so "hELLO" becomes "Hello".
                    name.Text = name.Text.First().ToString().ToUpper() + name.Text.Substring(1).ToLower();
                    TextView date = view.FindViewById<TextView>(Resource.Id.textView5);
                    date.Text = mItems[position].date;
                    TextView txt = view.FindViewById<TextView>(Resource.Id.textView3);
                    txt.Text = mItems[position].txt;
                    // Text longer than 70 characters is cut to 70 and followed by "...", so at
                    // most 73 characters are shown.
                    if(txt.Text != "" && txt.Text.Length> 70)
                    {
                        txt.Text = txt.Text.Substring(0, 70);
                        txt.Text = txt.Text + "...";
                    }

                    TextView commsnum = view.FindViewById<TextView>(Resource.Id.textView22);
                    commsnum.Text = mItems[position].commsnum;

                    TextView viewsum = view.FindViewById<TextView>(Resource.Id.textView23);
                    viewsum.Text = mItems[position].viewsum;
                }
            }
            else
            {
                view = LayoutInflater.From(mContext).Inflate(Resource.Layout.topic_list_ad, null, false);
                ImageView image = view.FindViewById<ImageView>(Resource.Id.imageView1);
                image.SetImageBitmap(mItems[position].Image);
                TextView txts = view.FindViewById<TextView>(Resource.Id.textView1);
                txts.Text = mItems[position].txt;
                // Ad text is hidden completely when empty, so an image-only ad takes no space for
                // text.
                if(txts.Text == "")
                {
                    txts.Visibility = ViewStates.Gone;
                }
                else
                {
                    txts.Visibility = ViewStates.Visible;
                }
                // An ad with size "1" gets a 175 dp tall image. Other ads keep the height from the
                // layout.
                if (mItems[position].adsize == "1")
                {
                    var lp = image.LayoutParameters;
                    lp.Height = ConvertDpIntoPx(mContext, 175);
                }
            }
            return view;
        }

    }
    /// <summary>
    /// This is one row of the topic list. type, adsize and imageString decide which layout and
    /// which optional parts the adapter shows.
    /// </summary>
    public class TopicClass
    {
        public Android.Graphics.Bitmap ProfilePic { get; set; }
        public Android.Graphics.Bitmap Image { get; set; }
        public string name { get; set; }
        public string id { get; set; }
        public string txt { get; set; }
        public string date { get; set; }
        public string type { get; set; }
        public string viewsum { get; set; }
        public string commsnum { get; set; }
        public string imageString { get; set; }
        public string topicStartName { get; set; }
        public string adsize { get; set; }
        public string img_link { get; set; }
        public string cat { get; set; }
    }

    class topic_comments_dialog : Android.Support.V4.App.DialogFragment
    {
        public List<comments_base> comments;
        public int id;
        public int full;
        public string[] pplink;
        public comments_adapter adapter;
        public bool risenobo;
        public topic_comments_dialog(int y)
        {
            id = y;
            risenobo = false;
        }
        /// <summary>
        /// The parameterless constructor is the one Android uses when it recreates the fragment. It
        /// sets risenobo so the dialog closes itself again in OnActivityCreated, since no topic id
        /// is known in that case.
        /// </summary>
        public topic_comments_dialog()
        {
            risenobo = true;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (risenobo)
            {
                topic_comments_dialog dialog = (topic_comments_dialog)FragmentManager.FindFragmentByTag("dialog");
                if (dialog != null)
                {
                    dialog.Dismiss();
                }
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        /// <summary>
        /// This reads the loading GIF from the app assets into a byte array and starts it on the
        /// given view.
        /// </summary>
        public void setanim(GifImageView imag)
        {
            var assets = this.Context.Assets;
            byte[] gifbytearray;
            using (var thestream = new StreamReader(assets.Open("loadinggg.gif")))
            {
                using (var s = new MemoryStream())
                {
                    thestream.BaseStream.CopyTo(s);
                    gifbytearray = s.ToArray();
                }
            }
            imag.SetBytes(gifbytearray);
            imag.StartAnimation();
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The no-title feature must be requested before the dialog's content is created.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            var view = inflater.Inflate(Resource.Layout.topic_comments, container, false);
            var list = view.FindViewById<ListView>(Resource.Id.listView1);
            var gif = view.FindViewById<GifImageView>(Resource.Id.gif);
            setanim(gif);
            comments = new List<comments_base>();
            try
            {
                string[] spl;
                using (WebClient wc = new WebClient())
                {
                    string json = wc.DownloadString("http://www.forum-host.example/pais/app3_topics_get_all_comments.php?idd=" + id);
                    // The reply is one string split on "<br>". Field 0 holds the count, followed
                    // by repeating groups of text, date, name and picture link.
                    spl = json.Split(new string[] { "<br>" }, StringSplitOptions.None);
                }
                // A header of "0" leaves the list empty, but the adapter is still attached and the
                // list is still shown.
                if (spl[0] != "0")
                {
                    int count;
                    // A header that is not a number, or is negative, is treated as zero comments.
                    if (!int.TryParse(spl[0], out count) || count < 0)
                    {
                        count = 0;
                    }
                    // Each comment takes four consecutive fields after the leading count, so the
                    // count is capped by how many full groups actually arrived. For example, a
                    // header of "3" with 9 fields after it gives (10 - 1) / 4 = 2, so only two
                    // comments are built and no index past the end is read.
                    full = Math.Min(count, (spl.Length - 1) / 4);
                    // This is sized one larger than the number of comments built.
                    pplink = new string[full + 1];
                    for (int s = 0; s < full; s++)
                    {
                        comments.Add(new comments_base
                        {
                            Text = spl[s * 4 + 1],
                            date = spl[s * 4 + 2],
                            name = spl[s * 4 + 3],
                            plink = spl[s * 4 + 4]
                        });
                    }
                }
                adapter = new comments_adapter(this.Context, comments);
                list.Adapter = adapter;
                var loading = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
                loading.Visibility = ViewStates.Gone;
                var listlayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutg);
                listlayout.Visibility = ViewStates.Visible;

            }
            catch (Exception e) when (e is InvalidCastException || e is WebException)
            {
                Toast.MakeText(this.Context, "There is no internet connection available", ToastLength.Short).Show();
                topic_comments_dialog dialog = (topic_comments_dialog)FragmentManager.FindFragmentByTag("dialog");
                if (dialog != null)
                {
                    dialog.Dismiss();
                }
            }
            return view;
        }
        public override async void OnResume()
        {
            base.OnResume();
            // This only walks the comments that were parsed. If the download failed, full stays 0
            // and no pictures are fetched.
            for (int i = 0; i < full; i++)
            {
                // A comment with an empty picture link keeps no bitmap and is skipped.
                if (comments[i].plink != "")
                {
                    // Pictures are fetched one at a time, in list order. The list is refreshed
                    // after each one, so rows fill in as they arrive.
                    Bitmap image = await GetImageBitmapFromUrl(new System.Uri(comments[i].plink));
                    comments[i].Bitmap = image;
                    this.Activity?.RunOnUiThread(new Java.Lang.Runnable(() =>
                    {
                        adapter.NotifyDataSetChanged();
                    }));
                }
            }
        }
        /// <summary>
        /// This returns null for a non-success status or for any exception, so callers get null
        /// instead of an error.
        /// </summary>
        public async Task<Bitmap> GetImageBitmapFromUrl(System.Uri url)
        {
            try
            {
                using var httpClient = new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler());
                // ConfigureAwait(false) lets the download and decode continue off the UI thread.
                // That is why the caller posts NotifyDataSetChanged back through RunOnUiThread.
                using var response = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    using (Stream data = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        Bitmap picture = await BitmapFactory.DecodeStreamAsync(data).ConfigureAwait(false);
                        return picture;
                    }
                }
            }
            catch
            {

            }
            return null;
        }
    }
    public class topic_create_post : Android.Support.V4.App.Fragment
    {

        View view;
        public static readonly int PickImageId = 1000;
        private bool risenobo;
        public ImageView theimage;
        public bool imageloaded;
        private EditText nomber;
        private EditText description;
        private Button post;
        public topic_create_post()
        {
        }

        public Bitmap bitmap;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.topic_create_post, container, false);
            nomber = view.FindViewById<EditText>(Resource.Id.editText1);
            description = view.FindViewById<EditText>(Resource.Id.dev_hib_txt_box);
            post = view.FindViewById<Button>(Resource.Id.button3);
            Button selectpic = view.FindViewById<Button>(Resource.Id.button4);
            imageloaded = false;

            theimage = view.FindViewById<ImageView>(Resource.Id.imageView2);
            // The fragment registers itself on MainActivity before opening the picker. The picker
            // result is returned under request code PickImageId.
            selectpic.Click += delegate
            {
                ((MainActivity)Activity).topiccreatepost = this;
                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), PickImageId);
            };
            post.Click += butsend;
            return view;
        }
        private void butsend(object sender, EventArgs eventArgs)
        {

            // The title must have at least 4 characters. Empty and too-short input get separate
            // messages, and the handler stops at the first check that fails.
            if (nomber.Text == "" || nomber.Text.Length < 4)
            {
                if (nomber.Text == "")
                {
                    Toast.MakeText(Context, "Bo mester hinka un nomber pa e topiko", ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(Context, "Bo topiko su nomber ta muchu kortiku", ToastLength.Long).Show();
                }
                return;
            }
            // The description must have at least 15 characters, with the same split between the
            // empty and too-short messages.
            if (description.Text == "" || description.Text.Length < 15)
            {
                if (description.Text == "")
                {
                    Toast.MakeText(Context, "Bo mester hinka un diskripshon pa e topiko", ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(Context, "Bo topiko su diskripshon ta muchu kortiku", ToastLength.Long).Show();
                }
                return;
            }
            // imageloaded is set back to false every time the view is created. Posting is refused
            // until a picture has been loaded into the view.
            if (imageloaded == false)
            {
                Toast.MakeText(Context, "Bo mester buta un potret pa e topiko", ToastLength.Long).Show();
                return;
            }
            try
            {
                // The button is disabled and hidden while the upload runs. The finally block
                // restores it whether the upload succeeds or throws.
                post.Enabled = false;
                post.Visibility = ViewStates.Invisible;
                ISharedPreferences prefs = Application.Context.GetSharedPreferences("MyApp", FileCreationMode.Private);
                // If no name was ever saved, "Anonimo" is used. If no picture link was saved, an
                // empty string is sent.
                String name = prefs.GetString("name", "Anonimo");
                String deviceid = ((MainActivity)Activity).GetDeviceId();
                String url = prefs.GetString("image_url", "");
                // These are the measured size of the ImageView on screen, not the size of the
                // picked bitmap.
                int width = theimage.MeasuredWidth;
                int height = theimage.MeasuredHeight;
                // This fits the larger side to 800 while keeping the aspect ratio. For example,
                // 1200x600 gives x = 1.5, so the result is 800x400. A square larger than 800
                // becomes 800x800, and sizes of 800 or less are left unchanged.
                if (width > 800 || height > 800)
                {
                    if (width > height)
                    {
                        float x = width / 800f;
                        width = 800;
                        height = Convert.ToInt32(height / x);
                    }
                    else if (height > width)
                    {
                        float x = height / 800f;
                        height = 800;
                        width = Convert.ToInt32(width / x);
                    }
                    else
                    {
                        height = 800;
                        width = 800;
                    }
                }
                // The last digit of each side is replaced with 0, so 533 becomes 530 and 400 stays
                // 400.
                string size = width.ToString();
                size = size.Substring(0, size.Length - 1);
                size += "0";
                width = Convert.ToInt32(size);
                size = height.ToString();
                size = size.Substring(0, size.Length - 1);
                size += "0";
                height = Convert.ToInt32(size);
                string imagedata = "";
                // The picture shown in the ImageView is what gets uploaded, scaled to the rounded
                // size and saved as JPEG at quality 100.
                BitmapDrawable drawable = (BitmapDrawable)theimage.Drawable;
                bitmap = drawable.Bitmap;
                bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
                MemoryStream stream = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                byte[] image = stream.ToArray();
                // The image bytes travel base64-encoded in the POST body under "myImageData". The
                // title, description and other fields go in the query string.
                imagedata = Convert.ToBase64String(image);
                var link = "http://www.forum-host.example/pais/app3_create_topic.php?title=" + Uri.EscapeDataString(nomber.Text) + "&textdesc=" + Uri.EscapeDataString(description.Text) + "&urlpic=" + Uri.EscapeDataString(url) + "&deviceid=" + deviceid + "&topicstartname=" + Uri.EscapeDataString(name);
                using (var twc = new WebClient())
                {
                    byte[] bytes = twc.UploadValues(link, new NameValueCollection()
                         {
                            { "myImageData", imagedata }
                         });

                    string response = twc.Encoding.GetString(bytes);
                    ((MainActivity)Activity).addfragment(new Topic_Frag(), "topiko");
                }
            }
            catch (Exception e)
            {
                string ee = e.ToString();
                Toast.MakeText(Context, "Bo topiko no a ser krea... purba atrobe", ToastLength.Long).Show();
            }
            finally
            {
                post.Enabled = true;
                post.Visibility = ViewStates.Visible;
            }

        }
    }
}
