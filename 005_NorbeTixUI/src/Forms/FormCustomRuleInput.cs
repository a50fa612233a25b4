/*
 * Describes one input to a form rule. It holds the input's data description as separate type,
 * name, list and nullable fields, plus a choice of where the value comes from: named form data
 * when InputType is Form, otherwise a named input. InputType decides which of FormDataName and
 * FormInputName is shown and which one GetValidationIssues requires, and it raises change events
 * for the two computed hide flags so editors re-check visibility. Read and Save handle only the
 * run-on-change flag, under the key "runOnChanged"; the other values carry WritableValue
 * attributes.
 */
using System;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Properties;
using System.ComponentModel;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;

namespace NorbeTix.UI.Forms
{
	[Writable]
    [ValidationRules]
	public class FormCustomRuleInput : INotifyPropertyChanged, IValidationSource, IWritable
	{
        /// <summary>
        /// These four fields are the parts of InputDescription; its setter fills them together, and
        /// its getter rebuilds a description from them.
        /// </summary>
        private DecisionsType iType;
        private string iName;
        private bool isList;
        private bool canBeNull;
        private FormCustomRuleInputType inputType;
        private string formDataName;
        private string formInputName;

		[PropertyHidden()]
        [WritableValue]
        public DecisionsType IType
		{
            get
            {
                return iType;
            }
            set
            {
                iType = value;
            }
		}

		[PropertyHidden()]
        [WritableValue]
        public string IName
		{
            get
            {
                return iName;
            }
            set
            {
                iName = value;
            }
		}

		[WritableValue]
        [PropertyHidden()]
        public bool IsList
		{
			get
			{
				return isList;
			}
			set
			{
				isList = value;
			}
		}

		[WritableValue]
        [PropertyHidden()]
        public bool CanBeNull
		{
			get
			{
				return canBeNull;
			}
			set
			{
				canBeNull = value;
			}
		}


        /// <summary>
        /// The setter discards its value, so the shown name always follows the description fields
        /// and is changed only through InputDescription.
        /// </summary>
        [PropertyClassification(new string[] { "Input Data" }, 0)]
        [ReadonlyEditor]
        [WritableValue]
        public string InputName
        {
            get
            {
                return (InputDescription == null) ? "Not Defined" : (InputDescription.ToString());
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns null for Form inputs and when FormInputName is blank. Otherwise it describes the
        /// stored type under FormInputName: for example, InputData with FormInputName "Total" gives
        /// a non-list "Total" if isList is false.
        /// </summary>
        public DataDescription GetInputForFormInput()
        {
            if (InputType == FormCustomRuleInputType.Form || String.IsNullOrWhiteSpace(this.FormInputName))
                return null;
            return new DataDescription(iType, FormInputName, isList, canBeNull, false);
        }

        /// <summary>
        /// The getter builds a new DataDescription on every read. A null assignment leaves the
        /// fields unchanged but still raises the InputName notification.
        /// </summary>
        [PropertyHidden()]
		public DataDescription InputDescription
		{
			get
			{
				return new DataDescription(iType, iName, isList, canBeNull, false);
			}
			set
			{
				if (value != null)
				{
					iType = value.Type;
					iName = value.Name;
					isList = value.IsList;
					canBeNull = value.CanBeNull;
				}
                OnPropertyChanged("InputName");
			}
		}



        [PropertyClassification(new string[] { "Input Data" }, 1)]
        [WritableValue]
		public FormCustomRuleInputType InputType
		{
			get
			{
				return inputType;
			}
			set
			{
				// The guard stops repeated notifications. HideFormData and HideInputData are
				// computed from InputType, so they are notified here to refresh the editors bound
				// to them.
				if (inputType == value)
					return;
				inputType = value;
                OnPropertyChanged("InputType");
                OnPropertyChanged("HideFormData");
                OnPropertyChanged("HideInputData");
			}
		}

        /// <summary>
        /// True for every input type except Form, which hides FormDataName and RunOnValueChanged.
        /// </summary>
        public bool HideFormData
        {
            get
            {
                return this.InputType != FormCustomRuleInputType.Form;
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Input Data" }, 2)]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [BooleanPropertyHidden("HideFormData")]
        public string FormDataName
        {
            get
            {
                return formDataName;
            }
            set
            {
                if (formDataName == value)
                    return;
                formDataName = value;
                this.OnPropertyChanged("FormDataName");
            }
        }

        /// <summary>
        /// Defaults to true. It has no WritableValue attribute and is kept through Save and Read
        /// instead.
        /// </summary>
        private bool runOnValueChanged = true;
        [PropertyClassification(new string[] { "Run When Value Changes" }, 3)]
        [BooleanPropertyHidden("HideFormData")]
        public bool RunOnValueChanged
        {
            get
            {
                return this.runOnValueChanged; 
            }
            set
            {
                if (runOnValueChanged == value)
                    return;
                runOnValueChanged = value;
                OnPropertyChanged("RunOnValueChanged");
            }
        }

        /// <summary>
        /// True unless InputType is InputData, which hides FormInputName in the other cases.
        /// </summary>
        public bool HideInputData
        {
            get
            {
                return this.InputType != FormCustomRuleInputType.InputData;
            }
        }

        [WritableValue]
        [BooleanPropertyHidden("HideInputData")]
        [PropertyClassification(new string[]{"Input Data"}, 3)]
		public string FormInputName
		{
			get
			{
				return formInputName;
			}
			set
			{
				if (formInputName == value)
					return;
				formInputName = value;
                this.OnPropertyChanged("FormInputName");
			}
		}

        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(InputName) ? "Not specified" : InputName;
        }

        /// <summary>
        /// Checks only the name field that matches the current InputType: Form needs FormDataName,
        /// and any other type needs FormInputName. It returns null rather than an empty array when
        /// nothing is wrong.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (inputType == FormCustomRuleInputType.Form)
            {
                if (String.IsNullOrWhiteSpace(formDataName))
                    return new ValidationIssue[] {
                        new ValidationIssue(this, "Form Data Name must be supplied", null, BreakLevel.Fatal, "FormDataName" ) };
            }
            else
            {
                if (String.IsNullOrWhiteSpace(formInputName))
					return new ValidationIssue[] {
                        new ValidationIssue(this, "Input Data Name must be supplied", null, BreakLevel.Fatal, "FormInputName" ) };
            }
            return null;
        }
        
        
        
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        public void Read(ReadStream stream)
        {
            // If the stream has no "runOnChanged" entry, the flag is reset to true, matching the
            // field's default.
            if (stream.ContainsValue("runOnChanged"))
                runOnValueChanged = stream.GetValue<bool>("runOnChanged");
            else
                runOnValueChanged = true; 

        }

        public void Save(WriteStream stream)
        {
            stream.Add("runOnChanged", this.runOnValueChanged);
        }
    }
}
