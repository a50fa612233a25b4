/*
 * Declares the properties the designer's property window edits. Most setters go through
 * ChangeProperty or OnPropertyChanged and also raise change notices for dependent flags, so
 * PropertyHiddenByValue attributes are re-evaluated and the surface re-reads OutcomeScenarios and
 * InputData. The required, optional and not-used outcome lists are three views of one split of
 * OutcomePaths, kept disjoint by the setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Flow.Mapping;
using System.Linq.Expressions;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Core;
using DecisionsFramework.Utilities.Data;
using static NorbeTix.UI.Extenders;
using Welnotec.Controls.ReportDesigner;
using Welnotec.Core.Basic.Extenders;

namespace Welnotec.Components
{
    public partial class SilverDynamicDataGrid
    {
        /// <summary>
        /// The value is copied into every column's Alignment when the report columns are built.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(1, "Row Text Alignment", "View")]
        public DecisionsFramework.Design.Report.TextAlignment RowTextAlignment
        {
            get { return rowTextAlignment; }
            set { ChangeProperty(ref rowTextAlignment, value, "TextAlignment"); }
        }

        /// <summary>
        /// Gets or sets on which outputs the grid should be displayed.
        /// </summary>
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyClassification(3, "Required Outcome Scenarios", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.OutputOnly, true)]
        public string[] RequiredOnOutputs
        {
            // The equality check stops the two outcome setters from calling each other endlessly.
            // Example: required set to ["A"] while optional is ["A","B"] assigns optional ["B"].
            // That setter removes nothing from required, so it calls back no further.
            get { return requiredOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual<string>(requiredOnOutputs, value))
                    return;
                this.requiredOnOutputs = value;

                // Inform the Property Window.
                OnPropertyChanged("RequiredOnOutputs");

                // Remove these items from the other list.
                List<string> optional = new List<string>(optionalOnOutputs ?? new string[0]);

                foreach (string item in this.requiredOnOutputs ?? new string[0])
                {
                    if (optional.Contains(item))
                        optional.Remove(item);
                }
                // If the sets are different, remove the items in the required list from the optional one.
                if ((optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    OptionalOnOutputs = optional.ToArray();

                // Update the clear button in the editor.
                OnPropertyChanged("NotUsedOnOutputs");

                // Inform the Surface.
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        /// <summary>
        /// Gets or sets on which outputs the grid might be displayed.
        /// </summary>
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyClassification(4, "Optional Outcome Scenarios", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.OutputOnly, true)]
        public string[] OptionalOnOutputs
        {
            // Mirror of RequiredOnOutputs: a path made optional is taken out of the required list.
            get { return optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual<string>(optionalOnOutputs, value))
                    return;
                this.optionalOnOutputs = value;

                // Inform the Property Window.
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                // Remove these items from the other list.
                List<string> required = new List<string>(requiredOnOutputs ?? new string[0]);

                foreach (string item in this.optionalOnOutputs ?? new string[0])
                {
                    if (required.Contains(item))
                        required.Remove(item);
                }
                // If the sets are different, remove the items in the optional list from the required one.
                if ((requiredOnOutputs ?? new string[0]).Length != required.Count)
                    RequiredOnOutputs = required.ToArray();

                // Update the clear button in the editor.
                OnPropertyChanged("NotUsedOnOutputs");

                // Inform the Surface.
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        /// <summary>
        /// Gets or sets on which outputs the grid should not be displayed.
        /// </summary>
        [StringList("OutcomePaths", "no outcome paths")]
        [PropertyClassification(5, "Not Used Outcome Scenarios", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.OutputOnly, true)]
        public string[] NotUsedOnOutputs
        {
            // Not-used paths are computed as OutcomePaths minus the union of the other two lists,
            // so they are never stored. Reading OutcomePaths also refreshes it from the form.
            get
            {
                string[] usedPaths = (optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0]).ToArray();
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            // Paths in the value are removed from both lists; paths not in the value are not added
            // anywhere. Example: required ["A","B"] and value ["B"] leaves required ["A"].
            set
            {
                List<string> required = new List<string>(requiredOnOutputs ?? new string[0]);
                List<string> optional = new List<string>(optionalOnOutputs ?? new string[0]);

                foreach (string str in value ?? new string[0])
                {
                    if (required.Contains(str))
                        required.Remove(str);
                    if (optional.Contains(str))
                        optional.Remove(str);
                }

                if ((requiredOnOutputs ?? new string[0]).Length != required.Count)
                    RequiredOnOutputs = required.ToArray();
                if ((optionalOnOutputs ?? new string[0]).Length != optional.Count)
                    OptionalOnOutputs = optional.ToArray();

                // Inform the Surface.
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }


        [PropertyClassification(2, "PickTypes", "Input Data")]
        public PickTypes PickType
        {
            get
            {
                return pickTypes;
            }
            // Type and DefinedType are announced as well because their visibility depends on
            // PickType.
            set
            {
                pickTypes = value;

                OnPropertyChanged("PickType");
                OnPropertyChanged("Type");
                OnPropertyChanged("DefinedType");
            }
        }

        [WritableValue()]
        [PropertyClassification(3, "Defined Columns", "Input Data")]
        [DefinedTypeEditor()]
        [PropertyHiddenByValue("PickType", PickTypes.Static, true)]
        public string DefinedType
        {
            get
            {
                return definedType;
            }
            set
            {
                definedType = value;
                OnPropertyChanged("DefinedType");
            }
        }

        [NullRule]
        [PropertyClassification(4, "Type", "Input Data")]
        [DecisionsTypePickerEditor(true)]
        [PropertyHiddenByValue("PickType", PickTypes.Static, false)]
        public DecisionsType Type
        {
            get { return type; }
            // The early return applies only when a current type equals the new one, so assigning
            // null while null still clears EntityIDField and raises the notices.
            set
            {
                if (this.type != null && this.type.Equals(value))
                    return;

                this.type = value;

                if (this.type != null)
                    definedType = type.Descriptor;

                // EntityIDField names a field of the old type, so it is cleared before LoadFields
                // rebuilds Fields and Columns for the new one, synchronously on the calling
                // thread.
                this.EntityIDField = null;
                this.LoadFields();

                OnPropertyChanged("Type");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue()]
        [PropertyClassification(1, "Data Name", "Input Data")]
        public string InputDataName
        {
            // Falls back to DataName when unset. ChangeProperty also announces InputData because
            // the input description uses this name.
            get
            {
                if (string.IsNullOrEmpty(inputDataName))
                    return dataName;
                else
                    return inputDataName;
            }
            set { ChangeProperty(ref inputDataName, value, "InputDataName", "InputData"); }
        }
        [WritableValue()]
        [PropertyClassification(10, "Select Default Item(s)", "Input Data")]
        [PropertyHiddenByValue("ShowDefaultSelection", false, true)]
        public bool SelectDefaultItems
        {
            // The stored choice is kept but reads as false outside the modes where
            // ShowRowActionsProperty is true.
            get { return ShowRowActionsProperty ? this.selectDefaultItem : false; }
            set { ChangeProperty(ref this.selectDefaultItem, value, "SelectDefaultItems", "SelectedItemDataName", "ShowSelectAll", "SelectAll", "ShowSelectedDataName"); }
        }

        [WritableValue()]
        [PropertyClassification(10, "Select All Items", "Input Data")]
        [PropertyHiddenByValue("ShowSelectAll", false, true)]
        public bool SelectAll
        {
            get { return ShowRowActionsProperty ? this.selectedAll : false; }
            set { ChangeProperty(ref this.selectedAll, value, "SelectAll", "SelectDefaultItems", "SelectedItemDataName", "ShowSelectedDataName", "ShowDefaultSelection"); }
        }

        [EmptyStringRule("You must fill in the data name.", BreakLevel.Confirm)]
        [PropertyClassification(11, "Selected Item(s) Data Name", "Input Data")]
        [PropertyHiddenByValue("ShowSelectedDataName", false, true)]
        [WritableValue]
        public string SelectedItemDataName
        {
            get
            {
                // Defaults to "selected " plus DataName, so DataName "Orders" gives "selected
                // Orders".
                if (string.IsNullOrEmpty(selectedItemDataName))
                    return "selected " + this.DataName;
                else
                    return selectedItemDataName;
            }
            set
            {
                ChangeProperty(ref this.selectedItemDataName, value, "SelectedItemDataName", "InputData", "OutcomeScenarios");
            }
        }
        [WritableValue()]
        [NullRule()]
        [PropertyClassification(0, "Grid Mode", "Output Data")]
        public GridMode GridMode
        {
            get
            {
                return gridMode;
            }
            set
            {
                // The mode drives every Show* flag and the selection options, so all of them are
                // announced together.
                ChangeProperty(ref gridMode, value, "GridMode", "OutcomeScenarios", "ShowPreviewProperty", "ShowActionsProperty", "ShowEntityIDFieldProperty", "ShowRowActionsProperty",
                    "ShowDefaultSelection", "SelectDefaultItems", "ShowSelectAll", "SelectAll", "ShowSelectedDataName");
            }
        }

        [WritableValue()]
        [PropertyClassification(1, "Show Delete Action", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.EditableRows, false)]
        public bool ShowDeleteAction
        {
            get { return this.showDeleteAction; }
            set { ChangeProperty(ref this.showDeleteAction, value, "ShowDeleteAction"); }
        }


        [WritableValue()]
        [PropertyClassification(1, "Data Name", "Output Data")]
        [PropertyHiddenByValue("GridMode", GridMode.OutputOnly, true)]
        public override string DataName
        {
            get { return dataName; }
            set { ChangeProperty(ref dataName, value, "DataName", "OutcomeScenarios"); }
        }

        [WritableValue()]
        [PropertyClassification(5, "Show Row Actions", "Preview & Actions")]
        [PropertyHiddenByValue("ShowRowActionsProperty", false, true)]
        public bool ShowRowActions
        {
            // Forced to false outside OutputOnly, SelectSingle and SelectMultiple, whatever is
            // stored.
            get { return ShowRowActionsProperty ? this.showRowActions : false; }
            set { ChangeProperty(ref this.showRowActions, value, "ShowRowActions", "ShowEntityIDFieldProperty"); }
        }

        [WritableValue()]
        [PropertyClassification(10, "Show Preview", "Preview & Actions")]
        [PropertyHiddenByValue("ShowPreviewProperty", false, true)]
        public bool ShowPreview
        {
            get { return ShowPreviewProperty ? showPreview : false; }
            set { ChangeProperty(ref showPreview, value, "ShowPreview", "ShowActionsProperty", "ShowEntityIDFieldProperty"); }
        }

        [WritableValue()]
        [PropertyClassification(20, "Preview Display Mode", "Preview & Actions")]
        [PropertyHiddenByValue("ShowPreviewProperty", false, true)]
        [PropertyHiddenByValue("ShowPreview", false, true)]
        public PreviewDisplayMode PreviewMode
        {
            // Reads None whenever ShowPreview is false, which is also the case when the mode
            // disallows preview, even though the stored default is Inline.
            get { return !ShowPreview ? PreviewDisplayMode.None : this.previewMode; }
            set { ChangeProperty(ref previewMode, value, "PreviewMode", "ShowActionsProperty", "ShowEntityIDFieldProperty"); }
        }

        [WritableValue()]
        [PropertyClassification(30, "Entity ID Field", "Preview & Actions")]
        [PropertyHiddenByValue("ShowEntityIDFieldProperty", true, false)]
        [SelectStringEditor("Fields", SelectStringEditorType.UserEntry, true)]
        public string EntityIDField
        {
            get { return entityIDField; }
            set { ChangeProperty(ref entityIDField, value, "EntityIDField"); }
        }

        [WritableValue()]
        [PropertyClassification(40, "Show Actions in Preview", "Preview & Actions")]
        [PropertyHiddenByValue("ShowActionsProperty", false, true)]
        public bool ShowActions
        {
            get { return ShowActionsProperty ? this.showActions : false; }
            set { ChangeProperty(ref this.showActions, value, "ShowActions"); }
        }

        [WritableValue()]
        [PropertyClassification(10, "Show Row Link", "Row Link")]
        public bool ShowRowLink
        {
            get { return showRowLink; }
            set { ChangeProperty(ref showRowLink, value, "ShowRowLink"); }
        }

        [WritableValue()]
        [PropertyClassification(20, "Row Link Type", "Row Link")]
        [PropertyHiddenByValue("ShowRowLink", false, true)]
        public RowLinkType RowLink
        {
            get { return rowLink; }
            set { ChangeProperty(ref rowLink, value, "RowLink"); }
        }

        [WritableValue()]
        [RowLinkTextEditor("Fields", false)]
        [PropertyHiddenByValue("RowLink", RowLinkType.LinkTextColumn, false)]
        [PropertyClassification(30, "Link Text", "Row Link")]
        public string LinkText
        {
            get { return linkText; }
            set { ChangeProperty(ref linkText, value, "LinkText"); }
        }

        [WritableValue()]
        [RowLinkTextEditor("Fields", false)]
        [PropertyClassification(40, "Link URL", "Row Link")]
        [PropertyHiddenByValue("ShowRowLink", false, true)]
        public string LinkUrl
        {
            get { return linkUrl; }
            set { ChangeProperty(ref linkUrl, value, "LinkUrl"); }
        }
        /// <summary>
        /// AddButtonName and RemoveButtonName are also written by the AddButton and RemoveButton
        /// setters and getters.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string AddButtonName
        {
            get { return addButtonName; }
            set { ChangeProperty(ref addButtonName, value, "AddButtonName"); }
        }
        [WritableValue]
        [PropertyHidden]
        public string RemoveButtonName
        {
            get { return removeButtonName; }
            set { ChangeProperty(ref removeButtonName, value, "RemoveButtonName"); }
        }
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.UserEntry, true)]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                // Assigned and announced even when unchanged, unlike the ChangeProperty-based
                // setters.
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }
    }
}
