// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the object editors offered for
// the object a context provider edits. A provider that knows them itself (e.g. one that asks the server)
// implements IObjectEditorsProvider; for a reflection provider they are the [ObjectEditor] attributes of the
// edited object's class and its base classes.
using System;
using System.Linq;

namespace DecisionsFramework.Design.Properties
{
    public interface IObjectEditorsProvider
    {
        ObjectEditorInformation GetObjectEditors();
    }

    public static class ContextProviderObjectEditors
    {
        public static ObjectEditorInformation GetObjectEditors(this IContextProvider provider)
        {
            IObjectEditorsProvider editors = provider as IObjectEditorsProvider;
            if (editors != null)
                return editors.GetObjectEditors();

            ReflectionContextProvider reflection = provider as ReflectionContextProvider;
            object target = reflection == null ? null : reflection.Target;
            if (target == null)
                return new ObjectEditorInformation { Editors = new EditorInformation[0] };

            return new ObjectEditorInformation
            {
                Editors = Attribute.GetCustomAttributes(target.GetType(), typeof(ObjectEditorAttribute), true)
                    .Cast<ObjectEditorAttribute>()
                    .Select(a => new EditorInformation { Name = a.DisplayName, EditorClassName = a.EditorClassName, EditorType = a.EditorType })
                    .ToArray()
            };
        }
    }
}
