// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the context provider of a dynamic
// object (an object of a user-defined type). Its fields (Data) are property nodes under one category named after the
// object's type, so each field's path is [category, field name]. Values are read from and written to the fields in
// place; a field that holds an object opens a context of its own. Each field gets the editor (and editor data) of its
// value's type, text for an empty field.
using System.Collections;
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Properties
{
    public partial class DynamicObjectContextProvider : IContextProvider, IEditableContextProvider
    {
        public DynamicObjectContextProvider(DynamicObject target)
        {
            Target = target;
        }

        public DynamicObject Target { get; private set; }

        public string ContextID
        {
            get { return null; }
        }

        public bool IsAsync
        {
            get { return false; }
        }

        public event ContextProviderNodeChangedHandler NodeChanged;
        public event ContextProviderSubmitHandler BeforeSubmit;

        private string CategoryName
        {
            get { return Target.Type != null && !string.IsNullOrEmpty(Target.Type.Name) ? Target.Type.Name : "Data"; }
        }

        private DataPair[] Fields
        {
            get { return (Target.Data ?? new DataPair[0]).Where(d => d != null).ToArray(); }
        }

        public ContextNode[] GetRootNodes()
        {
            return new ContextNode[] { new ContextCategoryNode { Name = CategoryName, DisplayName = CategoryName } };
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            if (path == null || path.Length == 0)
                return GetRootNodes();
            if (path.Length > 1)
                return new ContextNode[0];
            return Fields.Select((d, i) => (ContextNode)new ContextPropertyNode { Name = d.Name, DisplayName = d.Name, Order = i, EditorClassName = PropertyEditorNames.OfType(FieldType(d)) }).ToArray();
        }

        /// <summary>A field's type is that of its value; an empty field is edited as text.</summary>
        private static System.Type FieldType(DataPair field)
        {
            return field.OutputValue == null ? typeof(string) : field.OutputValue.GetType();
        }

        private DataPair GetField(string[] path)
        {
            string name = path == null || path.Length == 0 ? null : path[path.Length - 1];
            DataPair field = Fields.FirstOrDefault(d => d.Name == name);
            if (field == null)
                throw new System.ArgumentException("The dynamic object has no field '" + name + "'", "path");
            return field;
        }

        public object GetValue(params string[] path)
        {
            return GetField(path).OutputValue;
        }

        public void SetValue(string[] path, object value)
        {
            GetField(path).OutputValue = value;
        }

        public ValidationIssue[] GetInvalidReasons(string[] path)
        {
            return new ValidationIssue[0];
        }

        public object GetEditorConfigurationValue(string[] path, string key)
        {
            System.Collections.Generic.Dictionary<string, object> data = PropertyEditorNames.DataOfType(FieldType(GetField(path)));
            object value;
            return data != null && data.TryGetValue(key, out value) ? value : null;
        }

        public T GetEditorConfigurationValue<T>(string[] path, string key)
        {
            object value = GetEditorConfigurationValue(path, key);
            return value is T ? (T)value : default(T);
        }

        public System.Collections.Generic.IDictionary<string, object> GetEditorConfiguration(string[] path)
        {
            return PropertyEditorNames.DataOfType(FieldType(GetField(path)));
        }

        /// <summary>A field's list is not edited item by item (a row dialog shows no list fields).</summary>
        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            throw new System.NotSupportedException("DynamicObjectContextProvider does not support this operation.");
        }

        public void RemoveValue(string[] path, int index)
        {
            throw new System.NotSupportedException("DynamicObjectContextProvider does not support this operation.");
        }

        public void MoveValueUp(string[] path, int index)
        {
            throw new System.NotSupportedException("DynamicObjectContextProvider does not support this operation.");
        }

        public void MoveValueDown(string[] path, int index)
        {
            throw new System.NotSupportedException("DynamicObjectContextProvider does not support this operation.");
        }

        private static IContextProvider ContextFor(object value)
        {
            if (value == null)
                return null;
            DynamicObject dynamicObject = value as DynamicObject;
            return dynamicObject != null ? (IContextProvider)new DynamicObjectContextProvider(dynamicObject) : new ReflectionContextProvider(value);
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            return ContextFor(GetValue(path));
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            return ContextFor(((IList)GetValue(path))[index]);
        }

        public void Submit()
        {
            ContextProviderSubmitHandler handler = BeforeSubmit;
            if (handler != null) handler(this);
        }
    }
}
