/*
 * Wraps a C1 rich text box and a formatting toolbar in a Silverlight content control, exchanging
 * content as HTML (XmlText) or plain text (PlainText). One spell checker is built statically and
 * shared by every editor instance. Changing EditMode re-pushes the current HTML either as raw text
 * or as reparsed markup, and changing ToolbarDisplayMode swaps the toolbar template. The link and
 * image buttons open a ContextEditor window on a new element, and its completion handler inserts
 * that element at the caret as one undo step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using System.Xml;

using DecisionsFramework;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Themes;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.Design.Properties;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Controls.RichText
{
	public partial class RichTextEditor : ContentControl
	{
		private static readonly DecisionsFramework.Log log = new DecisionsFramework.Log("RichTextEditor");

        /// <summary>
        /// Set to true when a link or image editor window was shown, and to false when the window
        /// call returns null; callers read it through IgnoreLostFocus.
        /// </summary>
        private bool ignoreLostFocus = false;

		/// <summary>
		/// Shared by all editors, so the dictionary is loaded once per application domain.
		/// </summary>
		private static readonly C1.Silverlight.SpellChecker.C1SpellChecker spellCheckerInstance;
		public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(EditMode), typeof(RichTextEditor), new PropertyMetadata(new PropertyChangedCallback(OnEditModeChanged)));
		public EditMode EditMode
		{
			get { return (EditMode)GetValue(EditModeProperty); }
			set { SetValue(EditModeProperty, value); }
		}
		/// <summary>
		/// Refresh runs only when the sender is a RichTextEditor and the old and new values differ.
		/// </summary>
		private static void OnEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RichTextEditor te = d as RichTextEditor;
			if (te != null && e.OldValue != e.NewValue)
				te.Refresh();
		}
		public static readonly DependencyProperty ToolbarDisplayModeProperty = DependencyProperty.Register("EditorToolbar", typeof(ToolbarDisplayMode), typeof(RichTextEditor), new PropertyMetadata(new PropertyChangedCallback(OnToolbarDisplayModeChanged)));
		public ToolbarDisplayMode ToolbarDisplayMode
		{
			get { return (ToolbarDisplayMode)GetValue(ToolbarDisplayModeProperty); }
			set { SetValue(ToolbarDisplayModeProperty, value); }
		}
		/// <summary>
		/// Rebuilds the toolbar on any change of display mode.
		/// </summary>
		private static void OnToolbarDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RichTextEditor te = d as RichTextEditor;
			if (te != null && e.OldValue != e.NewValue)
			{
				te.UpdateToolbarStyle();
			}
		}

		public event EventHandler TextChanged;

        static RichTextEditor()
		{
			if (spellCheckerInstance == null)
			{
				spellCheckerInstance = new C1.Silverlight.SpellChecker.C1SpellChecker();
				try
				{
                    // If the embedded dictionary cannot be loaded, the error is logged and the
                    // checker is still kept and shared.
                    spellCheckerInstance.MainDictionary.Load(typeof(RichTextEditor).Assembly.GetManifestResourceStream("NorbeTix.UI.Controls.RichText.C1Spell_en-US.dct"));
				}
				catch (Exception ex)
				{
					log.LogError(null, ex, "Unable to load spell checker dictionary.");
				}
			}
		}

		public C1.Silverlight.SpellChecker.C1SpellChecker SpellChecker
		{
			get { return RichTextEditor.spellCheckerInstance; }
		}

		private bool allowFormatting = true;

        /// <summary>
        /// Every instance gets the shared spell checker, and the inner box's TextChanged is
        /// forwarded as this control's TextChanged.
        /// </summary>
        public RichTextEditor()
        {
            InitializeComponent();

			rte.SpellChecker = RichTextEditor.spellCheckerInstance;

			rte.TextChanged += new EventHandler<C1.Silverlight.RichTextBox.C1TextChangedEventArgs>(OnTextChanged);
        }

		/// <summary>
		/// True only while Refresh is reparsing HTML in Html mode.
		/// </summary>
		public bool IsParsing { get; protected set; }

		/// <summary>
		/// The regex match includes the '#', so Substring(3) drops the '#' and the first two hex
		/// digits and keeps the last six; for example "#FF112233" becomes "#112233". Null or empty
		/// input skips the rewrite and is assigned directly.
		/// </summary>
		protected virtual void SetHtml(string html)
		{
			if (!string.IsNullOrEmpty(html))
			{
				// convert 8-digit hex to 6-digit hex
				html = Regex.Replace(html, "#([A-Fa-f0-9]{8})", match => 
					"#" + match.Value.Substring(3));
			}
			rte.Html = html;
		}

		/// <summary>
		/// Reads the box's current HTML; writes go through SetHtml so 8-digit colors are shortened
		/// first.
		/// </summary>
		public string XmlText
		{
            get
            {
                return rte.Html;
            }
            set
            {
				SetHtml(value);
            }
		}
		/// <summary>
		/// Returns the HTML in the library's Portable encoding, unlike XmlText, which returns the
		/// default Html.
		/// </summary>
		public string GetPortableText()
		{
			return rte.GetHtml(C1.Silverlight.RichTextBox.Documents.HtmlEncoding.Portable);
		}
		/// <summary>
		/// In Text mode the HTML markup itself is placed in the box as plain text. In Html mode the
		/// current HTML is fed back through SetHtml; the finally block clears IsParsing even if
		/// parsing throws.
		/// </summary>
		private void Refresh()
		{
            if (EditMode == NorbeTix.UI.Controls.RichText.EditMode.Text)
            {
                rte.Text = XmlText;
            }
            else if(EditMode == NorbeTix.UI.Controls.RichText.EditMode.Html)
            {
				try
				{
					IsParsing = true;
					SetHtml(XmlText);
				}
				finally
				{
					IsParsing = false;
				}
            }
		}

		/// <summary>
		/// The toolbar is first hidden and its template cleared, so None leaves it hidden. Simple
		/// uses the small template key and any other mode uses the full one, and the toolbar is
		/// shown only when formatting is allowed.
		/// </summary>
		private void UpdateToolbarStyle()
		{
            richToolbar.Visibility = Visibility.Collapsed;
			richToolbar.Template = null;
			if (ToolbarDisplayMode != ToolbarDisplayMode.None)
			{
				string resourceKey = ToolbarDisplayMode == ToolbarDisplayMode.Simple ? "SmallRichTextBoxToolbar" : "FullRichTextBoxToolbar";
				ThemeManager.SetTemplateKey(richToolbar, resourceKey);

                richToolbar.Visibility = allowFormatting ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The setter returns early when the value is unchanged; otherwise it shows or hides the
		/// toolbar directly.
		/// </summary>
		public bool AllowFormatting
		{
            get
            {
                return allowFormatting;
            }
            set
            {
                if (allowFormatting == value)
                    return;

                allowFormatting = value;
                richToolbar.Visibility = allowFormatting ? Visibility.Visible : Visibility.Collapsed;
            }
		}
		public bool IsReadOnly
		{
			get
			{
				return rte.IsReadOnly;
			}
			set
			{
				rte.IsReadOnly=value;
			}
		}
		public bool AllowWrapping
		{
			get { return rte.TextWrapping == TextWrapping.Wrap; }
			set { rte.TextWrapping = (value) ? TextWrapping.Wrap : TextWrapping.NoWrap; }
		}
		public string PlainText
		{
			get
			{
				return rte.Text;
			}
			set
			{
				rte.Text = value;
			}
		}


        public bool IgnoreLostFocus
        {
            get
            {
                return this.ignoreLostFocus;
            }
        }


		/// <summary>
		/// Re-raises the inner box's change as a plain EventArgs event from this control.
		/// </summary>
		private void OnTextChanged(object sender, C1.Silverlight.RichTextBox.C1TextChangedEventArgs e)
		{
			if (TextChanged != null)
				TextChanged(this, EventArgs.Empty);
		}
        /// <summary>
        /// Opens a property editor on a new link element stored in the editor's Tag; the element is
        /// inserted later by OnInsertItemEditorEditComplete.
        /// </summary>
        protected virtual void OnInsertLinkButtonClick(object sender, RoutedEventArgs e)
        {
            var cEditor = new ContextEditor() { EditorType = PropertyEditorType.Property };


			var factoryContext = Internal.RichUIElementFactory.CreateLink("google it!", "http://www.google.com"); 
			cEditor.Tag = factoryContext; 
			cEditor.SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(factoryContext)));

            cEditor.EditComplete += OnInsertItemEditorEditComplete;
            ignoreLostFocus = !(
                null == Layers.Extenders.ShowInWindow(cEditor, "Create Link")
                );
        }
		/// <summary>
		/// Same flow as the link button, starting from the themed "LogoImage" image at 85 by 22.
		/// </summary>
		protected virtual void OnInsertImageButtonClick(object sender, RoutedEventArgs e)
		{
            var cEditor = new ContextEditor() { EditorType = PropertyEditorType.Property };

			
			var factoryContext = Internal.RichUIElementFactory.CreateImage(ThemeManager.Instance.GetThemedImageByKey("LogoImage"), 85, 22);
			cEditor.Tag = factoryContext;
			cEditor.SetContextBuilder(new KnownContextBuilder(new ReflectionContextProvider(factoryContext)));

            cEditor.EditComplete += OnInsertItemEditorEditComplete;
            ignoreLostFocus = !(
                null == Layers.Extenders.ShowInWindow(cEditor, "Create Image")
                );
		}

        /// <summary>
        /// Unsubscribing keeps each editor window from calling this handler more than once.
        /// </summary>
        private void OnInsertItemEditorEditComplete(object sender, EventArgs e)
        {
            var cEditor = sender as ContextEditor;
            if(cEditor != null)
                cEditor.EditComplete -= OnInsertItemEditorEditComplete;

            // Inserts only when the dialog was accepted and Tag holds a UIElement; in every case
            // focus goes back to the box at the end.
            if (cEditor != null && cEditor.DialogResult == true && cEditor.Tag is UIElement)
            {
                var ui = new C1InlineUIContainer();
                ui.Content = (UIElement)cEditor.Tag;
                if (cEditor.Tag is Internal.IRichUIElement)
                    ((Internal.IRichUIElement)cEditor.Tag).SetDesignContainer(ui);

                // The history group makes the insertion a single undo step.
                using (new C1.Silverlight.RichTextBox.Documents.DocumentHistoryGroup(rte.DocumentHistory))
                {
                    rte.Selection.Start.InsertInline(ui);
                }
            }

            rte.Focus();
        }
        
		/// <summary>
		/// Applies the setter to each edit range of the selection inside one history group, so the
		/// whole change undoes in one step. A null setter returns at once and does not refocus the
		/// box.
		/// </summary>
		protected void SetSelectionProperty(Action<C1.Silverlight.RichTextBox.Documents.C1TextRange> setterAction)
        {
            //if no setter then return
            if (setterAction == null)
                return;


            using (new DocumentHistoryGroup(rte.DocumentHistory))
            {
                foreach (var selRange in rte.Selection.EditRanges)
                {
                    setterAction(selRange);                    
                }
                rte.Focus();
            }
        }
		/// <summary>
		/// Both setters run; the XmlText write reaches SetHtml with an empty string, so no color
		/// rewrite happens.
		/// </summary>
		public void ClearText()
		{
			PlainText = string.Empty;
			XmlText = string.Empty;
		}
	}
}
