/*
 * Provides a form component that hosts a contact editor and initialises it with a reference ID.
 * DataNameRequired, which is true by default, chooses where the ID comes from. When it is true,
 * InputData declares a string input named DataName and ConsumeData reads that entry from the form
 * data. When it is false, the fixed ReferenceID property is used. IsReadonly is passed on every
 * initialisation, and changing it re-initialises the editor with ReferenceID. GetValidationIssues
 * requires whichever of the two settings the chosen mode uses, and GetElementUsages reports
 * ReferenceID as a "Contact" link.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Components
{
    [SilverComponent("ContactEditor")]
    public class SilverContactEditor : ContentBase<ContactEditor>, ISilverFormDataConsumer, IElementLinkProvider
    {
        public SilverContactEditor() : base(new Size(400,450))
        {
            
        }


        private string referenceID;

        /// <summary>
        /// True selects the data-name mode. The field starts as true, and this property hides or
        /// shows ReferenceID and DataName in the designer.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Reference ID from Data Name", new string[] { "Data" })]
        public bool DataNameRequired
        {
            get
            {
                return dataNameRequired;
            }
            set
            {
                dataNameRequired = value;
                OnPropertyChanged("DataNameRequired");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Reference ID", new string[] { "Data" })]
        [BooleanPropertyHidden("DataNameRequired", true)]
        public string ReferenceID
        {
            get
            {
                return referenceID;
            }
            set
            {
                referenceID = value;
                OnPropertyChanged("ReferenceID");
            }
        }

        string dataName;

        [PropertyClassification(2, "Data Name", new string[] { "Data" })]
        [BooleanPropertyHidden("DataNameRequired", false)]
        [WritableValue]
        public override string DataName
        {
            get
            {
                // A null field falls back to "ReferenceID". Because the setter stores an empty
                // string instead of null, a DataName explicitly set to null reads back as "" and
                // not as the fallback.
                return dataName ?? "ReferenceID";
            }
            set
            {
                dataName = value ?? string.Empty;
                OnPropertyChanged("DataName");
            }
        }

        private bool isReadonly;
        [WritableValue]
        [PropertyClassification(3, "Read Only", new string[] {"Data"})]
        public bool IsReadonly
        {
            get
            {
                return isReadonly;
            }
            set
            {
                isReadonly = value;
                OnPropertyChanged("IsReadonly");
            }
        }

        private bool dataNameRequired=true;

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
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

      

        public DataDescription[] InputData
        {
            get
            {
                // The input is declared only in data-name mode with a non-empty name; otherwise
                // null is returned and no form input is requested.
                if (DataNameRequired && !string.IsNullOrEmpty(DataName))
                    return new DataDescription[] { new DataDescription((DecisionsNativeType)typeof(string), DataName, false, false, true) };
                return null;
            }
        }

        public void ConsumeData(IDictionary<string, object> data)
        {
            if (DataNameRequired)
            {
                // If the key is missing or its value is null, the editor is left as it was. A
                // non-string value makes the string cast throw.
                if (data.ContainsKey(DataName))
                {
                    object contactNumber = data[DataName];
                    if (contactNumber != null)
                        TypedContent.InitializeContactEditor((string)contactNumber, IsReadonly);
                }
            }
            else if (!string.IsNullOrEmpty(ReferenceID))
            {
                // In fixed mode the editor is initialised only when ReferenceID is non-empty.
                TypedContent.InitializeContactEditor(ReferenceID, IsReadonly);
            }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            // The editor is re-initialised with the ReferenceID property whichever mode is
            // selected.
            if (e.PropertyName == "IsReadonly")
                TypedContent.InitializeContactEditor(ReferenceID, IsReadonly);
        }

        public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
        {
            List<DecisionsFramework.ValidationIssue> issueList = new List<DecisionsFramework.ValidationIssue>();
            issueList.AddRange(base.GetValidationIssues());

            // Because the DataName getter falls back on a null field, this issue appears only
            // after DataName has been set to null or empty.
            if (DataNameRequired && string.IsNullOrEmpty(DataName))
                issueList.Add(new DecisionsFramework.ValidationIssue(this, "Data Name field cannot be empty", "Data Name field cannot be empty", DecisionsFramework.BreakLevel.Unresolvable, "DataName"));
            else if (!DataNameRequired && string.IsNullOrEmpty(ReferenceID))
                issueList.Add(new DecisionsFramework.ValidationIssue(this, "Reference ID field cannot be empty", "Reference ID field cannot be empty", DecisionsFramework.BreakLevel.Unresolvable, "ReferenceID"));

            return issueList.ToArray();
        }

        public ElementUsageData[] GetElementUsages()
        {
            // A null, empty or whitespace-only ReferenceID returns null rather than an empty
            // array. The check does not look at DataNameRequired.
            if (!string.IsNullOrWhiteSpace(ReferenceID))
            {
                return new ElementUsageData[] 
                { new ElementUsageData()
                    {
                    ToEntityId = ReferenceID, Role = "Contact"

                    }
                };
            }
            return null;
        }
    }
}
