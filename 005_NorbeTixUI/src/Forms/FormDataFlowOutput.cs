/*
 * Describes one output of the selected flow and where its value goes in the form. The type, name,
 * list and nullable values are copied from the flow's description and shown read-only, while
 * Ignore and FormDataName decide whether the value is passed on and under what name.
 * GetDataDescription combines both parts into the description the form receives. Only Ignore and
 * FormDataName raise change notifications.
 */
using System;

using System.Collections.Generic;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    [CategoryClassification(10, "Information")]
    [CategoryClassification(20, "Behaviour")]
    [Writable]
    public class FormDataFlowOutput : INotifyPropertyChanged
    {
        /// <summary>
        /// Leaves every field at its default: null type and names, with Ignore false.
        /// </summary>
        public FormDataFlowOutput()
        {
        }

        /// <summary>
        /// A null description throws. The form data name defaults to the output name with a "Flow:
        /// " prefix, so output "Total" becomes "Flow: Total".
        /// </summary>
        public FormDataFlowOutput(DataDescription data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            this.type = data.Type;
            this.name = data.Name; 
            this.isList = data.IsList;
            this.canBeNull = data.CanBeNull;
            ignore = false;
            FormDataName = String.Format("Flow: {0}", data.Name);
        }

        public DataDescription GetDataDescription()
        {
            // Ignored outputs and blank form data names yield null. Otherwise the flow's type and
            // flags are paired with formDataName, not the flow's own output name.
            if (ignore || string.IsNullOrWhiteSpace(formDataName))
                return null;
            return new DataDescription(type, formDataName, isList, canBeNull, false);
        }



        DecisionsType type;
        [WritableValue]
        [PropertyClassification(20, "Output Type", "Information")]
        [ReadonlyEditor]
        public DecisionsType OutputType
        {
            get
            {
                return type; 
            }
            set
            {
                type = value;
            }
        }

        string name;
        [PropertyClassification(10, "Output Name", "Information")]
        [ReadonlyEditor]
        [WritableValue]
        public string OutputName
        {
            get
            {
                return name; 
            }
            set
            {
                name = value;
            }
        }

        bool isList;
        [WritableValue]
        [PropertyClassification(30, "Is List", "Information")]
        [ReadonlyEditor]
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

        bool canBeNull;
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

        private bool ignore = false;
        [PropertyClassification(10, "Ignore Output", "Behaviour")]
        [WritableValue]
        public bool Ignore
        {
            get
            {
                return ignore;
            }
            set
            {
                if (ignore == value)
                    return;
                ignore = value;
                this.OnPropertyChanged("Ignore");
            }
        }

        string formDataName;
        [PropertyClassification(20, "Form Data Name", "Behaviour")]
        [WritableValue]
        [PropertyHiddenByValue("Ignore", true, true)]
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


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
