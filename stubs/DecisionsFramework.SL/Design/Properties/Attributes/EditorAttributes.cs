// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): editor attributes the form
// components of part 006 put on their properties. Each names the client editor class that the property grid
// creates for the property (EditorClassName) and keeps its arguments, handing on (GetEditorData) the settings its
// editor reads; where the client has no editor of that kind the name is left empty and the grid's default editor
// for the property type is used.
using System;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace DecisionsFramework.Design.Properties.Attributes
{
    internal static class ClientEditors
    {
        public static string Name(string className)
        {
            return "Welnotec.Editors." + className + ", Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        }
    }

    /// <summary>
    /// Picks a framework or user-defined type. The editor is handed ConvertOnClient, the data type entities it
    /// picks from ("types": data structures, enumerations and native types, as the server names them), no search
    /// filters, and the folders of its "User Defined Types" root: one per user-defined type entity
    /// ("userDefinedTypeFolders"). No "settings": the picker's defaults apply.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DecisionsTypePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        private const string DataStructureType = "DecisionsFramework.Design.DataStructure.DefinedDataStructure";
        private const string EnumType = "DecisionsFramework.Design.DataStructure.EnumDataType";
        private const string NativeType = "DecisionsFramework.Design.DataStructure.NativeDataType";

        public DecisionsTypePickerEditorAttribute(bool convertOnClient)
            : base(ClientEditors.Name("DecisionsTypePickerEditor"))
        {
            ConvertOnClient = convertOnClient;
        }

        public bool ConvertOnClient { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var folders = new Dictionary<EntityTypeInfo, string>
            {
                { new EntityTypeInfo { EntityTypeName = DataStructureType }, "Data Structures" },
                { new EntityTypeInfo { EntityTypeName = EnumType }, "Enumerations" }
            };
            return new Dictionary<string, object>
            {
                { "convertOnClient", ConvertOnClient },
                { "types", new[] { DataStructureType, EnumType, NativeType } },
                { "filters", new string[0] },
                { "userDefinedTypeFolders", folders }
            };
        }
    }

    /// <summary>
    /// Edits rich text inline (Height high) or, with UseDialog, through a button that opens a dialog; hands both on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class RichTextInputEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public RichTextInputEditorAttribute()
            : this(false)
        {
        }

        public RichTextInputEditorAttribute(bool useDialog)
            : base(ClientEditors.Name("RichTextInputEditor"))
        {
            UseDialog = useDialog;
            Height = 100;
        }

        public bool UseDialog { get; set; }

        public int Height { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object> { { "UseDialog", UseDialog }, { "Height", Height } };
        }
    }

    /// <summary>Picks a date and a time (the client's DateAndTimeEditor).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DateTimeEditorAttribute : PropertyEditorAttribute
    {
        public DateTimeEditorAttribute()
            : base(ClientEditors.Name("DateAndTimeEditor"))
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class FormTagsEditorAttribute : PropertyEditorAttribute
    {
        public FormTagsEditorAttribute()
            : base(ClientEditors.Name("FormTagsEditor"))
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DefinedTypeEditorAttribute : PropertyEditorAttribute
    {
        public DefinedTypeEditorAttribute()
            : base(ClientEditors.Name("DefinedTypeEditor"))
        {
        }
    }

    /// <summary>Picks a date; hands the editor whether the property holds a Date and whether it takes null.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DateEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public DateEditorAttribute()
            : base(ClientEditors.Name("DatePickerEditor"))
        {
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Type type = member.MemberType;
            return new Dictionary<string, object> { { "IsDate", type == typeof(DecisionsFramework.Data.DataTypes.Date) }, { "IsNullable", !type.IsValueType || Nullable.GetUnderlyingType(type) != null } };
        }
    }

    /// <summary>Picks the type of an entity (a folder entity type name).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class AbstractEntityTypePickerEditorAttribute : PropertyEditorAttribute
    {
    }

    /// <summary>Picks a file of the given kind (a FileData); hands the kind on.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class FilePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FilePickerEditorAttribute(FileType fileType)
            : base(ClientEditors.Name("FilePickerEditor"))
        {
            FileType = fileType;
        }

        public FileType FileType { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object> { { "FileType", FileType } };
        }
    }

    /// <summary>Picks a file of the given kind and keeps its content (a byte[]); hands the kind on, with ContentOnly.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class FileContentPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FileContentPickerEditorAttribute(FileType fileType)
            : base(ClientEditors.Name("FilePickerEditor"))
        {
            FileType = fileType;
        }

        public FileType FileType { get; set; }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            return new Dictionary<string, object> { { "FileType", FileType }, { "ContentOnly", true } };
        }
    }
}
