/*
 * Shared base for form controls that pass a URL and window settings to OpenHtmlHelper.OpenUrl. The
 * URL comes either from the URL property or, when DataNameRequired is set, from form data. In that
 * case InputData declares one string input named by DataName, and ConsumeData copies that input's
 * value into URL. GetValidationIssues checks that the chosen URL source is set and that the
 * minimum and maximum sizes fit around the requested size.
 */
using NorbeTix.UI.Core.FormDesignerModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Utilities.validation.Rules;

namespace Welnotec.Components.OpenURLComponents
{
    /// <summary>
    /// T is the element shown as the control's content and needs a parameterless constructor.
    /// </summary>
    public abstract class BaseOpenURL<T> : ContentBase<T>, ISilverFormDataConsumer, IValidationSource
        where T : FrameworkElement, new()
    {
        private string dataName;
        private bool dataNameRequired;
        private string url;

        [WritableValue, PropertyClassification(102, "Data Name", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true)]
        public override string DataName
        {
            // Never returns null: an unset name reads as an empty string, and a null assignment is
            // stored as empty.
            get { return dataName ?? String.Empty; }
            set
            {
                // Compares against the getter, so setting null on an empty name raises no change
                // event.
                if (DataName == value)
                    return;
                dataName = value ?? String.Empty;
                OnPropertyChanged("DataName");
            }
        }

        [WritableValue, PropertyClassification(101, "URL from Data Name", new string[] { "Common Properties" })]
        public bool DataNameRequired
        {
            get { return dataNameRequired; }
            set
            {
                if (dataNameRequired == value)
                    return;
                dataNameRequired = value;
                OnPropertyChanged("DataNameRequired");
            }
        }

        [WritableValue, PropertyClassification(100, "URL", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("DataNameRequired", true, true)]
        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                // Unlike DataName, URL keeps a null value as null.
                if (url == value)
                    return;
                url = value;
                OnPropertyChanged("URL");
            }
        }

        [WritableValue, PropertyClassification(1041, "Is Relative To Base", new string[] { "Common Properties" })]
        public bool RelativeToBaseURL
        {
            get { return isRelativeToBaseURL; }
            set
            {
                if (isRelativeToBaseURL == value)
                    return;
                isRelativeToBaseURL = value;
                OnPropertyChanged("RelativeToBaseURL");
            }
        }

        [WritableValue, PropertyClassification(101, "Window Height", new string[] { "View" })]
        public int Height
        {
            get { return height; }
            set
            {
                if (height == value)
                    return;
                height = value;
                OnPropertyChanged("Height");
            }
        }

        [WritableValue, PropertyClassification(102, "Window width", new string[] { "View" })]
        public int Width
        {
            get { return width; }
            set
            {
                if (width == value)
                    return;
                width = value;
                OnPropertyChanged("Width");
            }
        }

        [WritableValue, PropertyClassification(103, "Is Chromeless", new string[] { "View" })]
        public bool IsChrome
        {
            // The getter and setter read and write the chromeless flag, so true means chromeless,
            // as the label says.
            get { return isChromeless; }
            set
            {
                if (isChromeless == value)
                    return;
                isChromeless = value;
                OnPropertyChanged("IsChrome");
            }
        }

        ValidationIssue[] IValidationSource.GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Only the active URL source is checked. With DataNameRequired off, URL must be set;
            // with it on, DataName must be set. Either gap is a fatal issue.
            if (!DataNameRequired && String.IsNullOrEmpty(URL))
            {
                issues.Add(new ValidationIssue("URL", "You must provide a URL for this control to function.", "URL Not set", BreakLevel.Fatal, "URL"));
            }
            else if (DataNameRequired && String.IsNullOrEmpty(DataName))
            {
                issues.Add(new ValidationIssue("DataName", "You must provide the name of the data, DataName, for the URL.", "URL Not set", BreakLevel.Fatal, "DataName"));
            }

            if (this.SetMinSize)
            {
                // The 0.01 margin allows for rounding. A minimum of 200.005 against a width of 200
                // passes, while 200.02 is reported.
                if (this.RequestedMinWidth - 0.01 > this.RequestedWidth)
                    issues.Add(new ValidationIssue(this.RequestedMinWidth, "Minimum Width should be less than Width", null, BreakLevel.Fatal, "RequestedMinWidth"));
                if (this.RequestedMinHeight - 0.01 > this.RequestedHeight)
                    issues.Add(new ValidationIssue(this.RequestedMinHeight, "Minimum Height should be less than Height", null, BreakLevel.Fatal, "RequestedMinHeight"));
            }
            if (this.SetMaxSize)
            {
                // The same margin applies in the other direction. A maximum of 199.995 against a
                // width of 200 passes, while 199.98 is reported.
                if (this.RequestedMaxWidth + 0.01 < this.RequestedWidth)
                    issues.Add(new ValidationIssue(this.RequestedMaxWidth, "Maximum Width should be greater than Width", null, BreakLevel.Fatal, "RequestedMaxWidth"));
                if (this.RequestedMaxHeight + 0.01 < this.RequestedHeight)
                    issues.Add(new ValidationIssue(this.RequestedMaxHeight, "Maximum Height should be greater than Height", null, BreakLevel.Fatal, "RequestedMaxHeight"));
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Defaults give an 800 by 600 window that is not relative to the base URL and not
        /// chromeless.
        /// </summary>
        private int height = 600;
        private int width = 800;
        private bool isRelativeToBaseURL = false;
        private bool isChromeless = false;

        public BaseOpenURL(Size size) : base(size) { }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // Only an entry under the current DataName changes URL. A missing key or a null value
            // keeps the previous URL, and any other value is converted with ToString.
            if (data.ContainsKey(DataName))
            {
                object dataContent = data[DataName];
                if (dataContent != null)
                    URL = dataContent.ToString();
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Declares the string input only when DataNameRequired is on and a name is set;
                // otherwise returns null.
                if (!String.IsNullOrEmpty(DataName) && dataNameRequired)
                {
                    return new DataDescription[]
                    {

                        new DataDescription
                        (
                            new DecisionsNativeType(typeof(string)),
                            dataName, false, false, true
                        )

                    };
                }
                return null;
            }
        }

        public void OpenUrl()
        {
            // Uses the current URL, which may have been set by ConsumeData, together with the
            // relative, size and chromeless options.
            OpenHtmlHelper.OpenUrl(URL, RelativeToBaseURL, Width, Height, IsChrome);
        }

    }
}
