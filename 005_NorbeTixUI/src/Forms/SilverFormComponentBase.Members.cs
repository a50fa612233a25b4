using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.ConfigurationStorage;

namespace NorbeTix.UI.Forms
{
    public abstract partial class SilverFormComponentBase : IBeforeWrite, IWritable
    {
        /// <summary>
        /// The text attributes a component draws with: the form's default font when useFormFont is
        /// set, else the component's own attributes (the default font when it has none).
        /// </summary>
        protected LabelAttributes GetLabelAttributes(bool useFormFont, LabelAttributes attributes)
        {
            if (useFormFont || attributes == null)
                return new LabelAttributes();
            return attributes;
        }

        /// <summary>
        /// Called before the component's values are written; components that keep derived values
        /// bring them up to date here.
        /// </summary>
        public virtual void BeforeWrite()
        {
        }

        /// <summary>
        /// The CSS class names offered by the components' "Css Class" pickers: every class that a
        /// component of this form already names in one of its ...CssClass properties, sorted.
        /// </summary>
        public virtual string[] CssClassList
        {
            get
            {
                HashSet<string> classes = new HashSet<string>(StringComparer.Ordinal);
                ISilverFormSurface surface = Surface;
                if (surface != null && surface.RootContainer != null)
                    CollectCssClasses(surface.RootContainer, classes);
                else
                    CollectCssClasses(this, classes);
                return classes.OrderBy(c => c, StringComparer.OrdinalIgnoreCase).ToArray();
            }
        }

        private static void CollectCssClasses(ISilverFormComponent component, HashSet<string> classes)
        {
            foreach (PropertyInfo property in component.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType != typeof(string) || !property.CanRead || property.GetIndexParameters().Length != 0
                    || !property.Name.EndsWith("CssClass", StringComparison.Ordinal))
                    continue;
                string value = property.GetValue(component, null) as string;
                if (string.IsNullOrWhiteSpace(value))
                    continue;
                foreach (string name in value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    classes.Add(name);
            }
            ISilverFormContainer container = component as ISilverFormContainer;
            if (container != null && container.Children != null)
                foreach (ISilverFormComponent child in container.Children)
                    if (child != null)
                        CollectCssClasses(child, classes);
        }
    }
}
