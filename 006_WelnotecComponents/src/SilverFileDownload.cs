/*
 * Renders a button or link on a form that lets the user save a file, either a FileData held in
 * memory or a FileReference fetched from the file reference service. The file comes from the
 * designer-set FileContent when StaticInput is on, or from ConsumeData, which reads the form value
 * named by DataName and, for references, prefetches a direct download URL on a background thread.
 * Clicks go through TypedContent_Click to openDirectUrl, drawMenu or directSave according to
 * FileOutputType and FileReferenceOutputType, and every save path shares the one SaveFileDialog
 * built in the constructor. Property changes are turned by OnPropertyChanged into style, font,
 * alignment and background updates on the wrapped Button.
 */
using DecisionsFramework.ServiceLayer.Services.FileReference;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using System.Windows.Media;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Data.DataTypes;

namespace Welnotec.Components
{
    /// <summary>
    /// The wrapped Button is TypedContent; its caption, style key, font, alignment and background
    /// are all driven from the properties below.
    /// </summary>
    [SilverComponent("File Download")]
    public class SilverFileDownload : ContentBase<Button>, ISilverFormDataConsumer, IDataConsumer
    {
        private string text = "Download File";
        /// <summary>
        /// Defaults to FileData, so a new control expects in-memory file contents and a left click
        /// saves them directly.
        /// </summary>
        private OutputType fileOutputType = OutputType.FileData;
        /// <summary>
        /// With the default Menu mode, a left click in FileReference output shows the two-item menu
        /// instead of downloading at once.
        /// </summary>
        private FileReferenceOutputType fileReferenceOutputType = FileReferenceOutputType.Menu;

        private bool translate = true;

        private DesignerColor backgroundColor = null;

        //added for labelAttributes
        private LabelAttributes labelAttributes = null;
        private bool overrideBackgroundColor = false;
        private bool useFormFont = false;
        private LabelAlignment alignment = LabelAlignment.Left;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Top;

        private string cssClass;

        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(5, "Text", "Common Properties")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Stays NotSet until assigned; the ButtonType getter reports NotSet as Link, which matches
        /// the ButtonAsLink style set in the constructor.
        /// </summary>
        private FileDownloadButtonType buttonType;

        [WritableValue]
        [PropertyClassification(6, "Select Button Type", "Common Properties")]
        public FileDownloadButtonType ButtonType
        {
            get
            {
                if (buttonType == FileDownloadButtonType.NotSet)
                    return FileDownloadButtonType.Link;

                return buttonType;
            }
            set
            {
                // Returning on an equal value avoids raising the notifications again and rerunning
                // the style switch in OnPropertyChanged.
                if (buttonType == value)
                    return;

                buttonType = value;

                OnPropertyChanged("ButtonType");
                // The background properties depend on ButtonType through ShowBackgroundColor, so
                // their names are raised here as well.
                OnPropertyChanged("OverrideBackgroundColor");
                OnPropertyChanged("BackgroundColor");
                OnPropertyChanged("ShowBackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(50, "Override Background Color", "View")]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, false)]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            set
            {
                // Passes BackgroundColor and ShowBackgroundColor as dependent names because both
                // depend on this flag; OnPropertyChanged answers the OverrideBackgroundColor name
                // by repainting the background.
                this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor", "ShowBackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(60, "Background Color", "View")]
        [PropertyHiddenByValue("ShowBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }

        [PropertyHidden]
        public bool ShowBackgroundColor
        {
            // True only when both conditions hold. For example, OverrideBackgroundColor true with
            // ButtonType Link gives false, so the colour is offered only for real buttons.
            get
            {
                return OverrideBackgroundColor
                    && ButtonType == FileDownloadButtonType.Button;
            }
        }


        [PropertyClassification(9, "File OutputType", "Common Properties")]
        [WritableValue]
        public OutputType FileOutputType
        {
            get
            {
                return fileOutputType;
            }
            set
            {
                // InputData and ConsumeData both branch on this value, so changing it switches the
                // declared input between FileData and FileReference.
                fileOutputType = value;
                OnPropertyChanged("FileOutputType");
            }
        }

        private bool staticInput;

        [PropertyClassification(7, "Static Input", "Common Properties")]
        [WritableValue]
        public bool StaticInput
        {
            get { return staticInput; }
            set
            {
                // Switches between the designer-picked FileContent and the DataName form input;
                // InputData and ConsumeData ignore form data while this is true.
                staticInput = value;
                OnPropertyChanged("StaticInput");               
            }
        }

        private string dataName;

        [PropertyClassification(8, "Data Name", "Common Properties")]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, true)]
        public override string DataName
        {
            get { return dataName; }
            set
            {
                // Must match a key in the dictionary passed to ConsumeData; GetValidationIssues
                // reports a fatal issue when it is empty and StaticInput is off.
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        private FileData fileContent;

        [PropertyClassification(8, "File", "Common Properties")]
        [FilePickerEditor(FileType.File)]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public FileData FileContent
        {
            get { return fileContent; }
            // Assigned without a change notification, so OnPropertyChanged never reacts to it; the
            // value is read at click time by TypedContent_Click and directSave.
            set { fileContent = value; }
        }

        [PropertyClassification(10, "File", "Common Properties")]
        [WritableValue]
        [PropertyHiddenByValue("FileOutputType", OutputType.FileReference, false)]
        public FileReferenceOutputType FileReferenceOutputType
        {
            get
            {
                return fileReferenceOutputType;
            }
            set
            {
                // Read by TypedContent_Click only when FileOutputType is FileReference.
                fileReferenceOutputType = value;
                OnPropertyChanged("FileReferenceOutputType");
            }
        }

        /// <summary>
        /// Cached URL for the current fileReference; filled on a background thread by ConsumeData
        /// or openDirectUrl and reused on later clicks.
        /// </summary>
        private string directDownloadUrl;
        /// <summary>
        /// Set only by ConsumeData. While it is null, openDirectUrl finds no URL and the background
        /// part of directSave returns without downloading.
        /// </summary>
        private FileReference fileReference;

        /// <summary>
        /// The 100 by 20 size is passed to the base constructor as the control's initial size.
        /// </summary>
        public SilverFileDownload()
            : base(new Size(100, 20))
        {
            dialog = new SaveFileDialog(); //must be created on the UI thread
                TranslationHelper.SetTranslationKey(this.TypedContent, "Download");
            // A left click follows the configured output mode, while a right click offers the menu
            // in FileReference mode.
            this.TypedContent.Click += new RoutedEventHandler(TypedContent_Click);
            this.TypedContent.MouseRightButtonUp += TypedContent_MouseRightButtonUp;

            // Starts in link style, matching the Link value the ButtonType getter reports for
            // NotSet.
            NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.TypedContent, "ButtonAsLink");
        }



        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // Returns what GetLabelAttributes makes of useFormFont and the stored attributes
            // rather than the field itself; UpdateTypedContent reads this getter.
            get { return GetLabelAttributes(this.useFormFont, this.labelAttributes); }
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Passes LabelAttributes as a dependent name because its getter reads this flag;
                // OnPropertyChanged answers that name with UpdateTypedContent.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; OnPropertyChanged("CssClass"); }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", "View")]
        public bool Translate
        {
            get { return translate; }
            set
            {
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }


        [WritableValue]
        [PropertyClassification(30, "Alignment", "View")]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return alignment;
            }
            set
            {
                // OnPropertyChanged maps Left and Right directly and any other value to Center.
                this.ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return labelVerticalAlignment;
            }
            set
            {
                this.ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        #region Overrides

        public override void Initialize()
        {
            // After base initialisation, fonts, caption and background are applied once from the
            // current property values, whether or not change notifications fired for them.
            base.Initialize();
            this.UpdateTypedContent();
            this.UpdateBackgroundColor();
        }

        /// <summary>
        /// Opens the direct download URL in a new browser window. With a cached URL it navigates at
        /// once. Otherwise a background thread asks the file reference service for the URL of
        /// fileReference, caches it, and sends the navigation back to the UI thread. If no
        /// reference is held or the URL comes back empty, nothing opens.
        /// </summary>
        private void openDirectUrl()
        {
            if (!String.IsNullOrWhiteSpace(this.directDownloadUrl))
            {
                var uri = new Uri(this.directDownloadUrl);
                System.Windows.Browser.HtmlPage.Window.Navigate(uri, "_blank");
            }
            else
            {
                SilverDispatcher.StartThread(() => { //Needs to be an ASync callback from UI thread
                    var frService = SilverServices.FileReferenceService;
                    if (this.fileReference != null)
                        this.directDownloadUrl = frService.GetDirectDownloadURL(SilverServices.Context, fileReference.Id);

                    // The navigation touches the browser window, so it is sent back to the UI
                    // thread instead of running on the worker thread.
                    SilverDispatcher.Send(() =>
                    {
                        if (!String.IsNullOrWhiteSpace(this.directDownloadUrl))
                        {
                            var uri = new Uri(this.directDownloadUrl);
                            System.Windows.Browser.HtmlPage.Window.Navigate(uri, "_blank");
                        }
                    });
                });
            }


        }

        /// <summary>
        /// Saves a FileReference to disk in chunks. The dialog's file name is set from the
        /// reference, or from fileContent when no reference is held, and the dialog is shown on the
        /// UI thread. The download then runs on a background thread, and the write is sent back to
        /// the UI thread once all bytes are in.
        /// </summary>
        private void directSave()
        {
            var frService = SilverServices.FileReferenceService;
            if (this.fileReference != null)
                this.SetFileNameAndExtenstion(fileReference.FileName);
            else if (this.fileContent != null)
                this.SetFileNameAndExtenstion(fileContent.FileName);

            if (this.ShowSaveFileDialog(dialog) == true)
            {
                SilverDispatcher.StartThread(() => //long call
                {
                    if (this.fileReference == null)
                        return;
                    // For a 120000-byte file the requests are (0, 50000), (50000, 50000) and
                    // (100000, 20000). The last one shrinks because count has fallen to 20000;
                    // count then reaches 0 and triggers the write. A file under 50000 bytes is
                    // fetched in one request, and a zero-size file runs no iteration, so nothing
                    // is written.
                    int chunkSize = 50000;
                    int offset = 0;
                    int count = this.fileReference.Size;
                    if (chunkSize > this.fileReference.Size){
                        chunkSize = this.fileReference.Size;
                    }

                    List<byte> contents = new List<byte>();

                    for (int i = offset; i < this.fileReference.Size; i += chunkSize)
                    {
                        
                        if (count < chunkSize)
                        {
                            chunkSize = count;
                        }

                        var data = frService.GetData(SilverServices.Context, this.fileReference, i, chunkSize);
                        if (data != null)
                            contents.AddRange(data.Contents);

                        count -= chunkSize;
                        
                        // Only the last iteration reaches this branch, because count drops to zero
                        // or below only after the final chunk.
                        if (count <= 0)
                        {
                            SilverDispatcher.Send(() =>
                            {
                                // OpenFile runs on the UI thread through Send, on the same dialog
                                // instance the user confirmed.
                                using (Stream stream = dialog.OpenFile())
                                {
                                    stream.Write(contents.ToArray(), 0, contents.Count);
                                    MessageDialog.Show("File saved!");
                                }
                            });
                        }                       
                    }
                });
            }
        }


        void TypedContent_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A right click opens the menu only for FileReference output, whatever
            // FileReferenceOutputType is set to; FileData output ignores it.
            if (this.FileOutputType == OutputType.FileReference){
                drawMenu();
            }
        }

        /// <summary>
        /// Builds a new two-item context menu anchored to the button's on-screen rectangle:
        /// Download Url runs openDirectUrl and Direct Download runs directSave. Items and handlers
        /// are created afresh on every call.
        /// </summary>
        private void drawMenu(){
            GlobalRelativePoint rp = null;
            GlobalRectangle buttonRect = new GlobalRectangle(this.TypedContent);
            rp = new GlobalRelativePoint(buttonRect, Double.NaN, Double.NaN, Double.NaN, Double.NaN); 
            //centers it like magic....

            List<ContextMenuItem> menuItems = new List<ContextMenuItem>();

            ContextMenuItem contextMenuItemOne = new ContextMenuItem();
            contextMenuItemOne.Label = "Download Url";
            contextMenuItemOne.Click += contextMenuItemOne_Click;

            ContextMenuItem contextMenuItemTwo = new ContextMenuItem();
            contextMenuItemTwo.Label = "Direct Download";
            contextMenuItemTwo.Click += contextMenuItemTwo_Click;

            menuItems.Add(contextMenuItemOne);
            menuItems.Add(contextMenuItemTwo);

            ContextMenuView menu = new ContextMenuView(menuItems);
            menu.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            menu.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            menu.HasTitle = false;
            menu.MenuCorners = Corners.UseBottomLeft | Corners.UseBottomRight | Corners.UseTopRight;
            menu.Highlighted = true;
            menu.Margin = new Thickness(1);
            menu.HasIcons = false;
            menu.AutoCloseMenu = true;
            menu.AutoHideMenu = true;
            menu.StickTo = rp;
            menu.Show();
        }

        void contextMenuItemOne_Click(ContextMenuItem obj)
        {
            openDirectUrl();
        }

        void contextMenuItemTwo_Click(ContextMenuItem obj)
        {
            directSave();
        }

        /// <summary>
        /// One dialog instance serves every save path; SetFileNameAndExtenstion reconfigures it
        /// before each display.
        /// </summary>
        SaveFileDialog dialog;

        /// <summary>
        /// For FileReference output, DirectDownloadUrl mode opens the URL only once it has been
        /// cached. Before that, the mode is neither satisfied nor Menu, so the click falls through
        /// to directSave. For FileData output the bytes are written on the UI thread, and a click
        /// with no fileContent does nothing.
        /// </summary>
        void TypedContent_Click(object sender, RoutedEventArgs e)
        {
            if (this.FileOutputType == OutputType.FileReference)
            {
                if (fileReferenceOutputType == FileReferenceOutputType.DirectDownloadUrl && !String.IsNullOrEmpty(directDownloadUrl))
                {
                    openDirectUrl();
                }
                else if (fileReferenceOutputType == FileReferenceOutputType.Menu){
                    drawMenu();
                }
                else
                {
                    directSave();
                }
            }
            else if (this.fileContent != null)
            {
                SetFileNameAndExtenstion(fileContent.FileName);
                if (this.ShowSaveFileDialog(dialog) == true)
                {
                    using (Stream stream = dialog.OpenFile())
                    {
                        // The whole Contents array is written in one call, with no chunking,
                        // because the bytes are already in memory.
                        stream.Write(fileContent.Contents, 0, fileContent.Contents.Length);
                    }
                    MessageDialog.Show("File saved!");
                }
            }
        }

        /// <summary>
        /// Since on out of browser we have a better dialog we need to use it, but ShowDialog throws an exception, even though its right.
        /// </summary>
        private bool? ShowSaveFileDialog(SaveFileDialog dialog)
        {
            // Silverlight's ShowDialog raises SecurityException when the call is not treated as
            // user-initiated. In that case a ConfirmActionDialog is shown with dialog.ShowDialog
            // as its callback, and its result is returned. Callers act only on true, so false and
            // null both count as cancel.
            bool failed = false;
            bool? result = null;

            try
            {
                result = dialog.ShowDialog();
            }
            catch (System.Security.SecurityException )
            {
                failed = true;
            }

            if (failed)
            {
                result = new ConfirmActionDialog()
                {
                    Message = "Download File",
                }.Show(dialog.ShowDialog);
            }

            return result;
        }

        /// <summary>
        /// Prepares the shared dialog from a file name. The extension becomes DefaultExt and a
        /// single-type filter; otherwise the filter stays All Files. The name is split from its
        /// extension, cleaned by StringUtils.StripInvalidCharactersFromVariableName, and rejoined
        /// with DefaultExt only when there is one, so a name without an extension is cleaned but
        /// gets no suffix.
        /// </summary>
        private void SetFileNameAndExtenstion(string fullFileName)
        {
            //Used this way in order to support NULL file names
            dialog.DefaultExt = System.IO.Path.GetExtension(fullFileName);
            // Reset on every call because the dialog is shared; without it, a previous file's
            // filter would remain when the new name has no extension.
            dialog.Filter = "All Files (*.*)|*.*";
            if (!String.IsNullOrWhiteSpace(dialog.DefaultExt))
            {
                string filter = String.Format("{0} File|*.{0}", dialog.DefaultExt);
                dialog.Filter = filter;
            }

            string defaultFileName = fullFileName;
            if (!String.IsNullOrWhiteSpace(dialog.DefaultExt))
                defaultFileName = System.IO.Path.GetFileNameWithoutExtension(fullFileName);
            defaultFileName = StringUtils.StripInvalidCharactersFromVariableName(defaultFileName);

            if (!String.IsNullOrWhiteSpace(dialog.DefaultExt))
                defaultFileName = String.Format("{0}.{1}", defaultFileName, dialog.DefaultExt);
            dialog.DefaultFileName = defaultFileName;
        }

        

        /// <summary>
        /// Maps each property name to its visual update. Names not listed here, such as Translate,
        /// CssClass or DataName, only reach the base handler.
        /// </summary>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "Text")
            {
                // Replaces any underlined TextBlock set by UpdateTypedContent with a plain string
                // until UpdateTypedContent runs again.
                this.TypedContent.Content = Text;
            }
            else if (e.PropertyName == "ButtonType"){
                if(this.ButtonType == FileDownloadButtonType.Link)
                    NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.TypedContent, "ButtonAsLink");
                else if (this.ButtonType == FileDownloadButtonType.Button)
                    NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.TypedContent, "Button");

                // Reruns the font update because underline handling differs between Button and
                // Link and can replace the style key set just above.
                UpdateTypedContent();
            }
            else if (e.PropertyName == "LabelAttributes")
            {
                UpdateTypedContent();
            }
            else if (e.PropertyName == "LabelAlignment"){
                switch (this.LabelAlignment)
                {
                    case LabelAlignment.Left:
                        this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case LabelAlignment.Right:
                        this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    default:
                        this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                }
            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                switch (this.LabelVerticalAlignment)
                {
                    case LabelVerticalAlignment.Top:
                        this.TypedContent.VerticalAlignment = VerticalAlignment.Top;
                        break;
                    case LabelVerticalAlignment.Bottom:
                        this.TypedContent.VerticalAlignment = VerticalAlignment.Bottom;
                        break;
                    default:
                        this.TypedContent.VerticalAlignment = VerticalAlignment.Center;
                        break;
                }
            }
            else if(e.PropertyName == "BackgroundColor"|| e.PropertyName == "OverrideBackgroundColor"){
                UpdateBackgroundColor();
            }
        }

        /// <summary>
        /// With the override on, a null colour sets a null background. With it off, ClearValue
        /// removes the local value so the theme style's background applies again.
        /// </summary>
        private void UpdateBackgroundColor()
        {
            if(OverrideBackgroundColor)
                this.TypedContent.Background = this.BackgroundColor == null ? null : DesignerColorUtilities.ConvertToBrush(this.BackgroundColor);
            else
                this.TypedContent.ClearValue(Button.BackgroundProperty);
        }

        /// <summary>
        /// Reused for underlined Button captions, because a Button has no text decoration setting
        /// of its own.
        /// </summary>
        TextBlock textBlock = new TextBlock();
        private void UpdateTypedContent()
        {
            LabelAttributes attributes = this.LabelAttributes;
            // With null attributes nothing changes, including the caption.
            if (attributes != null)
            {
                this.TypedContent.FontFamily = new FontFamily(attributes.FontFamily);
                this.TypedContent.FontSize = attributes.FontSize;
                this.TypedContent.Foreground = ColorUtilities.GetBrush(attributes.LabelColor);
                this.TypedContent.FontWeight = attributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.TypedContent.FontStyle = attributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                if (attributes.IsUnderlined)
                {
                    // A Button gets its underline through the TextBlock content, while a link
                    // switches to an underlined link style and keeps plain text.
                    if (ButtonType == FileDownloadButtonType.Button){
                        textBlock.TextDecorations = TextDecorations.Underline;
                        textBlock.Text = Text;
                        this.TypedContent.Content = textBlock;                       
                    }
                    else{
                        this.TypedContent.Content = Text;
                        NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.TypedContent, "ButtonAsLinkWithUnderline");
                    }
                }
                else
                {
                    // Returns a previously underlined link to the plain link style; a Button keeps
                    // the style OnPropertyChanged gave it.
                    if (ButtonType == FileDownloadButtonType.Link)
                    {
                        NorbeTix.UI.Themes.ThemeManager.SetStyleKey(this.TypedContent, "ButtonAsLink");
                    }
                    this.TypedContent.Content = Text;
                }
                
            }

        }

        #endregion

        /// <summary>
        /// Declares the single form input this control consumes: a FileReference or a FileData
        /// named DataName, chosen by FileOutputType. With StaticInput on or an empty name it
        /// declares none and returns null.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                if (!StaticInput && !String.IsNullOrEmpty(DataName))
                {
                    if (this.FileOutputType == OutputType.FileReference)
                    {
                        return new DataDescription[]{
                            new DataDescription(
                                    (DecisionsNativeType)typeof(FileReference),
                                    dataName,
                                    false,
                                    false,
                                    true
                            ) 
                        };
                    }
                    else
                    {
                        return new DataDescription[]{
                            new DataDescription(
                                    (DecisionsNativeType)typeof(FileData),
                                    dataName,
                                    false,
                                    false,
                                    true
                            ) 
                        };
                    }
                }
                else return null;

            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // Values are taken only when StaticInput is off and the key is present. A missing key
            // or a null value keeps the file from the previous call.
            if (!StaticInput && data.ContainsKey(DataName))
            {
                object fileObject = data[DataName];
                if (fileObject != null)
                {
                    if (this.FileOutputType == OutputType.FileReference)
                    {
                        var frService = SilverServices.FileReferenceService;
                        // The as cast yields null for any other type, which clears fileReference
                        // and leaves fileContent as it was.
                        this.fileReference = fileObject as DecisionsFramework.ServiceLayer.Services.FileReference.FileReference;
                        
                        // The URL is fetched off the UI thread and cached so a later click in
                        // DirectDownloadUrl mode can open it at once. Until this finishes, such a
                        // click goes to directSave.
                        SilverDispatcher.StartThread(() =>
                        {
                            if (this.fileReference != null)
                                this.directDownloadUrl = frService.GetDirectDownloadURL(SilverServices.Context, fileReference.Id);
                        });
                    }
                    else
                    {
                        // Direct cast, so a value of any other type throws InvalidCastException
                        // here.
                        this.fileContent = (FileData)fileObject;
                    }
                }
            }
        }


        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues());

            // Mirrors InputData: a dynamic control without DataName would declare no input, so it
            // is flagged as fatal.
            if (!StaticInput && String.IsNullOrEmpty(DataName))
            {
                issues.Add(new ValidationIssue(this, "Property DataName must be supplied", null, DecisionsFramework.BreakLevel.Fatal, "DataName"));
            }


            return issues.ToArray();
        }
    }
}
