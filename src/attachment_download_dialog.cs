/*
 * Shows a dialog listing attachment names. Tapping one opens a download address in an activity
 * that can view it, passing the attachment's id Base64-encoded in the query, and then closes the
 * dialog. The list is built only when the item-list constructor was used; otherwise the dialog
 * closes itself at once. Closing looks the fragment up by the tag "attachdialog", so it only works
 * when the dialog was shown under that tag.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AlertDialog = Android.App.AlertDialog;

namespace BelveDex
{
    public class attachment_download_dialog : Android.Support.V4.App.DialogFragment
    {
        /// <summary>
        /// Attachments supplied by the caller; options is built from them in the same order.
        /// </summary>
        public List<attachment_class> mitems;
        public List<Action_Bar_list> options;
        public edited_simple_list_row_adapter adapter;
        /// <summary>
        /// True only when built with an item list; false makes OnCreateView close the dialog
        /// instead of filling the list.
        /// </summary>
        public bool risenobo;

        public attachment_download_dialog()
        {
            risenobo = false;
        }

        public attachment_download_dialog(List<attachment_class> items)
        {
            risenobo = true;
            mitems = items;
        }
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate(Resource.Layout.rating_fragment, container, false);
            if (risenobo)
            {
                try
                {
                    Dialog.Window.RequestFeature(Android.Views.WindowFeatures.NoTitle);
                    ListView lstView = view.FindViewById<ListView>(Resource.Id.main_ListView);

                    options = new List<Action_Bar_list>();
                    // One row per attachment, in order, so a clicked row's e.Position indexes
                    // mitems directly.
                    for (int i = 0; i < mitems.Count; i++)
                    {
                        options.Add(new Action_Bar_list { txt = mitems[i].name });
                    }

                    adapter = new edited_simple_list_row_adapter(this.Context, options);
                    lstView.Adapter = adapter;

                    lstView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
                    {
                        // The id is Base64-encoded before being appended, e.g. id "12" becomes
                        // "MTI=".
                        var uri = Android.Net.Uri.Parse("http://www.downloads.example/downloader/download_file_file.php?skhf874wdkxn33748=" + Base64Encode(mitems[e.Position].id));
                        var intent = new Intent(Intent.ActionView, uri);
                        StartActivity(intent);
                        // After the viewer activity is started, the dialog closes itself.
                        attachment_download_dialog shown = (attachment_download_dialog)FragmentManager.FindFragmentByTag("attachdialog");

                        if (shown != null)
                        {
                            shown.Dismiss();
                        }
                    };
                }
                catch (System.InvalidCastException)
                {
                    // If a cast fails while the list is being set up, the dialog is closed instead
                    // of being left half-built.
                    attachment_download_dialog shown = (attachment_download_dialog)FragmentManager.FindFragmentByTag("attachdialog");
                    if (shown != null)
                    {
                        shown.Dismiss();
                    }
                }
            }
            else
            {
                // With no items to show, the dialog closes right away.
                attachment_download_dialog shown = (attachment_download_dialog)FragmentManager.FindFragmentByTag("attachdialog");
                if (shown != null)
                {
                    shown.Dismiss();
                }
            }
            return view;
        }

        /// <summary>
        /// Converts the text to UTF-8 bytes, then to Base64, e.g. "12" gives bytes 0x31 0x32 and
        /// returns "MTI=". A null argument makes GetBytes throw.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

    }
}
