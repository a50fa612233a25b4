/*
 * Describes one grid column as a designer-editable, serializable settings object: title,
 * visibility, grouping, sorting, width, read-only flag and type-dependent formatting. The designer
 * supplies the available field names and their type names in two parallel arrays, Fields and
 * FieldTypes. Picking a field through EditedField copies its name into FieldName and Title and
 * looks up the matching type name into FullTypeName. IsDateTime and IsNumeric resolve that type
 * name when read and drive the hide conditions of the two format properties. Changes to Title,
 * CanSort and EditedField are announced through PropertyChanged.
 */
using DecisionsFramework.Utilities.Types;
using System;
using System.ComponentModel;
using System.Linq;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using System.Xml.Serialization;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Data;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Utilities.Data;
using DecisionsFramework;


namespace Welnotec.Components
{
    [ValidationRules]
    [CategoryClassification(0, new string[] { "Field Information" })]
    [CategoryClassification(1, new string[] { "Column Information" })]
    [CategoryClassification(2, new string[] { "Formatting" })]
    [Writable]
    public class GridColumn:INotifyPropertyChanged
    {
        string title;
        bool canSort;
        string editedField;
        DateTimeFormat dateTimeFormat;
        NumberFormat numericFormat;

        public GridColumn()
        {
        }

        [WritableValue]
        [PropertyClassification(0, "Title", new string[] { "Column Information" })]
        [RequiredProperty("Column Title is required")]
        public string Title
        {
            get { return title; }
            // Raises the notification on every assignment, even when the value is unchanged,
            // unlike CanSort.
            set { title = value;OnPropertyChanged("Title"); }
        }

        [WritableValue]
        [PropertyHidden]
        public string FieldName
        {
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(2, "Is Visible", new string[] {"Column Information"})]
        public bool IsVisible
        { 
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(3, "Can Group", new string[] { "Column Information" })]
        public bool CanGroup
        {
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(4, "Can Sort", new string[] { "Column Information" })]
        public bool CanSort
        {
            get { return canSort; }
            set
            {
                // Notifies only on an actual change, so assigning the current value is silent.
                if (canSort != value)
                {
                    canSort = value;
                    OnPropertyChanged("CanSort");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Sort Order", new string[] { "Column Information" })]
        [PropertyHiddenByValue("CanSort", false)]
        public SortOrder OrderBy
        {
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(6, "Width", new string[] { "Column Information" })]
        public int Width
        {
            get;
            set;
        }

        // Type name taken from FieldTypes when a field is chosen; IsDateTime and IsNumeric resolve
        // it with Type.GetType.
        [WritableValue]
        [PropertyHidden]
        public string FullTypeName
        {
            get;
            set;
        }

        // When true, EditedField reads its own backing value instead of FieldName.
        [PropertyHidden]
        public bool InFieldEditMode
        {
            get; set;
        }

        [WritableValue]
        [PropertyClassification(6,"Is Read Only",new string[]{"Column Information"})]
        public bool IsReadOnly
        {
            get;
            set;
        }

        // Parallel to Fields: the entry at each index is the type name of the field at the same
        // index in Fields.
        [PropertyHidden]
        public string[] FieldTypes
        {
            get;
            set;
        }

        [PropertyHidden]
        public string[] Fields
        {
            get;
            set;
        }

        

        // Offers the entries of Fields as the choices in the designer.
        [SelectStringEditor("Fields")]
        [RequiredProperty("Select field from list")]
        [PropertyClassification(0, "Field Name", new string[] { "Field Information" })]
        public string EditedField
        {
            get
            {
                // Outside edit mode the persisted FieldName is what is shown; the setter writes
                // both, so they differ only if FieldName is changed directly.
                if (InFieldEditMode)
                    return editedField;
                return FieldName;
            }
            set
            {
                editedField = value;
                FieldName=editedField;
                // Resets the title to the field name on every selection, replacing any title typed
                // earlier.
                Title = editedField;
                // Fields must be set before this assignment, as Array.IndexOf throws on a null
                // array. Example: with Fields {"Name","Age"} and FieldTypes
                // {"System.String","System.Int32"}, choosing "Age" gives index 1 and FullTypeName
                // "System.Int32". A name not in Fields gives -1 and leaves FullTypeName as it was.
                int fieldIndex=Array.IndexOf(Fields,editedField);
                if (fieldIndex >= 0)
                {
                    FullTypeName = FieldTypes[fieldIndex];
                }
                OnPropertyChanged("EditedField");
                // IsDateTime depends on FullTypeName, so it is re-announced for anything that
                // re-evaluates the DateTimeFormat property's hide condition.
                OnPropertyChanged("IsDateTime");
            }
        }

        public override string  ToString()
        {
            // Null until a title or a field is set.
            return Title;
        }

        [PropertyHidden]
        public bool IsDateTime
        {
            get
            {
                // An unset or unresolvable type name yields false rather than failing.
                if (FullTypeName != null)
                {
                    Type type = Type.GetType(FullTypeName);
                    if (type != null)
                        return FormatUtilities.IsDateTime(type);
                }

                return false;
            }
        }

        [PropertyHidden]
        public bool IsNumeric
        {
            get
            {
                if (FullTypeName != null)
                {
                    Type type = Type.GetType(FullTypeName);
                    if (type != null)
                        return FormatUtilities.IsNumber(type);
                }

                return false;

            }
        }

        // Both format properties share slot 0 of Formatting; each is tied to its own type check on
        // the chosen field.
        [WritableValue]
        [PropertyHiddenByValue("IsDateTime", false)]
        [PropertyClassification(0, "Format", new string[] { "Formatting" })]
        public DateTimeFormat DateTimeFormat
        {
            get { return dateTimeFormat; }
            set { dateTimeFormat = value; }
        }

        [WritableValue]
        [PropertyHiddenByValue("IsNumeric", false)]
        [PropertyClassification(0, "Format", new string[] { "Formatting" })]
        public NumberFormat NumericFormat
        {
            get { return numericFormat; }
            set { numericFormat = value; }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
