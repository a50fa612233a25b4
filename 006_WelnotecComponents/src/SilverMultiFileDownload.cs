/*
 * Shows a list of downloadable files, one row per file with its name and a download button or
 * link, and saves or opens a file when its row is clicked. The files come either from FileDatas
 * set in the designer (StaticInput on) or from form data passed to ConsumeData under DataName.
 * ConsumeData stores that data as a FileData or FileReference array according to FileOutputType
 * and rebuilds the view. Initialize and UpdateTypedContent choose between a design-time
 * placeholder and the live list built by InitializeView and DrawGrid. Row clicks save FileData
 * bytes through the shared SaveFileDialog, while FileReference rows open a service URL, show a
 * menu, or are fetched in chunks and saved.
 */
using DecisionsFramework.ServiceLayer.Services.FileReference;
using System;
using Welnotec.Components.EditorViews;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core;
using Welnotec.Controls;
using System.Collections.Generic;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Data.DataTypes;
using System.Windows;
using Welnotec.Editors;
using System.Windows.Media;
using NorbeTix.UI.Themes;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Welnotec.Components.EditorViews.ViewAttributes;
using System.IO;
using System.Windows.Browser;
using DecisionsFramework.SL;
using System.Security;


namespace Welnotec.Components
{
    /// <summary>
    /// Registered as a designer component that also implements ISilverFormDataConsumer, so the form
    /// can feed it files. Its ScrollViewer content is swapped between a placeholder TextBlock and a
    /// StackPanel of file rows.
    /// </summary>
    [SilverComponent("Multiple File Download")]
    public class SilverMultiFileDownload : ContentBase<ScrollViewer> , ISilverFormDataConsumer
    {
        /// <summary>
        /// Text is used as the translation key for each row's button caption, and as the raw text
        /// of an underlined button. DrawGrid falls back to "Download" when it is null or empty.
        /// </summary>
        [WritableValue]
        [RequiredProperty("Text can not be null")]

        #region Properties and Attributes

        [PropertyClassification(5, "Text", new string[] { "Common Properties" })]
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


        [WritableValue]
        [PropertyClassification(6, "Select Button Type", new string[] { "View" })]
        public FileDownloadButtonType ButtonType
        {
            get
            {

                // An unset (None) button type is reported as Link, so rows are styled as links by
                // default while the backing field itself stays None.
                if (buttonType == FileDownloadButtonType.None)
                    return FileDownloadButtonType.Link;
                return buttonType;

            }
            set
            {
                // Skips the change notification when the value is unchanged.
                if (buttonType == value) return;
                buttonType = value;
                OnPropertyChanged("ButtonType");
            }
        }

        [WritableValue]
        [PropertyClassification(9, "File OutputType", new string[] { "Common Properties" })]
        public OutputType FileOutputType
        {
            get
            {
                return fileOutputType;
            }
            set
            {
                fileOutputType = value;
                OnPropertyChanged("FileOutputType");
            }
        }

        /// <summary>
        /// Decides what a click on a FileReference row does in btnDownload_Click. DirectDownload
        /// opens the service URL, Menu shows the two-item context menu, and any other value saves
        /// the file through DirectSave.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "File", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("FileOutputType",OutputType.FileReference,false)]
        public FileReferenceOutputType FileReferenceOutputType{
            get
            {
                return fileReferenceOutputType;
            }
            set
            {
                fileReferenceOutputType = value;
                OnPropertyChanged("FileReferenceOutputType");
            }
             }

        /// <summary>
        /// When true, the files come only from FileDatas and form data is ignored: InputData
        /// returns null and ConsumeData does nothing.
        /// </summary>
        [WritableValue]
        [PropertyClassification(7, "Static Input", new string[] { "Common Properties" })]
        public bool StaticInput
        {
            get
            {
                return staticInput;

            }
            set
            {
                staticInput = value;
                OnPropertyChanged("StaticInput");
            }
        }

        /// <summary>
        /// Key looked up in the dictionary given to ConsumeData and the name declared in InputData.
        /// GetValidationIssues reports a fatal issue when it is empty while StaticInput is off.
        /// </summary>
        [WritableValue]
        [PropertyClassification(8, "Data Name", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticInput", true, true)]
        public override string DataName
        {
            get
            {
                return dataName;

            }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        /// <summary>
        /// The setter raises no change notification. InitializeView checks this array before
        /// fileReferences, so when it has entries it is the one shown.
        /// </summary>
        [WritableValue]
        [PropertyClassification(8, "File", new string[] { "Common Properties" })]
        [MultiFilePickerEditor]
        [PropertyHiddenByValue("StaticInput", true,false)]
        public FileData[] FileDatas
        {
            get
            {
                return fileDatas;

            }
            set
            {
                fileDatas = value;
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The value is built by GetLabelAttributes from the UseFormFont flag and the
                // stored attributes, so it can differ from what was set. UpdateTypedContent and
                // DrawGrid skip all font styling whenever it is null.
                return GetLabelAttributes(useFormFont, labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Notifies both names because the LabelAttributes getter reads this flag, so its
                // result can change with it.
                ChangeProperty(ref useFormFont, value, new[] { "UseFormFont", "LabelAttributes" });
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "FileName Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Designer, true)]
        public string FileNameCssClass
        {
            get
            {
                return fileNameCssClass;
            }
            set
            {
                fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-6, "Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Designer, true)]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, false)]
        public string ButtonCssClass
        {
            get
            {
                return buttonCssClass;

            }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-6, "Link Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Designer, true)]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Link, false)]
        public string LinkCssClass
        {
            get
            {
                return linkCssClass;
            }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", new[] { "View" })]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                ChangeProperty(ref translate, value, new[] { "Translate" });
            }
        }
        #endregion
        #region Private vars
        /// <summary>
        /// Default caption; DrawGrid also falls back to the same word when Text is empty.
        /// </summary>
        private string text = "Download";
        /// <summary>
        /// Menu is the default, so clicking a FileReference row opens the context menu unless
        /// another type is chosen.
        /// </summary>
        private FileReferenceOutputType fileReferenceOutputType = FileReferenceOutputType.Menu;
        private string dataName;
        private OutputType fileOutputType = OutputType.FileData;
        /// <summary>
        /// Left at None by default, which the ButtonType getter reports as Link.
        /// </summary>
        private FileDownloadButtonType buttonType;
        private bool staticInput;
        private bool translate = true;
        private FileData[] fileDatas;
        /// <summary>
        /// Filled only by ConsumeData when FileOutputType is FileReference; no property exposes it.
        /// </summary>
        private FileReference[] fileReferences;
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private string fileNameCssClass;
        private string linkCssClass;
        private string buttonCssClass;
        
        #endregion
        #region Fields
        /// <summary>
        /// Shared by all rows. SetFileNameAndExtenstion overwrites its extension, filter and
        /// default name before each save, and DirectSave swaps in a new instance once the user has
        /// confirmed.
        /// </summary>
        private SaveFileDialog dialog = new SaveFileDialog();
        /// <summary>
        /// Placeholder text shown at design time and when there are no files to list.
        /// </summary>
        private TextBlock typedContentText = new TextBlock();

        #endregion

        /// <summary>
        /// Passes a default size of 300 by 200 to the base.
        /// </summary>
        public SilverMultiFileDownload() : base(new Size(300, 200)) { }

        public override void Initialize()
        {
            base.Initialize();

            // Applies the theme style to the scroll viewer that hosts the content.
            ThemeManager.SetStyleKey(TypedContent, "TreeScrollViewer");

            // At design time only a place holder is shown
            if (EnvironmentState == SilverEnvironmentState.Design)
            {
                TranslationHelper.SetTranslationKey(typedContentText, "Multiple File Download Control");
                TypedContent.Content = typedContentText;
                // Force this to be a place holder
                HorizontalAlignment = HorizontalAlignment.Center;
                VerticalAlignment = VerticalAlignment.Center;
            } else
            {
                InitializeView();
            }
            // When LabelAttributes is non-null, this restyles the design placeholder with the
            // label font. At run time it rebuilds the list from scratch, because InitializeView
            // always creates a new StackPanel.
            UpdateTypedContent();
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // A change to the label styling redraws the content, so the fonts and colours of
            // existing rows follow it.
            if (e.PropertyName == "LabelAttributes") UpdateTypedContent();
        }
        /// <summary>
        /// This function handles displaying the correct content for the control.
        /// </summary>
        private void UpdateTypedContent()
        {
            // With no label attributes nothing is redrawn, and the content that Initialize or
            // ConsumeData last set stays in place.
            if (LabelAttributes != null)
            {
                if (EnvironmentState == SilverEnvironmentState.Design)
                {
                    SetControlFontProperties(typedContentText);
                    TranslationHelper.SetTranslationKey(typedContentText, "Multiple File Download Control");
                    TypedContent.Content = typedContentText;
                }
                else
                {
                    InitializeView();
                }
            }
        }

        /// <summary>
        /// Builds a new StackPanel on every call, discarding earlier rows. Non-empty FileDatas wins
        /// over fileReferences; with neither, the translated "No files to download" placeholder
        /// replaces the panel. Example: empty FileDatas and two consumed FileReferences give two
        /// rows.
        /// </summary>
        private void InitializeView()
        {
            var stackPanel = new StackPanel();
            TypedContent.Content = stackPanel;
            if (FileDatas != null && FileDatas.Length > 0)
            {
                foreach (var fData in FileDatas)
                {
                    DrawGrid(fData, stackPanel);
                }
            }
            else if (fileReferences != null && fileReferences.Length > 0)
            {
                foreach (var fRef in fileReferences)
                {
                    DrawGrid(fRef, stackPanel);
                }
            }
            else
            {
                SetControlFontProperties(typedContentText);
                TranslationHelper.SetTranslationKey(typedContentText, "No files to download");
                TypedContent.Content = typedContentText;
            }
        }
        /// <summary>
        /// Accepts either a FileReference or a FileData. Any other object yields a row with an
        /// empty name and a button whose Tag is null, so clicking it does nothing.
        /// </summary>
        private void DrawGrid(object obj , StackPanel stackPanel)
        {
            FileReference fileRef = null;
            FileData fd = null;
            
            if(obj is FileReference){
                fileRef = obj as FileReference;
            }
            else if (obj is FileData){
                fd = obj as FileData;

            }
           
            // The star-sized first column lets the file name take the remaining width, and the
            // auto-sized second column fits the button.
            var grid = new Grid();
            var c1 = new ColumnDefinition();
            c1.Width = new GridLength(1, GridUnitType.Star);
            grid.ColumnDefinitions.Add(c1);
            var c2 = new ColumnDefinition();
            c2.Width = new GridLength(1, GridUnitType.Auto);
            grid.ColumnDefinitions.Add(c2);
            var textBlock = new TextBlock();
            if (fileRef != null)
            {
                textBlock.Text = fileRef.FileName;
            }
            else if (fd != null)
            {
                textBlock.Text = fd.FileName;
            }
            textBlock.Margin = new Thickness(5);
            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            if (LabelAttributes != null)
            {
                SetControlFontProperties(textBlock);
            }

            grid.Children.Add(textBlock);
            Grid.SetColumn(textBlock, 0);
            var button = new Button();
            // The caption is set as a translation key rather than literal text.
            TranslationHelper.SetTranslationKey(button, (String.IsNullOrEmpty(this.Text)) ? "Download" : this.Text);

            button.Margin = new Thickness(5);
            button.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            button.Tag = fileRef;
          
                
            
            // The Tag carries the row's file, so btnDownload_Click and DrawMenu(Button) can tell
            // which file the clicked button belongs to.
            if (fileRef != null)
            {
                button.Tag = fileRef;
            }
            else if (fd != null)
            {
                button.Tag = fd;
            }

            // None never reaches this check because the getter maps it to Link. Any other value
            // keeps the button's default style.
            if (this.ButtonType == FileDownloadButtonType.Link)
                ThemeManager.SetStyleKey(button, "ButtonAsLink");
            else if (this.ButtonType == FileDownloadButtonType.Button)
                ThemeManager.SetStyleKey(button, "Button");
                    
              

            button.Click += btnDownload_Click;
            button.MouseRightButtonUp += btnDownload_MouseRightButtonUp;
            // The button copies the label colour, font family, size, italic and bold settings, as
            // SetControlFontProperties does for the name.
            if (LabelAttributes != null)
            {
                button.Foreground = LabelAttributes.LabelColor.GetBrush();
                button.FontFamily = new System.Windows.Media.FontFamily(LabelAttributes.FontFamily);
                button.FontSize = LabelAttributes.FontSize;

                button.FontStyle = LabelAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                button.FontWeight = LabelAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
                // Underline is handled by type. Links switch to an underlined link style. Buttons
                // get a TextBlock with underline decoration, whose raw Text replaces the
                // translated caption.
                if (LabelAttributes.IsUnderlined && this.ButtonType == FileDownloadButtonType.Link)
                    ThemeManager.SetStyleKey(button, "ButtonAsLinkWithUnderline");
                else if (LabelAttributes.IsUnderlined && this.ButtonType == FileDownloadButtonType.Button) button.Content = new TextBlock
                {
                    TextDecorations = TextDecorations.Underline,
                    Text = this.Text
                };
            }
            grid.Children.Add(button);
            Grid.SetColumn(button, 1);
            stackPanel.Children.Add(grid);
        }
      
        /// <summary>
        /// Copies colour, font family, size, italic, bold and underline from LabelAttributes onto a
        /// TextBlock. It returns without change when that is null, and clears the decoration when
        /// underline is off.
        /// </summary>
        private void SetControlFontProperties(TextBlock control)
        {
            LabelAttributes labelAttributes = this.LabelAttributes;
            if (null == labelAttributes)
                return;
            control.Foreground = labelAttributes.LabelColor.GetBrush();
            control.FontFamily = new System.Windows.Media.FontFamily(labelAttributes.FontFamily);
            control.FontSize = labelAttributes.FontSize;
            control.FontStyle = labelAttributes.IsItalic ? FontStyles.Italic : FontStyles.Normal;
            control.FontWeight = labelAttributes.IsBold ? FontWeights.Bold : FontWeights.Normal;
            control.TextDecorations = labelAttributes.IsUnderlined ? TextDecorations.Underline : (TextDecorationCollection)null;
        }
        /// <summary>
        /// Builds the same two items as DrawMenu(Button), but anchors the menu to the whole content
        /// area and sets no file on the items' Tag.
        /// </summary>
        private void DrawMenu()
        {

            GlobalRelativePoint point = null;
            GlobalRectangle globalRectangle = new GlobalRectangle(this.TypedContent);
            point = new GlobalRelativePoint(globalRectangle, double.NaN, double.NaN, double.NaN, double.NaN);

            List<ContextMenuItem> list = new List<ContextMenuItem>();
            ContextMenuItem item1 = new ContextMenuItem();
            item1.Label = "Download Url";
            item1.Click += contextMenuItemOne_Click;


            ContextMenuItem item2 = new ContextMenuItem();
            item2.Label = "Direct Download";
            item2.Click += contextMenuItemTwo_Click;


            list.Add(item1);
            list.Add(item2);
            ContextMenuView contextMenuView = new ContextMenuView(list);



            contextMenuView.HorizontalAlignment = HorizontalAlignment.Right;
            contextMenuView.VerticalAlignment = VerticalAlignment.Top;
            contextMenuView.HasTitle = false;
            contextMenuView.MenuCorners = Corners.All;
            contextMenuView.Highlighted = true;
            contextMenuView.Margin = new Thickness(1);
            contextMenuView.HasIcons = false;
            contextMenuView.AutoCloseMenu = true;
            contextMenuView.AutoHideMenu = true;
            contextMenuView.StickTo = point;
            contextMenuView.Show();
        }

        /// <summary>
        /// Right-clicking a row offers the menu whenever FileOutputType is FileReference, whatever
        /// FileReferenceOutputType is set to.
        /// </summary>
        void btnDownload_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;

            if (null != button && this.FileOutputType == OutputType.FileReference)
            {
               DrawMenu(button);
            }
        }

        /// <summary>
        /// "Direct Download" item: saves through the save dialog, using the file that
        /// DrawMenu(Button) put on the item's Tag.
        /// </summary>
        void contextMenuItemTwo_Click(ContextMenuItem obj)
        {
            FileReference fr = obj.Tag as FileReference;
            DirectSave(fr);
        }

        /// <summary>
        /// "Download Url" item: opens the service download URL for the file stored on the item's
        /// Tag.
        /// </summary>
        void contextMenuItemOne_Click(ContextMenuItem obj)
        {
            FileReference fr = obj.Tag as FileReference;
            OpenDirectUrl(fr);
        }
    

        /// <summary>
        /// Builds a two-item menu anchored to the clicked button. Both items carry the button's
        /// FileReference in Tag, so their click handlers know which file to act on.
        /// </summary>
        private void DrawMenu(Button button)
        {
            FileReference fr = button.Tag as FileReference;

            GlobalRelativePoint point = null;
            GlobalRectangle globalRectangle = new GlobalRectangle(button);
            point = new GlobalRelativePoint(globalRectangle, double.NaN, double.NaN, double.NaN, double.NaN);

            List<ContextMenuItem> list = new List<ContextMenuItem>();
            ContextMenuItem item1 = new ContextMenuItem();
            item1.Label = "Download Url";
            item1.Tag = fr;
            item1.Click += contextMenuItemOne_Click;


            ContextMenuItem item2 = new ContextMenuItem();
            item2.Label = "Direct Download";
            item2.Tag = fr;
            item2.Click += contextMenuItemTwo_Click;


            list.Add(item1);
            list.Add(item2);
            ContextMenuView contextMenuView = new ContextMenuView(list);



            contextMenuView.HorizontalAlignment = HorizontalAlignment.Right;
            contextMenuView.VerticalAlignment = VerticalAlignment.Top;
            contextMenuView.HasTitle = false;
            contextMenuView.MenuCorners = Corners.All;
            contextMenuView.Highlighted = true;
            contextMenuView.Margin = new Thickness(1);
            contextMenuView.HasIcons = false;
            contextMenuView.AutoCloseMenu = true;
            contextMenuView.AutoHideMenu = true;
            contextMenuView.StickTo = point;
            contextMenuView.Show();
        }

        /// <summary>
        /// Prepares the shared dialog for one file name. With no extension, the filter stays "All
        /// Files (*.*)" and the whole name is kept apart from character stripping. Otherwise the
        /// filter is narrowed to that extension, and the name without its extension is passed
        /// through StripInvalidCharactersFromVariableName and joined back to the extension.
        /// </summary>
        private void SetFileNameAndExtenstion(string fullFileName)
        {
           
            dialog.DefaultExt = Path.GetExtension(fullFileName);

            dialog.Filter = "All Files (*.*)|*.*";

            if (!String.IsNullOrWhiteSpace(dialog.DefaultExt))
            {
                var filter = string.Format("{0} File|*.{0}", dialog.DefaultExt);
                dialog.Filter = filter;
            }

            var fileName = fullFileName;

            if (!String.IsNullOrWhiteSpace(dialog.DefaultExt))
                fileName = Path.GetFileNameWithoutExtension(fullFileName);

            fileName = StringUtils.StripInvalidCharactersFromVariableName(fileName);

            if (!String.IsNullOrWhiteSpace(dialog.DefaultExt))
                fileName = string.Format("{0}.{1}", fileName, dialog.DefaultExt);

            dialog.DefaultFileName = fileName;
        }
        /// <summary>
        /// Click handler for every row. A FileData row writes its in-memory Contents through the
        /// save dialog and confirms with a message. A FileReference row follows
        /// FileReferenceOutputType, and a Tag that is neither does nothing.
        /// </summary>
        void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                FileData fileData = button.Tag as FileData;
                FileReference fileReference = button.Tag as FileReference;
                if (fileData != null)
                {
                    SetFileNameAndExtenstion(fileData.FileName);
                    // ShowSaveFileDialog returns false or null when the user cancels, and nothing
                    // is written then.
                    if (ShowSaveFileDialog(dialog) == true)
                    {
                        using (Stream stream = dialog.OpenFile())
                        {
                            // Writes the whole array in one call. The using block closes the
                            // chosen file before the confirmation is shown.
                            stream.Write(fileData.Contents, 0, fileData.Contents.Length);
                        }
                        MessageDialog.Show("File saved!");
                    }
                   
                }
                else if (fileReference != null)
                {
                    if (fileReferenceOutputType == FileReferenceOutputType.DirectDownload)
                    {
                        OpenDirectUrl(fileReference);
                    }
                    else if(fileReferenceOutputType == FileReferenceOutputType.Menu)
                    {
                        DrawMenu(button);
                    }
                    else
                    {
                        DirectSave(fileReference);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches a FileReference from the file reference service in chunks of up to 50000 bytes
        /// on a background thread, then writes them to the file picked in the dialog.
        /// </summary>
        private void DirectSave(FileReference fileReference)
        {
            var svcFileRef = SilverServices.FileReferenceService;
            SetFileNameAndExtenstion(fileReference.FileName);
            if (ShowSaveFileDialog(dialog) == true)
            {
                // Keeps this dialog for the background work and gives the field a new one, so a
                // later click that reconfigures the field does not affect this save.
                SaveFileDialog saveDialog = dialog;
                dialog = new SaveFileDialog();
                SilverDispatcher.StartThread(() =>
                {
                    // Example: Size 120000 reads chunks at offsets 0, 50000 and 100000 with
                    // lengths 50000, 50000 and 20000. After the last chunk remainingBytes is 0 and
                    // the file is written. A file under 50000 bytes is read in one chunk of its
                    // full size.
                    int max = 50000;
                    int index = 0;
                    int remainingBytes = fileReference.Size;

                    if(max > fileReference.Size)
                    {
                        max = fileReference.Size;
                    }

                    List<byte> contents = new List<byte>();

                    for (int i = index; i < fileReference.Size; i = i + max)
                    {
                        if (remainingBytes < max)
                        {
                            max = remainingBytes;
                        }
                        FileData fileData = svcFileRef.GetData(SilverServices.Context, fileReference, i, max);
                        // A null chunk adds no bytes, but remainingBytes still drops by the chunk
                        // length, so the loop still reaches its end.
                        if (fileData != null)
                            contents.AddRange(fileData.Contents);
                        remainingBytes -= max;
                        if (remainingBytes <= 0)
                        {
                            // Opening the stream, writing and the confirmation run through
                            // SilverDispatcher.Send only after the final chunk has been added.
                            SilverDispatcher.Send(() =>
                            {
                                using (Stream stream = saveDialog.OpenFile())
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

        /// <summary>
        /// Asks the service for a direct download URL on a background thread, then navigates to it
        /// through the dispatcher with target "_blank", which opens a new browser window.
        /// </summary>
        private void OpenDirectUrl(FileReference fileReference)
        {
            var svcFileRef = SilverServices.FileReferenceService;
            SilverDispatcher.StartThread(() =>
            {
                string url = svcFileRef.GetDirectDownloadURL(SilverServices.Context, fileReference.Id);
                var uri = new Uri(url);
                SilverDispatcher.Send(() => HtmlPage.Window.Navigate(uri, "_blank"));
            });
        }

        #region ISilverFormDataConsumer Members
        /// <summary>
        /// Declares the one input the form should supply, named by DataName and typed FileReference
        /// or FileData according to FileOutputType. It returns null when StaticInput is on or
        /// DataName is empty, so no input is requested.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                if (!StaticInput && !String.IsNullOrEmpty(DataName))
                {
                    if (this.FileOutputType == OutputType.FileReference)
                    {
                        return new DataDescription[] { 
                         new DataDescription(
                        new DecisionsNativeType(typeof(FileReference)), 
                        dataName,true,false,true) };
                    }
                    else
                    {
                        return new DataDescription[] { 
                        new DataDescription(
                        new DecisionsNativeType(typeof(FileData)), 
                        dataName,true,false,true) };
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Takes the value stored under DataName when StaticInput is off. In FileReference mode, a
        /// value that is not a FileReference array becomes null through the as-cast. In FileData
        /// mode, the value is cast directly to FileData[]. The view is rebuilt only for a non-null
        /// value, so a null entry leaves the current rows.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!StaticInput && data.ContainsKey(DataName))
            {
                var val = data[DataName];
                if (val != null)
                {
                    if (this.FileOutputType == OutputType.FileReference)
                    {
                        fileReferences = val as FileReference[];

                    }
                    else
                    {
                        fileDatas = (FileData[])val;
                    }
                    InitializeView();
                }

            }
        }


        #endregion

        /// <summary>
        /// Adds one fatal issue, tied to the DataName property, to the base checks when data must
        /// come from the form (StaticInput off) but DataName is empty.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            // Allow base class to check for bad property values, who are we to argue with them
            issues.AddRange(base.GetValidationIssues());



            // If there is no data, throw up a red flag
            if (!StaticInput && String.IsNullOrEmpty(DataName))
            {
                issues.Add(new ValidationIssue(this, "DataName must be supplied", null, BreakLevel.Fatal, "DataName"));
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Shows the dialog directly first. In Silverlight, ShowDialog throws SecurityException
        /// when it is not called from a user-initiated action. In that case a confirmation dialog
        /// is shown, its Show is given the dialog's ShowDialog to run, and that result is returned.
        /// </summary>
        private bool? ShowSaveFileDialog(SaveFileDialog dialog)
        {
            bool autoPopupSilverlight = false;
            bool? dialogResult = null;

            // This call may throw
            try
            {
                dialogResult = dialog.ShowDialog();
            }
            catch (SecurityException)
            {
                autoPopupSilverlight = true;
            }

            if (autoPopupSilverlight)
            {
                ConfirmActionDialog confirmingDialog = new ConfirmActionDialog()
                {
                    Message = "Download File"
                };

                dialogResult = confirmingDialog.Show(dialog.ShowDialog);
            }
            return dialogResult;
        }
    }
}
