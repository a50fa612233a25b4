// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the context provider of a
// local object. Its properties marked [PropertyClassification] become property nodes under category nodes
// named by the attribute's categories ([CategoryClassification] on the class orders them); [PropertyHidden],
// [PropertyHiddenByValue] and [BooleanPropertyHidden] keep a property out while they apply. Values are read
// and written through reflection (enums by name); a write that shows or hides other properties raises
// NodeAdded/NodeRemoved. Each property node names its editor and hands on its editor data (PropertyEditorNames);
// a list property's node holds its item labels, raised again when an item's context changes. A change the
// object itself tells of (INotifyPropertyChanged, as a rule filling its inputs on a worker) raises NodeChanged too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DecisionsFramework.Design.Properties
{
    public partial class ReflectionContextProvider : IContextProvider, IEditableContextProvider
    {
        private Dictionary<string, string[]> visiblePaths;
        /// <summary>The property SetValue is writing: its change is raised once, by SetValue.</summary>
        private string setting;

        public ReflectionContextProvider(object target)
        {
            Target = target;
            visiblePaths = BuildVisiblePaths();
            if (target is INotifyPropertyChanged)
                Listen((INotifyPropertyChanged)target, new WeakReference<ReflectionContextProvider>(this));
        }

        /// <summary>The target holds the provider weakly: a provider no longer used stops listening.</summary>
        private static void Listen(INotifyPropertyChanged target, WeakReference<ReflectionContextProvider> provider)
        {
            PropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                ReflectionContextProvider live;
                if (provider.TryGetTarget(out live))
                    live.OnTargetPropertyChanged(sender, e);
                else
                    target.PropertyChanged -= handler;
            };
            target.PropertyChanged += handler;
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string[] path;
            if (e.PropertyName != null && e.PropertyName != setting && visiblePaths.TryGetValue(e.PropertyName, out path))
                OnNodeChanged(ContextProviderEventType.NodeChanged, path, CreatePropertyNode(GetProperty(path)));
        }

        public object Target { get; private set; }

        /// <summary>Null: this context lives only on the client.</summary>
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

        public ContextNode[] GetRootNodes()
        {
            return GetChildrenNodes(new string[0]);
        }

        public ContextNode[] GetChildrenNodes(string[] path)
        {
            path = path ?? new string[0];
            var nodes = new List<ContextNode>();
            foreach (string[] full in visiblePaths.Values)
            {
                if (full.Length <= path.Length || !StartsWith(full, path)) continue;
                string name = full[path.Length];
                if (nodes.Any(n => n.Name == name)) continue;
                nodes.Add(full.Length == path.Length + 1
                    ? (ContextNode)CreatePropertyNode(GetProperty(full))
                    : new ContextCategoryNode { Name = name, DisplayName = name, Index = GetCategoryIndex(full.Take(path.Length + 1).ToArray()) });
            }
            // In the order the classifications give (properties by Order, categories by Index).
            return nodes.OrderBy(n => n is ContextPropertyNode ? ((ContextPropertyNode)n).Order : n.Index).ToArray();
        }

        /// <summary>An enum value (or list of them) is handed out by name (the drop-down or check list of names edits it).</summary>
        public object GetValue(string[] path)
        {
            object value = GetProperty(path).GetValue(Target, null);
            if (value is Array && value.GetType().GetElementType().IsEnum)
                return ((Array)value).Cast<object>().Select(v => v.ToString()).ToArray();
            return value is Enum ? value.ToString() : value;
        }

        public void SetValue(string[] path, object value)
        {
            PropertyInfo property = GetProperty(path);
            Type enumType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value is string && enumType.IsEnum) value = Enum.Parse(enumType, (string)value);
            Type itemType = property.PropertyType.GetElementType();
            if (value is string[] && itemType != null && itemType.IsEnum)
            {
                string[] names = (string[])value;
                Array values = Array.CreateInstance(itemType, names.Length);
                for (int i = 0; i < names.Length; i++) values.SetValue(Enum.Parse(itemType, names[i]), i);
                value = values;
            }
            setting = property.Name;
            try { property.SetValue(Target, value, null); }
            finally { setting = null; }
            Refresh(path);
        }

        /// <summary>The issues of the property: its rules ([RequiredProperty], ...) and those the object reports itself.</summary>
        public ValidationIssue[] GetInvalidReasons(string[] path)
        {
            if (Target == null || path == null || path.Length == 0) return new ValidationIssue[0];
            string name = path[path.Length - 1];
            return ValidationEngine.RunRulesOnObject(Target).Where(i => i.PropertyName == name).ToArray();
        }

        public object GetEditorConfigurationValue(string[] path, string key)
        {
            Dictionary<string, object> data = PropertyEditorNames.DataOf(Target, GetProperty(path));
            object value;
            return data != null && data.TryGetValue(key, out value) ? value : null;
        }

        public IDictionary<string, object> GetEditorConfiguration(string[] path)
        {
            return PropertyEditorNames.DataOf(Target, GetProperty(path));
        }

        /// <summary>
        /// Adds a new instance of <paramref name="itemType"/> (or of the list's element type when it is null)
        /// to the list or array at <paramref name="path"/>.
        /// </summary>
        public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
        {
            PropertyInfo property = GetProperty(path);
            Type type = string.IsNullOrEmpty(itemType) ? ElementType(property.PropertyType) : DecisionsFramework.Utilities.TypeUtilities.FindTypeByFullName(itemType);
            if (type == null) throw new ArgumentException("Unknown item type " + itemType, "itemType");
            object item = Activator.CreateInstance(type);
            List<object> items = ReadList(property);
            items.Add(item);
            WriteList(property, items, path);
            return CreateItemContext(item, path);
        }

        /// <summary>The context of one item of the list at <paramref name="path"/>: a change in it relabels the list.</summary>
        private IContextProvider CreateItemContext(object item, string[] path)
        {
            var context = new ReflectionContextProvider(item);
            context.NodeChanged += (sender, args) => OnNodeChanged(ContextProviderEventType.NodeChanged, path, CreatePropertyNode(GetProperty(path)));
            return context;
        }

        public void RemoveValue(string[] path, int index)
        {
            PropertyInfo property = GetProperty(path);
            List<object> items = ReadList(property);
            items.RemoveAt(index);
            WriteList(property, items, path);
        }

        public void MoveValueUp(string[] path, int index)
        {
            Swap(path, index, index - 1);
        }

        public void MoveValueDown(string[] path, int index)
        {
            Swap(path, index, index + 1);
        }

        private void Swap(string[] path, int index, int other)
        {
            PropertyInfo property = GetProperty(path);
            List<object> items = ReadList(property);
            if (index < 0 || other < 0 || index >= items.Count || other >= items.Count) return;
            object item = items[index];
            items[index] = items[other];
            items[other] = item;
            WriteList(property, items, path);
        }

        private List<object> ReadList(PropertyInfo property)
        {
            var list = new List<object>();
            IEnumerable values = property.GetValue(Target, null) as IEnumerable;
            if (values != null)
                foreach (object value in values) list.Add(value);
            return list;
        }

        /// <summary>Stores the items back: a new array for an array property, else into the (new or existing) list.</summary>
        private void WriteList(PropertyInfo property, List<object> items, string[] path)
        {
            Type type = property.PropertyType;
            object value;
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                value = array;
            }
            else
            {
                IList list = (property.GetValue(Target, null) as IList) ?? (IList)Activator.CreateInstance(type);
                list.Clear();
                foreach (object item in items) list.Add(item);
                value = list;
            }
            SetValue(path, value);
        }

        private static Type ElementType(Type listType)
        {
            if (listType.IsArray) return listType.GetElementType();
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        }

        public T GetEditorConfigurationValue<T>(string[] path, string key)
        {
            object value = GetEditorConfigurationValue(path, key);
            return value is T ? (T)value : default(T);
        }

        public IContextProvider CreateContextForProperty(string[] path)
        {
            return new ReflectionContextProvider(GetValue(path));
        }

        public IContextProvider CreateContextForProperty(string[] path, int index)
        {
            return CreateItemContext(((IList)GetValue(path))[index], path);
        }

        public void Submit()
        {
            ContextProviderSubmitHandler handler = BeforeSubmit;
            if (handler != null) handler(this);
        }

        private PropertyInfo GetProperty(string[] path)
        {
            if (Target == null || path == null || path.Length == 0)
                throw new ArgumentException("No property at this path.", "path");
            string name = path[path.Length - 1];
            PropertyInfo property = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
                throw new ArgumentException(string.Format("{0} has no property {1}.", Target.GetType().Name, name), "path");
            return property;
        }

        /// <summary>
        /// A list (any enumerable but a string or a byte array, which is file content) gets a list node that holds
        /// the label (ToString) of each item, which the array editors show.
        /// </summary>
        private ContextPropertyNode CreatePropertyNode(PropertyInfo property)
        {
            var classification = (PropertyClassificationAttribute)Attribute.GetCustomAttribute(property, typeof(PropertyClassificationAttribute));
            Type type = property.PropertyType;
            ContextPropertyNode node = type != typeof(string) && type != typeof(byte[]) && typeof(IEnumerable).IsAssignableFrom(type)
                ? new ContextListPropertyNode { ItemLabels = ReadList(property).Select(item => item == null ? string.Empty : item.ToString()).ToArray() }
                : new ContextPropertyNode();
            node.Name = property.Name;
            node.DisplayName = classification.DisplayName ?? property.Name;
            node.Order = classification.Order;
            node.EditorClassName = PropertyEditorNames.Of(property);
            return node;
        }

        private int GetCategoryIndex(string[] categoryPath)
        {
            foreach (CategoryClassificationAttribute category in Attribute.GetCustomAttributes(Target.GetType(), typeof(CategoryClassificationAttribute)))
                if (category.CategoryPath.SequenceEqual(categoryPath))
                    return category.Order;
            return 0;
        }

        private Dictionary<string, string[]> BuildVisiblePaths()
        {
            var paths = new Dictionary<string, string[]>();
            if (Target == null) return paths;
            foreach (PropertyInfo property in Target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var classification = (PropertyClassificationAttribute)Attribute.GetCustomAttribute(property, typeof(PropertyClassificationAttribute));
                if (classification == null || IsHidden(property)) continue;
                paths[property.Name] = classification.Categories.Concat(new[] { property.Name }).ToArray();
            }
            return paths;
        }

        private bool IsHidden(PropertyInfo property)
        {
            if (Attribute.IsDefined(property, typeof(PropertyHiddenAttribute))) return true;
            foreach (BooleanPropertyHiddenAttribute hidden in Attribute.GetCustomAttributes(property, typeof(BooleanPropertyHiddenAttribute)))
                if (ReadOther(hidden.PropertyName) is bool && (bool)ReadOther(hidden.PropertyName) == hidden.HideWhenValue) return true;
            foreach (PropertyHiddenByValueAttribute hidden in Attribute.GetCustomAttributes(property, typeof(PropertyHiddenByValueAttribute)))
                if (object.Equals(ReadOther(hidden.PropertyName), hidden.Value) == hidden.HiddenWhenEqual) return true;
            foreach (PropertyHiddenByValueComparableAttribute hidden in Attribute.GetCustomAttributes(property, typeof(PropertyHiddenByValueComparableAttribute)))
                if (object.Equals(ReadOther(hidden.PropertyName), hidden.Value)) return true;
            return false;
        }

        private object ReadOther(string name)
        {
            PropertyInfo other = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            return other == null ? null : other.GetValue(Target, null);
        }

        private void Refresh(string[] changedPath)
        {
            Dictionary<string, string[]> old = visiblePaths;
            visiblePaths = BuildVisiblePaths();
            foreach (var removed in old.Where(p => !visiblePaths.ContainsKey(p.Key)))
                OnNodeChanged(ContextProviderEventType.NodeRemoved, removed.Value, new ContextPropertyNode { Name = removed.Key, DisplayName = removed.Key });
            foreach (var added in visiblePaths.Where(p => !old.ContainsKey(p.Key)))
                OnNodeChanged(ContextProviderEventType.NodeAdded, added.Value, CreatePropertyNode(GetProperty(added.Value)));
            string[] current;
            if (visiblePaths.TryGetValue(changedPath[changedPath.Length - 1], out current))
                OnNodeChanged(ContextProviderEventType.NodeChanged, current, CreatePropertyNode(GetProperty(current)));
        }

        private void OnNodeChanged(ContextProviderEventType type, string[] path, ContextNode node)
        {
            ContextProviderNodeChangedHandler handler = NodeChanged;
            if (handler != null) handler(this, new ContextProviderEventArgs(type, path, node));
        }

        private static bool StartsWith(string[] path, string[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
                if (path[i] != prefix[i]) return false;
            return true;
        }
    }
}
