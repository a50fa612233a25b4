/*
 * Provides a form component that shows the current account's entity name in a TextBlock. The
 * constructor looks up the account inside SilverInvoker.SafeExecuteAsync and sets the text inside
 * SafeExecuteUI, so the name appears only when that inner action runs. Font styling follows the
 * same pattern as the time component. UserFontAttributes is resolved against UseFormFont, a change
 * to it reapplies the font once the flag allows, and ReadComplete applies it again.
 */
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using Welnotec.Core;
using Welnotec.Core.Helpers;

namespace Welnotec.Components
{
    /// <summary>
    /// Displays the User.
    /// </summary>
    [SilverComponent("Current User")]
    public class SilverCurrentUser : ContentBase<TextBlock>, IReadComplete
    {
        private LabelAttributes userFontAttributes;
        private string cssClass;
        private bool useFormFont = false;
        /// <summary>
        /// This flag gates UpdateTypedContent in OnPropertyChanged. The constructor sets it to true
        /// after creating the default attributes.
        /// </summary>
        private bool isUserFontAttributesInitialized = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public SilverCurrentUser()
            : base(new System.Windows.Size(150, 25))
        {
            var context = SilverServices.Context;
            // The account lookup runs inside SafeExecuteAsync, and the text assignment is nested
            // in SafeExecuteUI. The block stays empty until that inner action has run.
            SilverInvoker.SafeExecuteAsync(() =>
            {
                var Account = SilverApplication.Current.GetCurrentAccount();
                SilverInvoker.SafeExecuteUI(() =>
                {
                    TypedContent.Text = Account.EntityName;
                });
            });

            // The default attributes are created after the lookup has been started, not in
            // response to it. The font code does not depend on the account lookup.
            userFontAttributes = new LabelAttributes();
            isUserFontAttributesInitialized = true;
        }

        /// <summary>
        /// Gets or sets the TextFont on the TextBox.
        /// <remarks>To enable this property to take effect, set the UseFormFont property to False.</remarks>
        /// </summary>
        [WritableValue]
        [PropertyClassification(20, "User Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes UserFontAttributes
        {
            get
            {
                return GetLabelAttributes(useFormFont, userFontAttributes);
            }
            set
            {
                // A null value is replaced by a fresh LabelAttributes, so the field never holds
                // null after a set.
                if (value == null)
                    userFontAttributes = new LabelAttributes();
                else
                    userFontAttributes = value;
                OnPropertyChanged("UserFontAttributes");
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
                // ChangeProperty is also given "UserFontAttributes", which ties the font property
                // to the form-font switch.
                ChangeProperty<bool>(ref useFormFont, value, "UseFormFont", "UserFontAttributes");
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
        /// Calls OnPropertyChanged property in ContextBase
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "UserFontAttributes")
            {
                // Styling is applied only when the flag is set; otherwise only the base handling
                // runs.
                if (isUserFontAttributesInitialized)
                    UpdateTypedContent();
            }
        }
       
        /// <summary>
        /// Updates the attributes of the user.
        /// </summary>
        private void UpdateTypedContent()
        {
            // Reading through the property applies the UseFormFont choice. A null result leaves
            // the TextBlock's styling unchanged.
            LabelAttributes currentFont = this.UserFontAttributes;
            if (currentFont != null)
            {
                TypedContent.FontFamily = new FontFamily(currentFont.FontFamily);
                TypedContent.FontSize = currentFont.FontSize;
                TypedContent.Foreground = ColorUtilities.GetBrush(currentFont.LabelColor);
                TypedContent.FontWeight = currentFont.IsBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                TypedContent.FontStyle = currentFont.IsItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                // When underlining is off, null clears any decoration set earlier.
                TypedContent.TextDecorations = currentFont.IsUnderlined ? System.Windows.TextDecorations.Underline : null;
            }
        }

        public void ReadComplete()
        {
            // Sets the flag and applies the current font, so attributes assigned before the flag
            // was set still reach the TextBlock.
            isUserFontAttributesInitialized = true;
            UpdateTypedContent();
        }
    }
}
