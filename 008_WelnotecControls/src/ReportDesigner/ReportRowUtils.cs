/*
 * Builds typed row objects for a report grid out of generic report rows, which hold name/value
 * pairs, so that the grid can bind to real properties. TypeBuilderRepository emits one class per
 * distinct column set into a single in-memory dynamic module, derives it from ReportRowItem and
 * caches it by a canonical column key. GenerateTypedReportSource fills a SilverDataSource<T> of
 * that class, and Insert and Update reuse the element type of a list built that way. SetProperties
 * copies each value onto the property of the same name, converting it where needed, then copies
 * actions, preview text, colors, selection parameters and row id when those properties exist.
 * ToReportRow goes the other way, reading the generated properties back into DataPairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Utilities;
using System.Reflection;
using NorbeTix.UI.Utilities;
using System.Reflection.Emit;
using NorbeTix.UI.Controls.DataGrid;

namespace Welnotec.Controls.ReportDesigner
{
    public static class ReportRowUtils
    {
        public const string GENERATED_ASSEMBLY_NAME = "ReportRowUtilsAssembly";
        public const string GENERATED_MODULE_NAME = "MainModule";
        /// <summary>
        /// CanConvertToReportRows recognises generated lists only by this prefix, and GenerateType
        /// names every class "&lt;prefix&gt;_&lt;hash&gt;", adding "_&lt;n&gt;" when that name is
        /// taken.
        /// </summary>
        public const string GENERATED_TYPE_NAME_PREFIX = "GeneratedReportRow";
        public const string GENERATED_PROPERTY_NAME_PREFIX = "GeneratedProperty";

        /// <summary>
        /// One repository is shared by every call, so all generated types live in one dynamic
        /// module and stay cached for as long as the static class lives.
        /// </summary>
        private static TypeBuilderRepository typeBuilderRepository;

        static ReportRowUtils()
        {
            typeBuilderRepository = new TypeBuilderRepository();
        }

        /// <summary>
        /// Returns null for a null or empty column array. Otherwise it gets or builds the class for
        /// these columns and fills a new data source from rows, which must not be null because it
        /// is enumerated. A row value whose name matches no column is skipped.
        /// </summary>
        public static IEnumerable GenerateTypedReportSource(ReportColumnInfo[] columns, IEnumerable<ReportRow> rows, bool inlineEdit)
        {
            if (columns == null)
                return null;
            if (columns.Length == 0)
                return null;

            Type objectType = typeBuilderRepository.GetType(columns );
            return GenerateSource(objectType, rows, inlineEdit);
        }

        /// <summary>
        /// Only the name of the first generic argument is checked. For example,
        /// SilverDataSource&lt;GeneratedReportRow_42&gt; gives true, and any non-generic list gives
        /// false. A null list throws.
        /// </summary>
        public static bool CanConvertToReportRows(IEnumerable list)
        {
            if (!list.GetType().IsGenericType)
                return false;

            return list.GetType().GetGenericArguments()[0].Name.StartsWith(GENERATED_TYPE_NAME_PREFIX);
        }

        /// <summary>
        /// DeclaredOnly limits the loop to properties of the item's own runtime class. For a
        /// generated row these are the column properties; members inherited from ReportRowItem are
        /// left out and copied by name below.
        /// </summary>
        public static ReportRow ToReportRow(this ReportRowItem item)
        {
            var data = new List<DataPair>();

            foreach (var prop in item.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty))
            {
                string name = prop.Name;
                object value = prop.GetValue(item, null);
                data.Add(new DataPair { Name = name, OutputValue = value });
            }

            return new ReportRow { Data = data.ToArray(), EntityActions = item.EntityActions, PreviewText = item.PreviewText, SelectionParameters = item.SelectionParameters, RowId = item.RowId };
        }

        /// <summary>
        /// Looks up InlineEdit by name, so a list without that property is left unchanged and no
        /// error is raised.
        /// </summary>
        public static void ChangeTypedReportDataSourceEditMode(IEnumerable list, bool inlineEdit)
        {
            Type objectType = list.GetType();
            var prop = objectType.GetProperty("InlineEdit");
            if (prop != null)
            {
                prop.SetValue(list, inlineEdit, null);
            }
        }

        /// <summary>
        /// The element type is only known at run time, so the data source is closed over it with
        /// MakeGenericType and built with its parameterless constructor. Add is then called through
        /// reflection. SetProperties never returns null here, so every row is added.
        /// </summary>
        private static IEnumerable GenerateSource(Type objectType, IEnumerable<ReportRow> rows, bool inlineEdit)
        {
            Type dataSourceType = typeof(SilverDataSource<>).MakeGenericType(new Type[] { objectType });

            var result = Activator.CreateInstance(dataSourceType);

            var prop = dataSourceType.GetProperty("InlineEdit");
            if (prop != null)
                prop.SetValue(result, inlineEdit, null);

            foreach (var row in rows)
            {
                var item = SetProperties(objectType, row);
                if (item != null)
                    dataSourceType.GetMethod("Add").Invoke(result, new object[] { item });
            }
            return result as IEnumerable;
        }

        /// <summary>
        /// Silently ignores anything that is not a ReportRow. The class to create is read from the
        /// list's first generic argument, so the list must be a generic list such as one made by
        /// GenerateSource. A non-generic list throws.
        /// </summary>
        public static void Insert(IList list, int index, object row)
        {
            ReportRow reportRow = row as ReportRow;
            if (reportRow == null)
                return;
            Type listType = list.GetType();
            Type objectType = list.GetType().GetGenericArguments()[0];

            object item = SetProperties(objectType, reportRow);
            if (item != null)
                listType.GetMethod("Insert").Invoke(list, new object[] { index, item });
        }

        /// <summary>
        /// The existing object at index is updated in place and not replaced. A property whose name
        /// is missing from row.Data keeps its old value. The object is then assigned back to the
        /// same slot.
        /// </summary>
        public static void Update(IList list, int index, object row)
        {
            ReportRow reportRow = row as ReportRow;
            if (reportRow == null)
                return;
            Type listType = list.GetType();

            object item = list[index];
            if (item != null)
            {
                SetProperties(item, reportRow);
                list[index] = item;
            }
        }

        /// <summary>
        /// Generated classes define no constructor, so Activator uses the default parameterless one
        /// that TypeBuilder supplies.
        /// </summary>
        private static object SetProperties(Type objectType, ReportRow row)
        {
            object item = Activator.CreateInstance(objectType);
            if (item != null )
                SetProperties(item, row);
            return item;
        }

        /// <summary>
        /// Writes row onto item by property name. Column values come first, with fallback
        /// conversions. Then EntityActions, PreviewText, cell colors, row brushes,
        /// SelectionParameters and RowId are copied, each one only if the item's type has a
        /// property of that name.
        /// </summary>
        private static void SetProperties(object item, ReportRow row)
        {
            Type objectType = item.GetType();

            Dictionary<string, ReportElementBrushes> cellToColorMap = null;
            // The CellsColors dictionary is read once and filled in place further down. It is
            // never replaced, so entries from earlier calls stay in it.
            var cellColorsProperty = objectType.GetProperty("CellsColors");
            if (cellColorsProperty != null)
                cellToColorMap = (Dictionary<string, ReportElementBrushes>)cellColorsProperty.GetValue(item, new object[] { });


            foreach (DataPair data in row.Data)
            {
                // The lookup is case-sensitive and must be exact, so a DataPair named "total" does
                // not fill a property named "Total".
                var prop = objectType.GetProperty(data.Name);
                if (prop != null)
                {
                    try
                    {
                        if (data.OutputValue is string)
                        {
                            // Every string value passes through HtmlToAscii before it is stored.
                            string value = StringUtils.HtmlToAscii(data.OutputValue.ToString());
                            prop.SetValue(item, value, null);
                        }
                        else
                            prop.SetValue(item, data.OutputValue, null);

                    }
                    catch (ArgumentException)
                    {
                        // Reached when SetValue rejects the value's type. Generated value-type
                        // properties are always Nullable<T>, so the underlying T is used for the
                        // conversions. Example: an int? property given the long 5 fails here, then
                        // Convert.ChangeType(5L, typeof(int)) stores 5.
                        Type propertyType = prop.PropertyType;
                        if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                        {
                            propertyType = Nullable.GetUnderlyingType(prop.PropertyType);
                        }

                        // A string is parsed with the invariant culture, so "01:30:00" becomes 1 h
                        // 30 min. A long is read as ticks, so 600000000 becomes 1 minute. A value
                        // of any other type leaves the property unset.
                        if (typeof(TimeSpan) == propertyType)
                        {
                            if (data.OutputValue is string)
                            {
                                TimeSpan ts = TimeSpan.Parse(data.OutputValue.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                                prop.SetValue(item, ts, null);
                            }
                            else if (data.OutputValue is long)
                            {
                                TimeSpan ts = new TimeSpan((long)data.OutputValue);
                                prop.SetValue(item, ts, null);
                            }
                        }
                        else if (typeof(string) == propertyType && data.OutputValue is byte[])
                        {
                            byte[] b = data.OutputValue as byte[];
                            // Turns bytes into hex without separators, so { 0x0A, 0xFF } is stored
                            // as "0AFF".
                            string s = BitConverter.ToString(b).Replace("-", "");
                            prop.SetValue(item, s, null);
                        }
                        else if (typeof(string) == propertyType && data.OutputValue is ReportImageData)
                        {
                            // Image columns are typed as string by GetColumnPropertyType, so only
                            // the image URL is stored.
                            prop.SetValue(item, ((ReportImageData)data.OutputValue).ImageUrl, null);
                        }
                        else
                        {
                            // Uses the current culture because the provider is null. If this
                            // conversion fails, the exception is not caught by the sibling catch
                            // below and goes to the caller.
                            prop.SetValue(item, Convert.ChangeType(data.OutputValue, propertyType, null), null);
                        }
                    }
                    catch (InvalidCastException)
                    {
                        // Convert.ChangeType cannot target Nullable<T> itself, so nullable
                        // properties are converted to their underlying type.
                        if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                        {
                            prop.SetValue(item, Convert.ChangeType(data.OutputValue, Nullable.GetUnderlyingType(prop.PropertyType), null), null);
                        }
                        else
                        {
                            prop.SetValue(item, Convert.ChangeType(data.OutputValue, prop.PropertyType, null), null);
                        }
                    }
                }
            }

            var entityActions = objectType.GetProperty("EntityActions");
            if (entityActions != null)
            {
                entityActions.SetValue(item, row.EntityActions, null);
            }

            var previewText = objectType.GetProperty("PreviewText");
            if (previewText != null)
            {
                previewText.SetValue(item, row.PreviewText, null);
            }

            // copy cell colors so that the editor knows we're about to use them.
            if (cellToColorMap != null)
            {
                // A null CellColors counts as empty. Each OutputValue must be a ReportColors or
                // null, and any other type throws on the cast. Only the non-null color channels
                // are converted. A repeated cell name overwrites the earlier entry, and cells
                // missing from this row keep whatever entries they already had.
                foreach (DataPair data in row.CellColors ?? new DataPair[] { })
                {
                    var cc = (ReportColors)data.OutputValue;
                    if (cc != null)
                    {
                        var brushes = new ReportElementBrushes();
                        if (cc.Foreground != null) brushes.Foreground = DesignerColorUtilities.ConvertToBrush(cc.Foreground);
                        if (cc.SelectedForeground != null) brushes.SelectedForeground = DesignerColorUtilities.ConvertToBrush(cc.SelectedForeground);
                        if (cc.Background != null) brushes.Background = DesignerColorUtilities.ConvertToBrush(cc.Background);
                        if (cc.SelectedBackground != null) brushes.SelectedBackground = DesignerColorUtilities.ConvertToBrush(cc.SelectedBackground);
                        cellToColorMap[data.Name] = brushes;
                    }
                }
            }

            var brushesProperty = objectType.GetProperty("Brushes");
            if (brushesProperty != null)
            {
                // The Brushes object is read back from the item and must not be null. Each of its
                // four channels takes the row color when it is set and otherwise takes
                // ReportRowItem.ElementDefaultBrushes. So on Update, a row without colors resets
                // the brushes to the defaults instead of keeping the previous ones.
                ReportElementBrushes designerBrush = (ReportElementBrushes)brushesProperty.GetValue(item, null);
                var defaultBrush = ReportRowItem.ElementDefaultBrushes;

                if (row.RowColors != null && row.RowColors.Foreground != null)
                {
                    designerBrush.Foreground = DesignerColorUtilities.ConvertToBrush(row.RowColors.Foreground);
                }
                else
                    designerBrush.Foreground = defaultBrush.Foreground;

                if (row.RowColors != null && row.RowColors.SelectedForeground != null)
                {
                    designerBrush.SelectedForeground = DesignerColorUtilities.ConvertToBrush(row.RowColors.SelectedForeground);
                }
                else
                    designerBrush.SelectedForeground = defaultBrush.SelectedForeground;

                if (row.RowColors != null && row.RowColors.Background != null)
                {
                    designerBrush.Background = DesignerColorUtilities.ConvertToBrush(row.RowColors.Background);
                }
                else
                    designerBrush.Background = defaultBrush.Background;

                if (row.RowColors != null && row.RowColors.SelectedBackground != null)
                {
                    designerBrush.SelectedBackground = DesignerColorUtilities.ConvertToBrush(row.RowColors.SelectedBackground);
                }
                else
                    designerBrush.SelectedBackground = defaultBrush.SelectedBackground;

                // The brush object is assigned back through the setter after all four channels
                // have been changed.
                brushesProperty.SetValue(item, designerBrush, new object[] { });
            }

            var selectionParametersProperty = objectType.GetProperty("SelectionParameters");
            if (selectionParametersProperty != null)
            {
                selectionParametersProperty.SetValue(item, row.SelectionParameters, new object[] { });
            }

            var rowIdProperty = objectType.GetProperty("RowId");
            if (rowIdProperty != null)
            {
                rowIdProperty.SetValue(item, row.RowId, new object[] { });
            }
        }

        /// <summary>
        /// Holds only the field name and type name of each column. Type generation and the cache
        /// key depend on these two values alone.
        /// </summary>
        private class ColumnTypeBuilderInfo
        {
            public String FieldName { get; set; }
            public String FullTypeName { get; set; }
        }

        /// <summary>
        /// This class holds a dynamic module reference and builds columns into that module.
        /// This module doesn't actually contain any types until a report is constructed, but 
        /// it still can serve as a source of types. It should only build unique types wrt a certain
        /// hash code.
        /// </summary>
        private class TypeBuilderRepository
        {
            private ModuleBuilder moduleBuilder;
            /// <summary>
            /// Public so that binding and reflection can see the generated classes.
            /// </summary>
            private TypeAttributes flags = TypeAttributes.Public | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit;
            /// <summary>
            /// Keyed by the canonical column string built in GetType. Entries are never removed, so
            /// each distinct column set produces at most one class per repository.
            /// </summary>
            private Dictionary<string, Type> typesByColumns = new Dictionary<string, Type>();

            public TypeBuilderRepository()
            {
                var asmName = new AssemblyName(GENERATED_ASSEMBLY_NAME);
                // Run-only access keeps the assembly in memory without saving it. An existing
                // module of that name is reused; otherwise a new one is defined.
                var asmBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(asmName, AssemblyBuilderAccess.Run);
                this.moduleBuilder = asmBuilder.GetDynamicModule(GENERATED_MODULE_NAME);
                if (moduleBuilder == null)
                    this.moduleBuilder = asmBuilder.DefineDynamicModule(GENERATED_MODULE_NAME);
            }

            public Type GetType(ReportColumnInfo[] columns)
            {
                // Copies the columns first, so later changes to the ReportColumnInfo objects
                // cannot affect the class or the key.
                var columnInfoArray = columns.Select(item => new ColumnTypeBuilderInfo() { FieldName = item.FieldName, FullTypeName = item.FullTypeName }).ToArray();
                
                // Use a hash code to test for module uniqueness wrt those ColumnInfos.
                //
                int hashCode = 0;
                // XOR makes the name independent of column order: columns A,B and B,A map to one
                // type. Rows are filled by property name, so order does not matter to them.
                // GenerateType repeats this formula. Types are looked up by the full column set,
                // so column sets that share a hash still get their own types.
                foreach (var item in columnInfoArray)
                    hashCode = hashCode ^ item.FieldName.GetHashCode() ^ item.FullTypeName.GetHashCode();

                // Each part is written as "<length>:<FieldName><length>:<FullTypeName>", and the
                // parts are sorted ordinally and joined. Example: (Name, System.String) and (Age,
                // System.Int32) give "3:Age12:System.Int32" followed by "4:Name13:System.String",
                // whatever order the columns came in. The length prefixes keep boundaries
                // unambiguous, so "ab"+"c" and "a"+"bc" give different keys.
                string key = String.Concat(columnInfoArray.Select(item => item.FieldName.Length + ":" + item.FieldName + item.FullTypeName.Length + ":" + item.FullTypeName).OrderBy(s => s, StringComparer.Ordinal));
                Type t;
                // On a miss the class is emitted once and stored, and later calls with the same
                // column set get the same Type back.
                if (!typesByColumns.TryGetValue(key, out t))
                {
                    // Prepare to generate the type:

                    t = GenerateType(columnInfoArray);
                    typesByColumns[key] = t;
                }
                return t;
            }

            private Type GenerateType(ColumnTypeBuilderInfo[] infos)
            {
                int hashCode = 0;
                foreach (var item in infos)
                    hashCode = hashCode ^ item.FieldName.GetHashCode() ^ item.FullTypeName.GetHashCode();

                // Different column sets can XOR to the same hash, so the loop adds a counter until
                // the name is free. If GeneratedReportRow_42 exists, the next try is
                // GeneratedReportRow_42_1, then GeneratedReportRow_42_2.
                string typeName = String.Format("{0}_{1}", GENERATED_TYPE_NAME_PREFIX, hashCode);
                int suffix = 0;
                while (moduleBuilder.GetType(typeName) != null)
                    typeName = String.Format("{0}_{1}_{2}", GENERATED_TYPE_NAME_PREFIX, hashCode, ++suffix);
                // Deriving from ReportRowItem gives each generated row the
                // OnPropertyChanged(string) method that the emitted setters call.
                TypeBuilder typeBuilder = moduleBuilder.DefineType(typeName, flags, typeof(ReportRowItem));
                foreach (var item in infos)
                {
                    Type propertyType = GetColumnPropertyType( item.FullTypeName );
                    BuildProperty(typeBuilder, item.FieldName, propertyType);
                }

                // After CreateType no members can be added. Later lookups by the same column set
                // return this type.
                return typeBuilder.CreateType();
            }

            /// <summary>
            /// Resolution order: Type.GetType, then TypeUtilities.FindTypeByFullName, then
            /// DynamicObject when neither finds the type. Value types are wrapped so that empty
            /// cells can hold null: "System.Int32" becomes int?, while a type that is already
            /// nullable stays as it is. ReportImageData becomes string, to match the ImageUrl
            /// branch in SetProperties.
            /// </summary>
            private static Type GetColumnPropertyType(string fullTypeName)
            {
                Type propertyType = Type.GetType(fullTypeName);
                if (propertyType == null)
                    propertyType = TypeUtilities.FindTypeByFullName(fullTypeName);
                if (propertyType == null)
                    propertyType = typeof(DynamicObject);
                if (propertyType.IsValueType && !(propertyType.IsGenericType && propertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>))))
                    propertyType = typeof(Nullable<>).MakeGenericType(new Type[] { propertyType });
                if (propertyType == typeof(ReportImageData))
                    propertyType = typeof(string);
                return propertyType;
            }

            /// <summary>
            /// Emits a plain auto-style property: a private field "_" + name, a getter that returns
            /// the field, and a setter that stores the value. For a column "Total" this gives
            /// _Total, get_Total and set_Total.
            /// </summary>
            private static void BuildProperty(TypeBuilder typeBuilder, string propertyName, Type propertyType)
            {
                var parentType = typeof(ReportRowItem).GetType();
                var callingMethodInfo = parentType.GetMethod("OnPropertyChanged");

                FieldBuilder fieldBuilder = typeBuilder.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
                PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(propertyName, PropertyAttributes.SpecialName, propertyType, null);

                // Define the "get" accessor method. 
                MethodBuilder getterBuilder = typeBuilder.DefineMethod("get_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, propertyType, Type.EmptyTypes);
                ILGenerator getIl = getterBuilder.GetILGenerator();
                getIl.Emit(OpCodes.Ldarg_0);
                getIl.Emit(OpCodes.Ldfld, fieldBuilder);
                getIl.Emit(OpCodes.Ret);

                // Define the "set" accessor method. 
                MethodBuilder setterBuilder = typeBuilder.DefineMethod("set_" + propertyName, MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, null, new Type[] { propertyType });
                ILGenerator setIl = setterBuilder.GetILGenerator();
                setIl.Emit(OpCodes.Ldarg_0);
                setIl.Emit(OpCodes.Ldarg_1);
                setIl.Emit(OpCodes.Stfld, fieldBuilder);
                // After the store, the setter calls ReportRowItem.OnPropertyChanged with the
                // property name as a literal. There is no equality check, so every set raises the
                // notification, even when the value has not changed.
                setIl.Emit(OpCodes.Ldarg_0);
                setIl.Emit(OpCodes.Ldstr, propertyName);
                setIl.Emit(OpCodes.Call, typeof(ReportRowItem).GetMethod("OnPropertyChanged", new Type[] { typeof(string) }));
                setIl.Emit(OpCodes.Ret);

                propertyBuilder.SetGetMethod(getterBuilder);
                propertyBuilder.SetSetMethod(setterBuilder);
            }
        }
    }
}
