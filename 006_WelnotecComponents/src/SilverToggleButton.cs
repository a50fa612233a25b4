/*
 * Provides a form data component that wraps a TrueFalseToggleButton and outputs its boolean state.
 * TrueText, FalseText and DefaultValue are copied into the control in the constructor and again
 * whenever the matching property changes, through OnPropertyChanged. Clicks are passed to the
 * base's CheckNewValue, and ProduceData reads the value straight from the control's IsTrue, but
 * only for outcome paths that list this component as required or optional.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Components
{
    public class SilverToggleButton : DataContentBase<TrueFalseToggleButton,bool>
    {
        #region Properties

        /// <summary>
        /// The defaults "True" and "False" are what the control shows until the designer changes
        /// them.
        /// </summary>
        private string trueText = "True";
        [WritableValue]
        [PropertyClassification(5, "True Text", new string[] { "Toggle Button Setup" })]
        public string TrueText
        {
            get
            {
                return trueText;
            }
            set
            {
                trueText = value;
                OnPropertyChanged("TrueText");
            }
        }

        private string falseText = "False";
        [WritableValue]
        [PropertyClassification(6, "False Text", new string[] { "Toggle Button Setup" })]
        public string FalseText
        {
            get
            {
                return falseText;
            }
            set
            {
                falseText = value;
                OnPropertyChanged("FalseText");
            }
        }
        /// <summary>
        /// Hidden from the designer; a plain auto-property replacing the base implementation.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput
        {
            get;
            set;
        }
        /// <summary>
        /// Shown to the designer as "Is Checked"; raising DefaultValue makes OnPropertyChanged set
        /// IsTrue, so the designer sees the chosen initial state.
        /// </summary>
        [WritableValue]
        [PropertyClassification(7,"Is Checked",new string[] { "Toggle Button Setup" })]
        public override bool DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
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
        #endregion

        public SilverToggleButton()
            : base(new System.Windows.Size(130, 30))
        {
            // Pushes the initial labels and state into the control, because OnPropertyChanged only
            // copies later changes.
            TypedContent.TrueText = this.TrueText;
            TypedContent.FalseText = this.FalseText;
            TypedContent.IsTrue = DefaultValue;
            TypedContent.Clicked += new EventHandler(OnTypedContentClicked);
        }

        /// <summary>
        /// Forwards each click to the base's CheckNewValue.
        /// </summary>
        void OnTypedContentClicked(object sender, EventArgs e)
        {
            CheckNewValue();
        }
        protected override void OnPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "FalseText")
            {
                TypedContent.FalseText = this.FalseText;
            }

            else if (e.PropertyName == "TrueText")
            {
                TypedContent.TrueText = this.TrueText;
            }
            else if (e.PropertyName == "DefaultValue")
            {
                TypedContent.IsTrue = DefaultValue;
            }
        }

        /// <summary>
        /// Returns a single entry keyed by DataName only when outcomePath appears in
        /// RequiredOnOutputs or OptionalOnOutputs; a null array counts as not listed. For example,
        /// a path "Cancel" that is in neither array yields an empty dictionary.
        /// </summary>
        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> results = new Dictionary<string, object>();

            string[] required = this.RequiredOnOutputs;
            string[] optional = this.OptionalOnOutputs;

            if ((required != null && Array.IndexOf(required, outcomePath) != -1)
                || (optional != null && Array.IndexOf(optional, outcomePath) != -1))
            {
                results.Add(this.DataName, GetValue());
            }

            return results;
        }

        /// <summary>
        /// The value lives only in the control, so GetValue and SetValue read and write IsTrue
        /// directly.
        /// </summary>
        protected override bool GetValue()
        {
            return TypedContent.IsTrue;
        }

        protected override void SetValue(bool value)
        {
            TypedContent.IsTrue = value;
        }
    }
}
