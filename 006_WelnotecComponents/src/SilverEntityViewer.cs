/*
 * Form control that shows the entity actions of a single entity inside a ReportDataGridPreview;
 * the entity is identified by an ID and a type name. Each of the two is either fixed at design
 * time (StaticEntityID, StaticEntityType) or read at run time from form data named by
 * EntityIdDataName and EntityTypeDataName. InputData declares those string inputs, and ConsumeData
 * copies arriving values into EntityID and EntityTypeName. Once both values are non-empty,
 * GetActions builds one EntityReportAction row for the content. Switching either static flag
 * clears the values no longer in use, and validation reports whichever of the four settings the
 * current mode needs but lacks.
 */
using DecisionsFramework.Utilities.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Welnotec.Controls.ReportDesigner;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report;
using DecisionsFramework.ServiceLayer.Services.Data;
using DecisionsFramework.ServiceLayer;
using Welnotec.Core.Helpers;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;


namespace Welnotec.Components
{
    public class SilverEntityViewer : ContentBase<ReportDataGridPreview> , ISilverFormDataConsumer, IElementLinkProvider
    {

        string entityTypeDataName;
        string entityIdDataName;
        string entityID;
        string entityTypeName;
        bool staticEntityType;
        bool staticEntityID;
        string cssClass;


        [WritableValue]
        [PropertyClassification(0, "Static Entity Type", new string[] { "Data" })]
        public bool StaticEntityType
        {
            get
            {
                return staticEntityType;
            }
            set
            {
                staticEntityType = value;
                OnPropertyChanged("StaticEntityType");
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Static Entity ID", new string[] { "Data" })]
        public bool StaticEntityID
        {
            get
            {
                return staticEntityID;
            }
            set
            {
                staticEntityID = value;
                OnPropertyChanged("StaticEntityID");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("StaticEntityType", true)]
        [PropertyClassification(2, "Entity Type Data Name", new string[] { "Data" })]
        public string EntityTypeDataName
        {
            get
            {
                // An empty value falls back to a name built from DataName; for DataName "Viewer1"
                // the getter returns "Viewer1 Type Data Name". Assigning null therefore restores
                // that default.
                if (string.IsNullOrEmpty(entityTypeDataName))
                    return DataName + " Type Data Name";
                return entityTypeDataName;
            }
            set
            {
                entityTypeDataName = value;
                OnPropertyChanged("EntityTypeDataName");
            }
        }


        [WritableValue]
        [PropertyHiddenByValue("StaticEntityID", true)]
        [PropertyClassification(5, "Entity ID Data Name", new string[] { "Data" })]
        public string EntityIdDataName
        {
            get
            {
                // Same fallback as EntityTypeDataName, giving for example "Viewer1 Id Data Name".
                if (string.IsNullOrEmpty(entityIdDataName))
                    return DataName + " Id Data Name";
                return entityIdDataName;
            }
            set
            {
                entityIdDataName = value;
                OnPropertyChanged("EntityIdDataName");
            }
        }


        [WritableValue]
        [AbstractEntityTypePickerEditor]
        [PropertyHiddenByValue("StaticEntityType", true, false)]
        [PropertyClassification(1, "Entity Type Name", new string[] { "Data" })]
        public string EntityTypeName
        {
            get
            {
                return entityTypeName;
            }
            set
            {
                entityTypeName = value;
                OnPropertyChanged("EntityTypeName");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("StaticEntityID", true, false)]
        [PropertyClassification(4, "Entity ID", new string[] { "Data" })]
        public string EntityID
        {
            get
            {
                return entityID;
            }
            set
            {
                entityID = value;
                OnPropertyChanged("EntityID");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.Dropdown, true)]        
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


        public ElementUsageData[] GetElementUsages()
        {
            // Only a non-blank ID is reported; a whitespace-only ID counts as blank here, though
            // it passes the IsNullOrEmpty checks elsewhere.
            if (!string.IsNullOrWhiteSpace(EntityID))
            {
                // One usage links this element to the entity by ID under the role "Entity"; the
                // type name is not part of it.
                ElementUsageData[] usage = new ElementUsageData[] {
                    new ElementUsageData
                    {
                        ToEntityId = EntityID,
                        Role = "Entity"
                    }
                };
                return usage;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Passes a 500 by 200 size to the base and subscribes to the content's Loaded and GotFocus
        /// events.
        /// </summary>
        public SilverEntityViewer()
            : base(new System.Windows.Size(500,200))
        {
            TypedContent.Loaded += TypedContent_Loaded;
            TypedContent.GotFocus += TypedContent_GotFocus;
        }

        /// <summary>
        /// Runs on every focus of the content and forwards the focus to its rich text box.
        /// </summary>
        void TypedContent_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            //Solves Focus issue
            TypedContent.SetFocusOnRichTextBox();
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // Only the two static flags trigger the clean-up; other property changes go to the
            // base alone.
            if (e.PropertyName == "StaticEntityType" || e.PropertyName == "StaticEntityID")
            {
                UpdateTypedContent();
            }
        }

        /// <summary>
        /// Handles both pairs on every call, so toggling either flag also re-applies the other
        /// pair's rule. Example: with StaticEntityID true and StaticEntityType false,
        /// EntityIdDataName is cleared back to its default and EntityTypeName is set to null. The
        /// properties assigned here are not among the two names checked in OnPropertyChanged, so
        /// clearing them does not re-enter this method.
        /// </summary>
        void UpdateTypedContent()
        {           
            if (StaticEntityID)
            {
                EntityIdDataName = null;
            }
            else if (!StaticEntityID)
            {
                EntityID = null;
            }
            
            if (StaticEntityType)
            {
                EntityTypeDataName = null;
            }
            else if (!StaticEntityType)
            {
                EntityTypeName = null;
            }
            
        }

        void TypedContent_Loaded(object sender, RoutedEventArgs e)
        {
            // In the Preview state, shows actions for whatever ID and type are already set as soon
            // as the content loads, without waiting for form data.
            if (EnvironmentState == SilverEnvironmentState.Preview
                || EnvironmentState == SilverEnvironmentState.Preview)
                GetActions();
        }






        void GetActions()
        {
            // Does nothing unless both values are present; each call that passes sets a new row on
            // the content.
            if (!string.IsNullOrEmpty(EntityID) && !string.IsNullOrEmpty(EntityTypeName))
            {
                // The content is updated inside SilverInvoker.SafeExecuteUI, and the ID and type
                // are read when the lambda runs.
                SilverInvoker.SafeExecuteUI(() =>
                {
                    EntityReportAction action = new EntityReportAction();
                    action.EntityID = EntityID;
                    action.EntityTypeName = EntityTypeName;
                    TypedContent.ShowActions = true;
                    // The row holds only the single action; no other row data is supplied, and the
                    // second argument is null.
                    TypedContent.SetReportRow(new DecisionsFramework.Design.Report.Service.Comunication.ReportRow
                    {
                        EntityActions = new EntityReportAction[] { action },
                    }, null);
            });
            }
            
        }


        #region /ISilverFormDataConsumer Members/
        #region /IDataConsumer Members/
        /// <summary>
        /// Each input is a string and is declared only for a non-static value with a non-empty data
        /// name; null, not an empty array, is returned when neither is declared.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();
                if (!StaticEntityID)
                    if (!string.IsNullOrEmpty(EntityIdDataName))
                        dataDescriptions.Add(new DataDescription(typeof(string).ToDecisionsType(), EntityIdDataName,false));
                if (!StaticEntityType)
                    if (!string.IsNullOrEmpty(EntityTypeDataName))
                        dataDescriptions.Add(new DataDescription(typeof(string).ToDecisionsType(), EntityTypeDataName,false));
                return dataDescriptions.Count > 0 ? dataDescriptions.ToArray() : null;
            }
        }
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (!staticEntityID)
            {
                // A missing key leaves the current ID untouched, as does a null value; a non-null
                // value that is not a string makes the cast throw InvalidCastException.
                if (data.ContainsKey(EntityIdDataName))
                {
                    var entityIdObj = data[EntityIdDataName];
                    if(entityIdObj!=null)
                    {
                        EntityID = (string)entityIdObj;
                    }
                }
            }
            if (!staticEntityType)
            {
                if (data.ContainsKey(EntityTypeDataName))
                {
                    var entityTypeObj = data[EntityTypeDataName];
                    // The type value is converted with ToString instead of being cast, and a null
                    // or empty result is ignored, keeping the earlier type name.
                    string entityTypeName = entityTypeObj != null ? entityTypeObj.ToString() : null;
                    if (!string.IsNullOrEmpty(entityTypeName))
                    {
                        EntityTypeName = entityTypeName;
                    }
                }
            }
            // Values kept from earlier calls count too, so an ID and a type arriving in separate
            // calls still trigger the actions once both are known.
            if (!string.IsNullOrEmpty(EntityID) && !string.IsNullOrEmpty(EntityTypeName))
            {
                GetActions();
            }
        }
        #endregion
        #endregion


        /// <summary>
        /// Adds one non-critical issue to the base issues for each missing setting, each bound to
        /// its property name so it is reported against that field. In dynamic mode the data name is
        /// required; in static mode the value itself is required.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            if (!StaticEntityID && string.IsNullOrEmpty(EntityIdDataName))
            {
                issues.Add(new ValidationIssue(this, "Entity ID DataName should be provided" , null, BreakLevel.NonCritical,"EntityIdDataName"));
            }
            if (!StaticEntityType && string.IsNullOrEmpty(EntityTypeDataName))
            {
                issues.Add(new ValidationIssue(this, "Entity Type DataName should be provided", null, BreakLevel.NonCritical,"EntityTypeDataName"));
            }
            if (StaticEntityID && string.IsNullOrEmpty(EntityID))
            {
                issues.Add(new ValidationIssue(this, "Entity ID  should be provided", null, BreakLevel.NonCritical,"EntityID"));
            }
            if (StaticEntityType && string.IsNullOrEmpty(EntityTypeName))
            {
                issues.Add(new ValidationIssue(this, "Entity Type Name should be provided", null, BreakLevel.NonCritical,"EntityTypeName"));
            }

            return issues.ToArray(); 
        }
    }
}
