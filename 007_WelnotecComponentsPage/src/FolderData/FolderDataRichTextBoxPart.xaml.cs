/*
 * Edits one folder data value as rich text stored as markup. In Runtime or Preview, initialization
 * can show a button that opens a full-screen editor. A background callback then fetches the
 * folder's view data and the data element named by DataName, and the dispatcher applies them. The
 * stored HTML is cleaned, cut down to its body content and loaded into txtRichText. When the part
 * is editable, focus turns on formatting and a shadow, and the text is written back with
 * SetDataValue once focus leaves the editor and its children. The full-screen window edits a copy
 * that only its Save button brings back, and Wrapping is kept in step with the control through
 * OnPropertyChanged.
 */
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Controls.Layers;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Controls.RichText;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Extenders = NorbeTix.UI.Extenders;


namespace Welnotec.Components.Page.FolderData
{
	public partial class FolderDataRichTextBoxPart : FolderDataSilverPart
	{
		bool showButton = false;
		/// <summary>
		/// Default caption, used only when ShowButton is on.
		/// </summary>
		string buttonText = "Show control full screen";
        bool wrapping;
        /// <summary>
        /// Remembers whether the editor flagged the last LostFocus as one to ignore; GotFocus then
        /// skips turning formatting back on.
        /// </summary>
        bool ignoredLostFocus;

		[PropertyClassification(4, "Show Full View Button", new String[] { "Data Settings" })]
		[WritableValue]
		public bool ShowButton {
			get { return showButton; }
			set { this.showButton = value; OnPropertyChanged("ShowButton"); }
		}
		[PropertyClassification(5, "Button Text", new String[] { "Data Settings" })]
		[WritableValue]
		public string ButtonText {
			get { return buttonText; }
			set { this.buttonText = value; OnPropertyChanged("ButtonText"); }
		}

        [WritableValue]
        [PropertyClassification(3, "Wrapping", new string[] { "Data Settings" })]
        public bool Wrapping
        {
            get { return this.wrapping; }
            set { this.wrapping = value; OnPropertyChanged("Wrapping"); }
        }
		public FolderDataRichTextBoxPart()
		{
			InitializeComponent();
			this.ComponentName = "Rich Textbox";
			this.Title = this.ComponentName;
            // Seeds the field straight from the control's default without raising a change, so the
            // property starts out matching the control.
            wrapping = txtRichText.AllowWrapping;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Only a change to Wrapping touches the control; every other property goes through the
            // base handler alone.
            if (e.PropertyName == "Wrapping")
            {
                this.txtRichText.AllowWrapping = this.Wrapping;
            }
        }

		public override void InitializePart(DecisionsFramework.SL.PageContext context)
		{
			base.InitializePart(context);
			switch(EnvironmentState){
				case SilverEnvironmentState.Runtime:
				case SilverEnvironmentState.Preview:
					IntializeFolderDataRichTextBoxPart();
					break;
				case SilverEnvironmentState.Design:
                // Design and any other state make the layout ignore mouse input, so designer
                // clicks never reach the editor.
                default:
					LayoutRoot.IsHitTestVisible = false;
					break;
			}
		}

		private void IntializeFolderDataRichTextBoxPart()
		{
			if (string.IsNullOrEmpty(this.DataName))
			{
				this.MarkControlInvalid();
			}
			else
			{
				string dataName = DataName;
				this.btnToFullScreen.Visibility = this.ShowButton ? Visibility.Visible : Visibility.Collapsed;
				// Content is null when hidden; Click is wired only when the button shows, so the
				// full-screen window later takes its title from ButtonText.
				this.btnToFullScreen.Content = this.ShowButton ? this.ButtonText : null;
				if (this.ShowButton)				{
					this.btnToFullScreen.Click += this.btnToFullScreen_Click;
				}
                SilverDispatcher.StartSafeThread(() =>
                    {
                        FolderViewData folderViewData = LocalServicesHelper.CachingService.GetFolderViewData(this.Context.FolderId);
                        DataPair dataElement = FolderDataHelper.GetDataElement(this.Context.FolderId, dataName);
                        SilverDispatcher.Send(() =>
                        {
                            if (!IsReadOnly)
                                this.IsReadOnly = folderViewData.ReadOnlyEditControls;
                            this.UpdateRichTextBoxPart(dataElement);
                        });
                    });
			}
		}

		private void btnToFullScreen_Click(object sender, RoutedEventArgs e)
		{
			// The window works on a copy of the current XmlText; nothing flows back to this part
			// unless Save is clicked.
			FullScreenFolderDataRichTextBoxPart txtRichTextSilverwindow = new FullScreenFolderDataRichTextBoxPart();
			txtRichTextSilverwindow.txtRichText.AllowFormatting = true;
			txtRichTextSilverwindow.Effect = new System.Windows.Media.Effects.DropShadowEffect { Color = System.Windows.Media.Colors.Black, BlurRadius = 8, Opacity = 0.75, ShadowDepth = 0 };
			txtRichTextSilverwindow.HorizontalAlignment = HorizontalAlignment.Stretch;
			txtRichTextSilverwindow.VerticalAlignment = VerticalAlignment.Stretch;
			txtRichTextSilverwindow.txtRichText.XmlText = this.txtRichText.XmlText;
			SilverWindow window = new SilverWindow(txtRichTextSilverwindow);
			window.CanResize = true;
			window.Title = this.btnToFullScreen.Content.ToString();
			SilverWindow.MaximizeWindow(txtRichTextSilverwindow);
			window.CanMaximize = true;
			window.CanMove = true;
			window.CanClose = true;
			window.Show();
			// Intercept save and cancel buttons to save or discard the data
			txtRichTextSilverwindow.btnSave.Click += (silverwindowSender, args) =>
			{
				// Save copies the edited markup into the inline editor and stores it; Cancel only
				// closes, so the inline text stays as it was.
				this.txtRichText.XmlText = txtRichTextSilverwindow.txtRichText.XmlText;
				this.SetDataValue(this.txtRichText.XmlText);
				window.Close();
			};
			txtRichTextSilverwindow.btnCancel.Click += (silverwindowSender, args) =>
			{ 
				window.Close();
			};
		}

		private void UpdateRichTextBoxPart(DataPair dataPair)
		{
            if (dataPair == null)
            {
                this.MarkControlInvalid();
            }
            else
            {
                // A null value becomes an empty string, and a non-string value becomes null
                // through the as cast before cleanup; GetBodyInnerHtml then keeps only what sits
                // inside the body.
                string cleanHtml = StringUtils.CleanupHtml(dataPair.OutputValue == null ? string.Empty : dataPair.OutputValue as string);
                string innerHtml = StringUtils.GetBodyInnerHtml(cleanHtml);

                // add a block level element at the beginning to prevent crash when typing inside of a heading block
                // apparently, if we add programmatically some html inside of a heading block, typing into it, and then
                // saving, then reloading data crashes the control; the suggested
                // fix is to load in two commands instead; we determined the easiest path is to load this first
                // span, then the rest of the data later; this is actually preferrable because it doesn't ruin the undo
                // experience for the user.
                string htmlToLoad = "<p><span style=\"font-size:1px\"></span></p>" + innerHtml;
                this.txtRichText.XmlText = htmlToLoad;

                if (!this.IsReadOnly)
                {
                    // These focus handlers are attached only when editable, so a read-only part
                    // never turns formatting on or writes a value back.
                    this.txtRichText.GotFocus += (sender, args) =>
                        {
                            if (!ignoredLostFocus)
                            {
                                this.txtRichText.AllowFormatting = true;
                                this.txtRichText.Effect = new System.Windows.Media.Effects.DropShadowEffect { Color = System.Windows.Media.Colors.Black, BlurRadius = 8, Opacity = 0.75, ShadowDepth = 0 };
                            }
                        };
                    this.txtRichText.LostFocus += (sender, args) =>
                        {
                            ignoredLostFocus = this.txtRichText.IgnoreLostFocus;
                            if (!ignoredLostFocus)
                            {
                                // If focus moved to an element inside the editor, such as one of
                                // its own formatting controls, the edit session stays open and
                                // nothing is saved yet.
                                FrameworkElement focussedElement = FocusManager.GetFocusedElement() as FrameworkElement;
                                bool keepRichTextVisible = Extenders.IsChildOf(focussedElement, this.txtRichText);
                                if (!keepRichTextVisible)
                                {
                                    // Written back as portable text, while the full-screen Save
                                    // stores XmlText.
                                    SetDataValue(this.txtRichText.GetPortableText());
                                    this.txtRichText.AllowFormatting = false;
                                    this.txtRichText.Effect = null;
                                }
                            }

                        };
                }
                // Applied last so the editor reflects the read-only state already settled from the
                // folder view data.
                this.txtRichText.IsReadOnly = this.IsReadOnly;
            }
		}

		private void MarkControlInvalid()
		{
			this.InvalidIndicator.Visibility = Visibility.Visible;
			this.LayoutRoot.Margin = new Thickness(8, 8, 0, 0);
		}

		private void OnInvalidIndicatorClick(object sender, MouseButtonEventArgs e)
		{
			this.ShowContextMenu(this.txtRichText);
		}
	}
}
