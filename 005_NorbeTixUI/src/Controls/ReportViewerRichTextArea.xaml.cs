/*
 * User control that shows a rich-text preview of an HTML string held in its DataContext. When it
 * loads, it keeps at most the first three paragraphs, tidies the markup with StringUtils and loads
 * the result into ItemRichText. It then chooses that area's theme style from IsBlurb. Both
 * DataContext and IsBlurb are read only in the Loaded handler, so they must be set before the
 * control loads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Themes;
using DecisionsFramework;

namespace NorbeTix.UI.Controls
{
    public partial class ReportViewerRichTextArea : UserControl
    {
        public ReportViewerRichTextArea()
        {
            // Required to initialize variables
            InitializeComponent();

            // All the work is done in Loaded, so the DataContext and IsBlurb values present at
            // that moment are the ones used.
            Loaded += ReportViewerRichTextArea_Loaded;
        }


        /// <summary>
        /// Gets or sets the IsBlurb property.
        /// </summary>
        /// <value>The blurb value.</value>
        public bool IsBlurb { get; set; }

        /// <summary>
        /// Gets or sets the ShowFirstLine property.
        /// </summary>
        /// <value>The first line value.</value>
        public bool ShowFirstLine { get; set; }


        #region Event Handlers
        
        /// <summary>
        /// Event handler ReportViewerRichTextArea_Loaded.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The RoutedEventArgs</param>
        private void ReportViewerRichTextArea_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext that is not a string, or is an empty string, loads no text, but the
            // style below is still applied.
            if (DataContext != null && !string.IsNullOrEmpty(DataContext as string))
            {
                string dataContext = DataContext as string;

                if (dataContext != null)
                {
                    // Example: "<p>a</p><p>b</p>" splits into "a</p>" and "b</p>". Each piece is
                    // one paragraph body with its closing tag, and the "<p>" is added back when it
                    // is appended. Any text before the first "<p>" becomes a piece with no "</p>"
                    // and is skipped below.
                    string[] splitted = dataContext.Split(new string[] { "<p>" }, StringSplitOptions.RemoveEmptyEntries); //Break it up so we can limit the number shown
                    string markup = string.Empty;

                    int count = 0;

                    for (int i = 0; i < splitted.Length; i++)
                    {
                        if (splitted[i].Contains("</p>"))
                        {
                            count++;
                            markup += "<p>" + splitted[i];

                            // After the third paragraph, "..." is placed just before the last
                            // "</span>", so the ellipsis sits inside the final styled run. If
                            // there is no "</span>" past index 0, nothing is inserted. With fewer
                            // than three paragraphs, all of them are kept and no ellipsis is
                            // added.
                            if (count == 3)
                            {
                                int index = markup.LastIndexOf("</span>");

                                if(index > 0) markup = markup.Insert(index, "...");
                                
                                break;
                            }
                        }
                    }


                    //Minimal cleanup
                    markup = StringUtils.CleanupHtml(markup);

                    RichAreaUtils.LoadBlockCollectionFromXml(ItemRichText, markup);
                }
            }

            // The blurb and output styles are the two theme keys available for the text area.
            if (IsBlurb)
            {
                ThemeManager.SetStyleKey(ItemRichText, "ReportViewerBlurbItemRichText");
            }
            else
            {
                ThemeManager.SetStyleKey(ItemRichText, "ReportViewerOutputItemRichText");
            }

        }
        #endregion

    }
}
