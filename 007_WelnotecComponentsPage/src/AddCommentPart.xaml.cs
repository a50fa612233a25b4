/*
 * Lets a user add a comment to the folder named in the page context, in one of three modes chosen
 * by ShowComments: a titled comment, a titled comment with an attached file, or a quick
 * description-only comment. InitializePart stores the context and, at runtime or preview, lays out
 * the fields for the mode; later changes to ShowComments redo that layout, and UseRichTextEditor
 * swaps the plain description box for the rich text editor. btnBrowse_Click reads a picked file
 * into memory, and btnAdd_Click sends it with document comments. btnAdd_Click checks the inputs,
 * calls the comment service off the UI thread, then back on the UI thread shows a success message
 * that a one-shot timer hides three seconds later.
 */
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Comment;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using static NorbeTix.UI.SilverServices;
using Welnotec.Components;
using Welnotec.Controls.Helpers;
using Welnotec.Core.Helpers;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Welnotec.Components.Page {

    public partial class AddCommentPart : SilverPart {

        private static Log log = new Log("AddComment");

        /// <summary>
        /// Set by InitializePart. btnAdd_Click reads FolderId and UserContext from it, so
        /// InitializePart must run before the add button is used.
        /// </summary>
        private DecisionsFramework.SL.PageContext _context;
        /// <summary>
        /// Holds the last file picked in btnBrowse_Click, contents and name. It is sent only when
        /// the mode is AllowAddDoc.
        /// </summary>
        private FileData file;

        public AddCommentPart() {
            InitializeComponent();
            Title = "Add Comment";
            ComponentName = " Add Comment";
        }

        /// <summary>
        /// The default is DefaultComment. The change callback runs only when the value actually
        /// changes, so it does not run for the default value; InitializePart does that first layout
        /// instead.
        /// </summary>
        public static readonly DependencyProperty showCommentsProperty =
                                DependencyProperty.Register("ShowComments", typeof(ShowCommentsOptions),
                                typeof(AddCommentPart), new PropertyMetadata(ShowCommentsOptions.DefaultComment, OnCommentsChanged));

        /// <summary>
        /// Gets or sets the comment options, determines the commenting system view.
        /// </summary>
        /// <value>
        /// The comment options.
        /// </value>
        [PropertyClassification(0, "Show Comments", new string[] { "Comment Settings" })]
        [WritableValue]
        public ShowCommentsOptions ShowComments {
            get {
                return (ShowCommentsOptions)GetValue(showCommentsProperty);
            }
            set {
                // Besides the dependency property change, the part's own property-change
                // notification is raised so the new value is reported by name.
                this.SetValue(showCommentsProperty, value);
                this.OnPropertyChanged("ShowComments");
            }
        }

        /// <summary>
        /// The default is true, so the rich text editor supplies the description unless this is
        /// turned off.
        /// </summary>
        public static readonly DependencyProperty useRichTextEditorProperty =
                               DependencyProperty.Register("UseRichTextEditor", typeof(bool),
                               typeof(AddCommentPart), new PropertyMetadata(true, OnUseRichTextEditorChanged));

        /// <summary>
        /// Gets or sets to determine if should show Rich Text Editor or regular text box for description field
        /// </summary>
        /// <value>
        /// <c>true</c> if [use rich text editor]; otherwise, <c>false</c>.
        /// </value>
        [WritableValue]
        [PropertyClassification(1, "Use Rich Text Editor", new string[] { "Comment Settings" })]
        public bool UseRichTextEditor {
            get {
                return (bool)GetValue(useRichTextEditorProperty);
            }
            set {
                this.SetValue(useRichTextEditorProperty, value);
                this.OnPropertyChanged("UseRichTextEditor");
            }
        }

        /// <summary>
        /// Exactly one of the two description editors is visible at a time. btnAdd_Click reads from
        /// the same one, chosen by this flag.
        /// </summary>
        private static void OnUseRichTextEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            AddCommentPart part = d as AddCommentPart;
            if (!part.UseRichTextEditor) {
                part.txt_Description.Visibility = Visibility.Visible;
                part.rtbDescription.Visibility = Visibility.Collapsed;
            }
            else {
                part.txt_Description.Visibility = Visibility.Collapsed;
                part.rtbDescription.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// This callback does not check EnvironmentState, so changing the mode reapplies the field
        /// layout in design as well as at runtime.
        /// </summary>
        private static void OnCommentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            AddCommentPart part = d as AddCommentPart;
            part.InitializeCommentPart();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context) {
            base.InitializePart(context);
            _context = context;
            // Only Runtime and Preview set up the field layout; Design and any other state leave
            // the part unable to take clicks.
            switch (base.EnvironmentState) {
                case SilverEnvironmentState.Runtime:
                case SilverEnvironmentState.Preview:
                    this.InitializeCommentPart();
                    break;
                case SilverEnvironmentState.Design:
                default:
                    this.LayoutRoot.IsHitTestVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Each mode sets the visibility of all five name and document controls. Any other
        /// ShowComments value leaves them as they are. The message label is always hidden at the
        /// end, which clears any earlier error or success text.
        /// </summary>
        private void InitializeCommentPart() {
            log.LogDebug("Initializing comment");
            SilverInvoker.SafeExecute(() => {
                Title = ComponentName;
                // Quick comments carry only a description, so the title and document controls are
                // hidden.
                if (ShowComments == ShowCommentsOptions.QuickComment) {
                    VisibilityHelper.SetVisible(this.lbl_Name, false);
                    VisibilityHelper.SetVisible(this.txt_Name, false);
                    VisibilityHelper.SetVisible(this.txt_doc, false);
                    VisibilityHelper.SetVisible(this.lbl_Doc, false);
                    VisibilityHelper.SetVisible(this.btnUpload, false);
                }

                if (ShowComments == ShowCommentsOptions.AllowAddDoc) {
                    VisibilityHelper.SetVisible(this.txt_doc, true);
                    VisibilityHelper.SetVisible(this.lbl_Doc, true);
                    VisibilityHelper.SetVisible(this.btnUpload, true);
                    VisibilityHelper.SetVisible(this.lbl_Name, true);
                    VisibilityHelper.SetVisible(this.txt_Name, true);
                }

                if (ShowComments == ShowCommentsOptions.DefaultComment) {
                    VisibilityHelper.SetVisible(this.lbl_Name, true);
                    VisibilityHelper.SetVisible(this.txt_Name, true);
                    VisibilityHelper.SetVisible(this.txt_doc, false);
                    VisibilityHelper.SetVisible(this.btnUpload, false);
                    VisibilityHelper.SetVisible(this.lbl_Doc, false);
                }
                this.lbl_Message.Visibility = Visibility.Collapsed;
            });
        }

        public void btnAdd_Click(Object sender, RoutedEventArgs e) {
            // With no folder there is nowhere to put the comment. The message is shown first, then
            // the exception is thrown, so no comment is built.
            if (_context.FolderId == null) {
                log.LogError("Folder id is null");
                this.lbl_Message.Visibility = Visibility.Visible;
                TranslationHelper.SetTranslationKey(lbl_Message, "Folder id has not been provided");
                throw new ArgumentNullException(_context.FolderId, "FolderID is has not been provided");
            }
            this.lbl_Message.Visibility = Visibility.Collapsed;
            Comment comment = new Comment();
            comment.CommentName = this.txt_Name.Text;
            // The description comes from whichever editor UseRichTextEditor makes visible. The
            // rich editor gives its content as XML text.
            if (UseRichTextEditor)
                comment.CommentDescription = this.rtbDescription.XmlText;
            else
                comment.CommentDescription = this.txt_Description.Text;
            comment.Type = CommentType.Normal;
            // The flags are set on the UI thread before the background call, so the lambda only
            // needs to read them.
            bool defaultComment = false, docComment = false, quickComment = false;
            // Only the first failing check is reported, in this order: title, then attached
            // document, then quick description. For example, AllowAddDoc with no title and no file
            // shows only "Enter comment title". DefaultComment mode has no description check.
            if (string.IsNullOrEmpty(txt_Name.Text) && (ShowComments == ShowCommentsOptions.DefaultComment || ShowComments == ShowCommentsOptions.AllowAddDoc)) {
                TranslationHelper.SetTranslationKey(this.lbl_Message, "Enter comment title");
                lbl_Message.Visibility = Visibility.Visible;
            }
            else if (ShowComments == ShowCommentsOptions.AllowAddDoc && string.IsNullOrEmpty(txt_doc.Text)) {
                this.lbl_Message.Visibility = Visibility.Visible;
                TranslationHelper.SetTranslationKey(this.lbl_Message, "Attach the document");
            }
            else if (ShowComments == ShowCommentsOptions.QuickComment
                && (string.IsNullOrEmpty(rtbDescription.XmlText) && UseRichTextEditor || string.IsNullOrEmpty(txt_Description.Text) && !UseRichTextEditor)) {
                this.lbl_Message.Visibility = Visibility.Visible;
                TranslationHelper.SetTranslationKey(this.lbl_Message, "Enter the comment description");
            }
            else {
                if (ShowComments == ShowCommentsOptions.DefaultComment)
                    defaultComment = true;
                else if (ShowComments == ShowCommentsOptions.AllowAddDoc) {
                    docComment = true;
                }
                else if (ShowComments == ShowCommentsOptions.QuickComment)
                    quickComment = true;
                try {
                    // The service calls run through SafeExecuteAsync. At most one of the three
                    // flags is true, so each click makes at most one service call.
                    SilverInvoker.SafeExecuteAsync(() => {
                        if (defaultComment) {
                            log.LogDebug("Adding Default comment");
                            CommentService.AddComment(_context.UserContext, _context.FolderId, comment);
                        }

                        if (docComment) {
                            log.LogDebug("Adding Document comment");
                            CommentService.AddDocumentComment(_context.UserContext, _context.FolderId, comment, file);
                        }

                        if (quickComment) {
                            log.LogDebug("Adding Quick comment");
                            CommentService.AddQuickComment(_context.UserContext, _context.FolderId, comment.CommentDescription);
                        }
                        // Label and text box updates are sent back through SafeExecuteUI, because
                        // they must run on the UI thread. Clearing all four inputs readies the
                        // form for the next comment whatever the mode.
                        SilverInvoker.SafeExecuteUI(() => {
                            TranslationHelper.SetTranslationKey(this.lbl_Message, "Comment added successfully");
                            this.lbl_Message.Visibility = Visibility.Visible;
                            // The success message is hidden 3000 ms later by _onTimeout.
                            SetTimeout(3000);
                            this.txt_Name.Text = "";
                            this.txt_Description.Text = "";
                            this.rtbDescription.XmlText = "";
                            this.txt_doc.Text = "";
                        });
                    });
                }
                catch (Exception ex) {
                    log.LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// The dialog allows a single file of any type. If the user cancels, the result is null or
        /// false, a message is shown and the file from any earlier pick is kept.
        /// </summary>
        public void btnBrowse_Click(Object sender, RoutedEventArgs e) {
            log.LogDebug("Attaching document");
            try {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "All Files|*.*";
                dialog.Multiselect = false;
                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult == null || !dialogResult.GetValueOrDefault()) {
                    lbl_Message.Visibility = Visibility.Visible;
                    TranslationHelper.SetTranslationKey(this.lbl_Message, "No file selected");
                }
                else {
                    // The name is shown in the read-only document field and stored with the bytes,
                    // so the stored file keeps its original name.
                    txt_doc.Text = dialog.File.Name;
                    FileInfo di = dialog.File;
                    byte[] file = FileToByteArray(di);
                    this.file = new FileData();
                    this.file.Contents = file;
                    this.file.FileName = di.Name;
                }

            }
            catch (Exception ex) {
                // Errors from opening or reading the file are only logged. The user sees no
                // message for them.
                log.LogError(ex);
            }
        }

        /// <summary>
        /// Makes a buffer the size of the file and reads into it with a single Read call. A file
        /// longer than Int32.MaxValue bytes makes Convert.ToInt32 throw OverflowException, which
        /// btnBrowse_Click logs.
        /// </summary>
        private byte[] FileToByteArray(FileInfo file) {
            long FileLength = file.Length;
            byte[] Content = new byte[FileLength];
            FileStream sr = file.OpenRead();
            sr.Read(Content, 0, Convert.ToInt32(FileLength));
            return Content;
        }

        /// <summary>
        /// Each call makes its own timer. _onTimeout stops and unsubscribes it on the first tick,
        /// so it fires once; the milliseconds argument sets that single delay.
        /// </summary>
        public void SetTimeout(Int32 milliseconds) {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
            timer.Tick += new EventHandler(_onTimeout);
            timer.Start();
        }

        /// <summary>
        /// The sender is the timer that ticked. Stopping it and removing the handler stops further
        /// ticks and lets the timer be released once nothing else references it.
        /// </summary>
        public void _onTimeout(Object sender, EventArgs arg) {
            this.lbl_Message.Visibility = Visibility.Collapsed;
            DispatcherTimer _timer = (System.Windows.Threading.DispatcherTimer)sender;
            _timer.Stop();
            _timer.Tick -= new System.EventHandler(_onTimeout);
        }
    }
}
