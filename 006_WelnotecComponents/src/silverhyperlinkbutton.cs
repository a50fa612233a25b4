/*
 * Two link-styled form buttons. SilverHyperlinkButton, when clicked at runtime, selects an outcome
 * path on the runtime form surface, after an optional Yes/No confirmation. Its Text,
 * OutcomePathName and ComponentName are kept in step: with SyncTextAndPath on, text and outcome
 * copy each other, and a name of the form "Link: X" both follows the outcome and, when set, drives
 * it. UpdateTypedContent rebuilds the displayed link from the text (translated at runtime) and the
 * font attributes, but only once isFontAttributesInitialized is set by the constructor or by
 * ReadComplete. During loading, BeforeRead switches syncing off so the stored values load
 * independently, and Read then restores the sync flag from the stream. SilverHyperlinkCloseButton
 * shows its ComponentName as link text and closes the runtime form on click, with the same
 * confirmation option.
 */
using System;
using System.Windows;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using System.Windows.Controls;
using System.ComponentModel;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.LocalServices;
using System.Windows.Media;

namespace Welnotec.Components
{
    [SilverComponent("HyperlinkButton")]
    public sealed class SilverHyperlinkButton : 
        ContentButtonBase<HyperlinkButton>,
        ISilverFormOutcomePathProvider, 
        IReadComplete,
        IBeforeRead,
        ISilverFormCustomDefaultName
    {
        private bool useFormFont = false;
        /// <summary>
        /// Sync starts on, so a new link keeps its text and outcome equal until the user turns this
        /// off.
        /// </summary>
        private bool syncTextAndPath = true;
        private bool translate = true;
        private bool needsConfirm = false;
        private string confirmMessage = string.Empty;
        private LabelAttributes buttonFontAttributes;
        private LabelAlignment alignment = LabelAlignment.Left;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
        /// <summary>
        /// A blank value makes OutcomePathName fall back to ComponentName.
        /// </summary>
        private string outcomePathName;
        private string text;
        private ShowUnderlineOptions showUnderline;

        private string cssClass;

        public SilverHyperlinkButton() : base(new Size(100,20))
        {

            this.TypedContent.Content = "Link";
            this.buttonFontAttributes = new LabelAttributes();
            // Marks the control as ready for content rebuilds; Read can still run afterwards, and
            // ReadComplete then rebuilds with the loaded values.
            this.isFontAttributesInitialized = true;

            TypedContent.HorizontalAlignment = HorizontalAlignment.Left;
            TypedContent.VerticalAlignment = VerticalAlignment.Center;

            // The click handler is attached on Loaded rather than here, so it is hooked up only
            // when the environment is at runtime.
            this.Loaded += new RoutedEventHandler(OnSilverButtonLoaded);
        }

        

        private void OnSilverButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                // Removing before adding keeps a single subscription when Loaded fires more than
                // once. Without this, one click would select the path several times.
                TypedContent.Click -= new RoutedEventHandler(OnButtonClick);
                TypedContent.Click += new RoutedEventHandler(OnButtonClick);
            }
        }
        

        private void OnButtonClick(object sender, RoutedEventArgs args)
        {
            if (this.EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            // Without a runtime form surface there is nothing to submit to, so the click does
            // nothing.
            ISilverRuntimeFormSurface runtimeForm = Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            if (runtimeForm == null)
                return;

            // Confirmation is asked only when it is enabled and the message is not blank;
            // otherwise the form is submitted at once.
            if (!NeedsConfirm || string.IsNullOrWhiteSpace(ConfirmationMessage))
                this.SubmitForm(runtimeForm);
            else
            {
                // The surface is stored in the dialog's Tag and read back in the callback. Only a
                // Yes answer submits.
                MessageDialog.Show("Submit Form", ConfirmationMessage, MessageDialogButton.YesNo, MessageDialogIcon.Question, (s, e) =>
                {
                    var dialog = s.Tag as ISilverRuntimeFormSurface;
                    if (dialog != null && e.MessageDialogResult == MessageDialogButton.Yes)
                        this.SubmitForm(dialog);
                }).Tag = runtimeForm;

            }
            
        }

        private void SubmitForm(ISilverRuntimeFormSurface runtimeForm)
        {
            // OutcomePathName falls back to ComponentName, so a blank outcome selects the path
            // named after the component.
            runtimeForm.SelectPath(this.OutcomePathName,true);

        }

        #region Property Definitions

        [WritableValue]
        [PropertyClassification(8, "Link Text", new string[] { "Common Properties" })]
        [EmptyStringRule(BreakLevel.Fatal)]
        public string Text
        {
            get 
            {
                // A blank text shows the component name instead.
                if (string.IsNullOrWhiteSpace(this.text))
                    return this.ComponentName;
                else
                    return this.text; 
            }
            set
            {
                // When ChangeProperty reports a change and sync is on, the outcome follows the
                // text. The outcome setter copies the text back, and that second write finds the
                // same value, so the loop stops.
                if (ChangeProperty(ref this.text, value, "Text"))
                    if (this.SyncTextAndPath)
                        this.OutcomePathName = this.text;
                
            }
        }

        [PropertyClassification(40, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get { return this.translate; }
            set 
            {
                ChangeProperty(ref this.translate, value, "Translate");
            }
        }

        
        
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(10, "Outcome Name", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("SyncTextAndPath", true, true)]
        public override string OutcomePathName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.outcomePathName))
                    return this.ComponentName;
                else
                    return this.outcomePathName;
            }
            set
            {
                // The raw old value, which may be null, is captured before the change so the
                // rename check below can compare against it.
                var oldOutcomeName = this.outcomePathName;
                if (ChangeProperty(ref this.outcomePathName, value, "OutcomePathName"))
                {
                    if (this.SyncTextAndPath)
                        this.Text = this.outcomePathName;

                    // The name follows the outcome only while it still matches the old outcome or
                    // "Link: " plus the old outcome; a custom name is left alone. For example,
                    // outcome "Approve" changed to "Reject" turns the name "Link: Approve" into
                    // "Link: Reject".
                    if(this.ComponentName == oldOutcomeName
                        || this.ComponentName == string.Format("Link: {0}", oldOutcomeName))
                    {
                        this.ComponentName = string.Format("Link: {0}", this.OutcomePathName);
                    }
                }
                
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Name", new string[] { "Common Properties" })]
        public override string ComponentName 
        { 
            get
            {
                return base.ComponentName;
            }
            set
            {
                base.ComponentName = value;

                // A name such as "Link: Reject" sets the outcome to "Reject". The outcome setter
                // then sees a name that does not match "Link: " plus the old outcome, or sees no
                // change at all, so the two setters do not loop.
                if(this.ComponentName != null && this.ComponentName.StartsWith("Link: "))
                {
                    this.OutcomePathName = this.ComponentName.Substring("Link: ".Length);
                }
                
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get { return this.GetLabelAttributes(this.useFormFont, this.buttonFontAttributes); }
            set 
            {
                // Null is replaced with default attributes, so the stored attributes are never
                // null.
                if (value == null)
                    this.buttonFontAttributes = new LabelAttributes();
                else
                    this.buttonFontAttributes = value;
                this.OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(21, "Show Underline", new string[] { "View" })]
        public ShowUnderlineOptions ShowUnderline
        {
            get
            {
                return this.showUnderline;
            }
            set
            {
                this.showUnderline = value;
                this.OnPropertyChanged("ShowUnderline");
            }
        }



        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                ChangeProperty(ref this.useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { "Behavior" })]
        public bool NeedsConfirm
        {
            get
            {
                return this.needsConfirm;
            }
            set
            {
                // Setting an equal value returns early and raises no change event.
                if (this.needsConfirm == value)
                    return;

                this.needsConfirm = value;
                this.OnPropertyChanged("NeedsConfirm");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[] { "Action Confirmation" })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public string ConfirmationMessage
        {
            get
            {
                return this.confirmMessage;
            }
            set
            {
                if (this.confirmMessage == value)
                    return;

                this.confirmMessage = value;
                this.OnPropertyChanged("ConfirmationMessage");
            }
        }
      

        /// <summary>Text and outcome are read unsynced; Read then restores the saved sync.</summary>
        void IBeforeRead.BeforeRead()
        {
            // Without this, reading Text with sync on would overwrite the stored outcome, or
            // reading the outcome would overwrite the stored text.
            this.syncTextAndPath = false;
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // A stream without "syncText" leaves syncing off. Turning it on through the property
            // copies the outcome into Text.
            if (stream.ContainsValue("syncText"))
                this.SyncTextAndPath = stream.GetValue<bool>("syncText");            
            else
                this.SyncTextAndPath = false;

            // When the key is missing, Translate keeps its default of true.
            if (stream.ContainsValue("Translate"))
                this.Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(DecisionsFramework.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            // The field is written directly, so the stored flag is exactly the current state.
            stream.Add("syncText", this.syncTextAndPath);
            stream.Add("Translate", this.Translate);
        }

        [PropertyClassification(9, "Sync Text with Outcome Name", new string[] { "Common Properties" })]
        public bool SyncTextAndPath
        {
            get { return this.syncTextAndPath; }
            set 
            { 
                
                // Only a switch to on has an effect: the text is overwritten with the current
                // outcome. Switching off leaves both values as they are.
                if(ChangeProperty(ref this.syncTextAndPath, value, "SyncTextAndPath"))
                    if (this.syncTextAndPath)
                    {
                        this.Text = this.OutcomePathName;
                            
                    }
            }
        }
        

        #endregion
        public string[] PossibleOutcomeNames
        {
            get
            {
                // The getter falls back to ComponentName, so the list is empty only when both the
                // outcome and the name are blank.
                if (string.IsNullOrEmpty(this.OutcomePathName))
                    return new string[] { };
                else
                    return new string[] { this.OutcomePathName };
                                  

            }
        }
        [WritableValue]
        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }
        }
        
        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return this.labelVerticalAlignment;
            }
            set
            {
                ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "TextFont" || e.PropertyName == "Text")
            {
                // Rebuilds are skipped until the font-attributes flag is set, for example while
                // property values are still being applied during reading.
                if (this.isFontAttributesInitialized)
                {
                    UpdateTypedContent();
                }
            }
            else if (e.PropertyName == "OutcomePathName")
            {
                // The outcome list is announced as changed so anything listing this button's
                // outcomes refreshes.
                this.OnPropertyChanged("PossibleOutcomeNames");
            }
            else if (e.PropertyName == "ComponentName")
            {
                // A blank text and outcome fall back to the name.
                if (this.isFontAttributesInitialized)
                    UpdateTypedContent();
                // A blank outcome falls back to the name, so renaming can change the offered
                // outcome.
                this.OnPropertyChanged("PossibleOutcomeNames");
            }
            else if (e.PropertyName == "LabelAlignment")
            {
                LabelAlignment newValue = this.LabelAlignment;
                // Left and Right map directly; any other value centres the link.
                if (newValue == LabelAlignment.Left)
                    this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                else if (newValue == LabelAlignment.Right)
                    this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                else
                    this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                LabelVerticalAlignment newValue = this.LabelVerticalAlignment;
                // Top and Bottom map directly; any other value centres the link vertically.
                if (newValue == LabelVerticalAlignment.Top)
                    this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                else if (newValue == LabelVerticalAlignment.Bottom)
                    this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                else
                    this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            }
        }

        public override void Initialize()
        {
            base.Initialize();
            UpdateTypedContent();
        }

        private void UpdateTypedContent()
        {
            string localTransName;
            // Translation happens only outside design mode and when Translate is on; a null text
            // is treated as empty.
            if(!this.IsInDesignMode && this.Translate)
                localTransName = LocalServicesHelper.TranslationService.GetTranslation((this.Text??string.Empty));
            else
                localTransName = (this.Text??string.Empty);
           
            var labelAttr = this.TextFont;
            // When font attributes are available, the text goes into a styled TextBlock. Otherwise
            // the plain string becomes the content.
            if (labelAttr != null)
            {
                this.TypedContent.FontFamily = new System.Windows.Media.FontFamily(labelAttr.FontFamily);
                this.TypedContent.FontSize = labelAttr.FontSize;
                this.TypedContent.Foreground = NorbeTix.UI.Utilities.ColorUtilities.GetBrush(labelAttr.LabelColor);
                this.TypedContent.FontWeight = labelAttr.IsBold ? FontWeights.Bold : FontWeights.Normal;
                this.TypedContent.FontStyle = labelAttr.IsItalic ? FontStyles.Italic : FontStyles.Normal;
                
                // The shared TextBlock is reused on every rebuild; its underline comes from
                // IsUnderlined in the font attributes.
                textBlock.TextDecorations = labelAttr.IsUnderlined ? TextDecorations.Underline : null;
                textBlock.Text = localTransName;

                this.TypedContent.Content = textBlock;
            }
            else
                this.TypedContent.Content = localTransName;
        }
       
        /// <summary>
        /// The initializer runs before the constructor body, which sets this to true.
        /// </summary>
        private bool isFontAttributesInitialized = false;
        public void ReadComplete()
        {
            // Loading is finished, so the flag is set and the display is rebuilt from the loaded
            // values.
            this.isFontAttributesInitialized = true;
            this.UpdateTypedContent();
        }

        private TextBlock textBlock = new TextBlock();

        public override void BeforeWrite()
        {
            base.BeforeWrite();
            // When translation is on and the text is not blank, the translation service is called
            // with the text; the returned value is not kept.
            if (this.Translate && !string.IsNullOrWhiteSpace(this.Text))
                LocalServicesHelper.TranslationService.GetTranslation(this.Text);
        }



        public string GetDefaultName()
        {
            return "Link";
        }
    }

    /// <summary>
    /// A link whose text is its ComponentName; at runtime a click closes the surrounding form.
    /// </summary>
    [SilverComponent("SilverHyperlinkCloseButton")]
    public class SilverHyperlinkCloseButton: 
        ContentBase<HyperlinkButton>
    {
        private bool translate = true;
        private bool needsConfirm = false;
        private string confirmMessage = string.Empty;
        private LabelAlignment alignment = LabelAlignment.Left;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        public SilverHyperlinkCloseButton(): base(new Size(100,20))
        {
            // Text is an alias for ComponentName, so this sets the initial name.
            this.Text = "Link Name";
              

            TypedContent.HorizontalAlignment = HorizontalAlignment.Left;
            TypedContent.VerticalAlignment = VerticalAlignment.Center;

            this.Loaded += new RoutedEventHandler(OnSilverButtonLoaded);
        }

        private void OnSilverButtonLoaded(object sender, RoutedEventArgs e)
        {
            if (this.EnvironmentState == SilverEnvironmentState.Runtime)
            {
                // Removing before adding prevents a duplicate handler when Loaded fires again.
                TypedContent.Click -= new RoutedEventHandler(OnButtonClick);
                TypedContent.Click += new RoutedEventHandler(OnButtonClick);
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.EnvironmentState != SilverEnvironmentState.Runtime)
                return;

            if (!NeedsConfirm || string.IsNullOrWhiteSpace(ConfirmationMessage))
            {
                this.CloseForm();
            }
            else
            {
                // The dialog's callback closes the form only on Yes. CloseForm looks up the
                // surface when it runs.
                MessageDialog.Show("Close Form", ConfirmationMessage, MessageDialogButton.YesNo, MessageDialogIcon.Question, (s,a) =>
                {
                    if (a.MessageDialogResult == MessageDialogButton.Yes)
                        this.CloseForm();
                });
               
            }           
        }

        private void CloseForm()
        {
            ISilverRuntimeFormSurface runtimeForm = Extenders.GetProvidedStuff<ISilverRuntimeFormSurface>(this);
            // Without a runtime form surface, closing does nothing.
            if (runtimeForm != null)
                runtimeForm.Close(true);
        }

        public override void Initialize()
        {
            base.Initialize();
            if (!this.IsInDesignMode)
            {
                // Raising the name change runs the content branch below, so at runtime the
                // displayed text is set, translated if Translate is on.
                OnPropertyChanged(this, new PropertyChangedEventArgs("ComponentName")); //Translated text when controls is used on a button
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if(e.PropertyName == "ComponentName")
            {
                // The raw name is shown in the designer or when translation is off; otherwise its
                // translation is shown.
                if (this.IsInDesignMode || !this.Translate)
                {
                    this.TypedContent.Content = ComponentName;
                }
                else
                {
                    this.TypedContent.Content = LocalServicesHelper.TranslationService.GetTranslation(ComponentName);
                }
            }
            else if (e.PropertyName == "LabelAlignment")
            {
                LabelAlignment newValue = this.LabelAlignment;
                if (newValue == LabelAlignment.Left)
                    this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                else if (newValue == LabelAlignment.Right)
                    this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                else
                    this.TypedContent.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            }
            else if (e.PropertyName == "LabelVerticalAlignment")
            {
                LabelVerticalAlignment newValue = this.LabelVerticalAlignment;
                if (newValue == LabelVerticalAlignment.Top)
                    this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                else if (newValue == LabelVerticalAlignment.Bottom)
                    this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                else
                    this.TypedContent.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            }
        }


        #region Property Definitions


        
        [WritableValue]
        [PropertyClassification(5, "Text", new string[] { "Data" })]
        public string Text
        {
            get
            {
                // The link text and the component name are the same value, so both are saved and
                // shown as one.
                return this.ComponentName;
            }
            set
            {
                this.ComponentName = value;
            }
        }

        [PropertyClassification(40, "Translate Text", new string[] { "Data" })]
        public bool Translate
        {
            get { return this.translate; }
            set
            {
                ChangeProperty(ref this.translate, value, "Translate");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { "Action Confirmation" })]
        public bool NeedsConfirm
        {
            get
            {
                return this.needsConfirm;
            }
            set
            {
                if (this.needsConfirm == value)
                    return;

                this.needsConfirm = value;
                this.OnPropertyChanged("NeedsConfirm");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[] { "Action Confirmation" })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public string ConfirmationMessage
        {
            get
            {
                return this.confirmMessage;
            }
            set
            {
                if (this.confirmMessage == value)
                    return;

                this.confirmMessage = value;
                this.OnPropertyChanged("ConfirmationMessage");
            }
        }
        

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // When the key is missing, Translate keeps its default of true.
            if (stream.ContainsValue("Translate"))
                this.Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(DecisionsFramework.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            stream.Add("Translate", this.Translate);
        }

        #endregion

        [WritableValue]
        [PropertyClassification(30, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return this.labelVerticalAlignment;
            }
            set
            {
                ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }


        public override void BeforeWrite()
        {
            base.BeforeWrite();
            if (this.Translate && !string.IsNullOrWhiteSpace(this.Text))
                LocalServicesHelper.TranslationService.GetTranslation(this.Text);
        }
    }
}
