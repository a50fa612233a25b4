// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): which client editor the
// property grid creates for a property, and the editor data handed to it. An editor attribute that names its
// class (PropertyEditorAttribute and its kinds) wins; the framework's marker attributes map to the editor
// names the client registers (EditorFactory's "default:..." names or Welnotec.Editors classes); a [StringList]
// property is checked from the list its source property holds, an [EnumList] one from its enum's names; a
// property without one gets the editor of its type. The data is what the client editors read by key ("values", "NumericType", "Height",
// "canAdd"/"canDelete"/"canMove"/"canEdit"/"sortOrder").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DecisionsFramework.Design.Properties
{
    public static partial class PropertyEditorNames
    {
        private static string Client(string className)
        {
            return "Welnotec.Editors." + className + ", Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        }

        /// <summary>The editor name of the property: from its editor attribute, else from its type.</summary>
        public static string Of(PropertyInfo property)
        {
            var named = (PropertyEditorAttribute)Attribute.GetCustomAttribute(property, typeof(PropertyEditorAttribute));
            if (named != null && !string.IsNullOrEmpty(named.EditorClassName)) return named.EditorClassName;
            if (Attribute.IsDefined(property, typeof(Attributes.StringListAttribute)) || Attribute.IsDefined(property, typeof(Attributes.EnumListAttribute))) return "default:checklist";
            if (Attribute.IsDefined(property, typeof(ReadonlyEditorAttribute))) return "default:readonly";
            if (Attribute.IsDefined(property, typeof(BooleanEditorAttribute))) return "default:check";
            if (Attribute.IsDefined(property, typeof(NumericEditorAttribute))) return "default:digits";
            if (Attribute.IsDefined(property, typeof(StringEditorAttribute))) return "default:string";
            if (Attribute.IsDefined(property, typeof(LongTextPropertyEditorAttribute))) return "default:longtext";
            if (Attribute.IsDefined(property, typeof(EditableDropDownEditorAttribute))) return Client("EditableDropDownEditor");
            var select = (SelectStringEditorAttribute)Attribute.GetCustomAttribute(property, typeof(SelectStringEditorAttribute));
            // The kinds that take typed text besides the listed values.
            if (select != null && (select.EditorType == SelectStringEditorType.UserEntry || select.EditorType == SelectStringEditorType.Editable || select.EditorType == SelectStringEditorType.Combobox || select.EditorType == SelectStringEditorType.AdhocDropDown)) return Client("EditableDropDownEditor");
            if (select != null || Attribute.IsDefined(property, typeof(EnumEditorAttribute))) return "default:combo";
            if (Attribute.IsDefined(property, typeof(ArrayTypeEditorAttribute))) return "default:array";
            return OfType(property.PropertyType);
        }

        /// <summary>The editor a property of this type gets when no attribute names one.</summary>
        public static string OfType(Type type)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (plain == typeof(bool)) return plain == type ? "default:check" : "default:nullablecheck";
            if (type == typeof(string)) return "default:string";
            if (type == typeof(string[])) return Client("TagsEditor");
            if (plain.IsEnum) return "default:combo";
            if (NumericTypes.Contains(plain)) return "default:digits";
            if (plain == typeof(DateTime)) return "default:datetime";
            if (plain == typeof(TimeSpan)) return "default:timespan";
            if (type == typeof(Type)) return "default:type";
            switch (plain.FullName)
            {
                case "System.Windows.Thickness": return Client("ThicknessEditor");
                case "System.Windows.CornerRadius": return Client("CornerRadiusEditor");
                case "NorbeTix.UI.Utilities.DesignerColor": return Client("ColorEditor");
                case "NorbeTix.UI.Utilities.LabelAttributes": return Client("LabelAttributesEditor");
                case "DecisionsFramework.ServiceLayer.Services.Image.ImageInfo": return Client("ImagePicker.ImageInfoEditor");
            }
            if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type)) return "default:array";
            return "default:gridPopup";
        }

        /// <summary>The numeric types in the order of NumericEditorType.</summary>
        private static readonly Type[] NumericTypes = { typeof(byte), typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint), typeof(ulong), typeof(float), typeof(double), typeof(decimal) };

        /// <summary>The editor data of the property of <paramref name="target"/>; null when it has none.</summary>
        public static Dictionary<string, object> DataOf(object target, PropertyInfo property)
        {
            var member = new MemberInformation(property);
            var provider = (PropertyEditorDataProviderAttribute)Attribute.GetCustomAttribute(property, typeof(PropertyEditorDataProviderAttribute));
            if (provider != null) return provider.GetEditorData(target, member);
            var stringList = (Attributes.StringListAttribute)Attribute.GetCustomAttribute(property, typeof(Attributes.StringListAttribute));
            if (stringList != null)
                return new Dictionary<string, object> { { "values", target.GetType().GetProperty(stringList.SourcePropertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target, null) } };
            var enumList = (Attributes.EnumListAttribute)Attribute.GetCustomAttribute(property, typeof(Attributes.EnumListAttribute));
            if (enumList != null)
            {
                string[] names = Enum.GetNames(enumList.EnumType);
                return new Dictionary<string, object> { { "values", enumList.Sort ? names.OrderBy(n => n).ToArray() : names } };
            }
            var select = (SelectStringEditorAttribute)Attribute.GetCustomAttribute(property, typeof(SelectStringEditorAttribute));
            if (select != null) return new Dictionary<string, object> { { "values", select.GetSelectableValues(target, member) } };
            var options = (EditableDropDownEditorAttribute)Attribute.GetCustomAttribute(property, typeof(EditableDropDownEditorAttribute));
            if (options != null) return new Dictionary<string, object> { { "values", options.Options } };
            var longText = (LongTextPropertyEditorAttribute)Attribute.GetCustomAttribute(property, typeof(LongTextPropertyEditorAttribute));
            if (longText != null) return new Dictionary<string, object> { { "Height", longText.Height } };
            var array = (ArrayTypeEditorAttribute)Attribute.GetCustomAttribute(property, typeof(ArrayTypeEditorAttribute));
            if (array != null)
                return new Dictionary<string, object> { { "canAdd", array.CanAdd }, { "canDelete", array.CanRemove }, { "canMove", array.CanReorder }, { "canEdit", array.CanEdit }, { "sortOrder", array.DesiredSortOrder } };
            return DataOfType(property.PropertyType);
        }

        /// <summary>The editor data of a value of this type when no attribute gives any; null when it has none.</summary>
        public static Dictionary<string, object> DataOfType(Type type)
        {
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            // One name a value (an enum's aliases name values it already has), as its values read.
            if (plain.IsEnum) return new Dictionary<string, object> { { "values", Enum.GetValues(plain).Cast<object>().Distinct().Select(v => v.ToString()).ToArray() } };
            int numeric = Array.IndexOf(NumericTypes, plain);
            if (numeric >= 0) return new Dictionary<string, object> { { "NumericType", numeric } };
            return null;
        }
    }
}
