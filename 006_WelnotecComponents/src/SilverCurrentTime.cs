/*
 * Provides a form component that shows the local time in a TextBlock. The text is refreshed once a
 * second by a DispatcherTimer that the constructor starts. Font styling comes from TextFont, which
 * GetLabelAttributes resolves against UseFormFont. A "TextFont" property change reapplies that
 * styling to the TextBlock through UpdateTypedContent, and ReadComplete applies it again.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
    /// <summary>
    /// Displays the current time.
    /// </summary>
    [SilverComponent("Current Time")]
    public class SilverCurrentTime : ContentBase<TextBlock>, IReadComplete
    {
        private LabelAttributes timeFont;
        private string cssClass;
        /// <summary>
        /// The timer is created and started in the constructor and is not stopped anywhere in this
        /// class.
        /// </summary>
        private DispatcherTimer timer;
        private bool useFormFont = false;
        /// <summary>
        /// This flag gates UpdateTypedContent inside OnPropertyChanged. The constructor sets it to
        /// true right after creating timeFont, so the getter has a font object before any update
        /// runs.
        /// </summary>
        private bool isCurrentTimeFontIntialized = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public SilverCurrentTime()
            : base(new System.Windows.Size(120, 25))
        {
            // The initial text is set so the block is not empty during the first second before the
            // timer ticks. ToLongTimeString formats with the current culture.
            TypedContent.Text = DateTime.Now.ToLongTimeString();
            timeFont = new LabelAttributes();
            isCurrentTimeFontIntialized = true;
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(DisplayCurrentTime);
            timer.Start();
        }

        /// <summary>
        /// Gets or sets the TextFont on the TextBox.
        /// <remarks>To enable this property to take effect, set the UseFormFont property to False.</remarks>
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "Time Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                return GetLabelAttributes(useFormFont, timeFont);
            }
            set
            {
                // A null value is replaced by a fresh LabelAttributes, so the field is never null
                // after a set.
                if (value == null)
                    timeFont = new LabelAttributes();
                else
                    timeFont = value;
                OnPropertyChanged("TextFont");
            }
        }

        /// <summary>
        /// Gets or sets whether to use the font attributes from the FormDesigner.
        /// </summary>
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // ChangeProperty is given "TextFont" as well as "UseFormFont", which ties the font
                // property to the form-font switch.
                ChangeProperty<bool>(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        [PropertyHidden]
        public override int TabOrder { get; set; }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropDownList, true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Calls OnPropertyChanged property in ContextBase.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender,e);
            if (e.PropertyName == "TextFont")
            {
                // An update runs only when the flag is set; otherwise the change is recorded
                // without touching the TextBlock.
                if(isCurrentTimeFontIntialized)
                UpdateTypedContent();
            }
        }

        /// <summary>
        /// Set the text of the typed content to the current time.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void DisplayCurrentTime(object sender, EventArgs e)
        {
            // DispatcherTimer raises Tick on the dispatcher's thread, so the TextBlock can be
            // updated directly here.
            TypedContent.Text = DateTime.Now.ToLongTimeString();
        }

        /// <summary>
        /// Updates the attributes of the time
        /// </summary>
        private void UpdateTypedContent()
        {
            // The font is read through the property rather than the field, so the UseFormFont
            // choice applies. A null result leaves the current styling unchanged.
            LabelAttributes currentFont = this.TextFont;
            if (currentFont != null)
            {
                TypedContent.FontFamily = new FontFamily(currentFont.FontFamily);
                TypedContent.FontSize = currentFont.FontSize;
                TypedContent.Foreground = ColorUtilities.GetBrush(currentFont.LabelColor);
                TypedContent.FontWeight = currentFont.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                TypedContent.FontStyle = currentFont.IsItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                // When underlining is off, null removes any earlier decoration rather than leaving
                // it in place.
                TypedContent.TextDecorations = currentFont.IsUnderlined ? System.Windows.TextDecorations.Underline : null;
            }
        }

        public void ReadComplete()
        {
            // Sets the flag and applies the current font, so attributes assigned while the flag
            // was off still reach the TextBlock.
            isCurrentTimeFontIntialized = true;
            UpdateTypedContent();
        }
    }
}
