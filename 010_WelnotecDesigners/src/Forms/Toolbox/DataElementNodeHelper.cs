using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using DecisionsFramework.Design.Flow.Mapping;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Tree;
using Welnotec.Components;

namespace Welnotec.Designers.Forms.Toolbox
{
    /// <summary>
    /// Builds the toolbox entries of one data element of the form data tree: components that
    /// show or enter that data, created with their DataName set to the element's path.
    /// </summary>
    internal static class DataElementNodeHelper
    {
        public static ISilverNodeModel[] CreateNodes(SilverFormSurfaceBase surface, string dataPath, DataDescription data)
        {
            if (data == null || string.IsNullOrWhiteSpace(dataPath))
                return new ISilverNodeModel[0];

            Type type = data.Type == null ? null : data.Type.GetNativeType();
            List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();
            nodes.Add(new DataElementNode("Label", typeof(SilverLabel), dataPath));
            if (!data.IsList)
            {
                if (type == typeof(bool) || type == typeof(bool?))
                    nodes.Add(new DataElementNode("Check Box", typeof(SilverCheckBox), dataPath));
                else if (type == typeof(DateTime) || type == typeof(DateTime?))
                    nodes.Add(new DataElementNode("Date Picker", typeof(SilverDatePicker), dataPath));
                else if (type == null || type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
                    nodes.Add(new DataElementNode("Text Box", typeof(SilverMaskedTextBox), dataPath));
            }
            return nodes.ToArray();
        }

        /// <summary>
        /// A toolbox leaf that creates a component bound to a data path.
        /// </summary>
        private sealed class DataElementNode : SilverNodeModelBase<DummyTreeModel>, ISilverFormToolboxNode
        {
            private readonly Type componentType;
            private readonly string dataPath;

            public DataElementNode(string label, Type componentType, string dataPath)
                : base(new DummyTreeModel())
            {
                this.Label = label;
                this.componentType = componentType;
                this.dataPath = dataPath;
            }

            public string ClassName
            {
                get { return componentType.FullName; }
            }

            public FrameworkElement CreateElement(ISilverContext context)
            {
                FrameworkElement element = Activator.CreateInstance(componentType) as FrameworkElement;
                PropertyInfo dataName = componentType.GetProperty("DataName", BindingFlags.Public | BindingFlags.Instance);
                // A label shows its DataName only with "Text from Data Name" on.
                if (element is SilverLabel)
                    ((SilverLabel)element).DataNameRequired = true;
                if (element != null && dataName != null && dataName.CanWrite)
                    dataName.SetValue(element, dataPath, null);
                return element;
            }
        }
    }
}
