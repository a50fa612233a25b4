// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the constructors and named
// properties of the property grid and validation attributes that the form components of part 006 write.
// Each keeps its arguments for the property grid and validation that read them.
namespace DecisionsFramework.Design.Properties
{
    public partial class SelectStringEditorAttribute
    {
        /// <summary>Picks from the list the named property supplies, in the default drop-down.</summary>
        public SelectStringEditorAttribute(string sourcePropertyName)
            : this(sourcePropertyName, SelectStringEditorType.DropDown)
        {
        }

        public SelectStringEditorAttribute(string sourcePropertyName, SelectStringEditorType editorType)
            : this(editorType)
        {
            SourcePropertyName = sourcePropertyName;
        }
    }

    public partial class PropertyHiddenByValueAttribute
    {
        /// <summary>The same switch as HiddenWhenEqual, under the name the components set.</summary>
        public bool HideWhenEquals
        {
            get { return HiddenWhenEqual; }
            set { HiddenWhenEqual = value; }
        }
    }

    public partial class PropertyEditorAttribute
    {
        /// <summary>Names the editor class and the short name the designer knows it by.</summary>
        public PropertyEditorAttribute(string editorClassName, string editorName)
            : this(editorClassName)
        {
            EditorName = editorName;
        }

        public string EditorName { get; set; }
    }

    public partial class EnumEditorAttribute
    {
        public EnumEditorAttribute(SelectStringEditorType editorType, bool allowEmpty)
        {
            EditorType = editorType;
            AllowEmpty = allowEmpty;
        }

        public SelectStringEditorType EditorType { get; set; }
        public bool AllowEmpty { get; set; }
    }

    public partial class BooleanPropertyHiddenAttribute
    {
        /// <summary>Hides the property while the named boolean property holds hideWhenValue.</summary>
        public BooleanPropertyHiddenAttribute(string propertyName, bool hideWhenValue)
            : this(propertyName)
        {
            HideWhenValue = hideWhenValue;
        }

        public bool HideWhenValue { get; set; } = true;
    }

    public partial class ArrayTypeEditorAttribute
    {
        public ArrayTypeEditorAttribute(bool canAdd, bool canRemove, bool canReorder, bool canEdit, ArraySortOrder desiredSortOrder)
            : this(canAdd, canRemove, canReorder, canEdit)
        {
            DesiredSortOrder = desiredSortOrder;
        }

        public ArraySortOrder DesiredSortOrder { get; set; }
    }
}

namespace DecisionsFramework.Utilities.validation.Rules
{
    public partial class EmptyStringRuleAttribute
    {
        public EmptyStringRuleAttribute()
            : this(null, BreakLevel.Fatal)
        {
        }

        public EmptyStringRuleAttribute(BreakLevel breakLevel)
            : this(null, breakLevel)
        {
        }

        /// <summary>Message is the text of the issue raised while the string is empty; null gives the default text.</summary>
        public EmptyStringRuleAttribute(string message, BreakLevel breakLevel)
        {
            Message = message;
            BreakLevel = breakLevel;
        }

        public string Message { get; set; }
        public BreakLevel BreakLevel { get; set; }
    }
}
