// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the operations of a context
// provider beyond reading and writing values: the whole editor configuration of a property, and editing a
// list property (add an item and get its context, remove, move up or down). Providers that support them
// implement IEditableContextProvider; called on any other provider they throw NotSupportedException.
using System;
using System.Collections.Generic;

namespace DecisionsFramework.Design.Properties
{
    public partial interface IEditableContextProvider
    {
        IDictionary<string, object> GetEditorConfiguration(string[] path);
        IContextProvider AddValueAndCreateContext(string[] path, string itemType);
        void RemoveValue(string[] path, int index);
        void MoveValueUp(string[] path, int index);
        void MoveValueDown(string[] path, int index);
    }

    public static partial class ContextProviderExtenders
    {
        /// <summary>All the settings the property's editor is given, by name (null when there are none).</summary>
        public static IDictionary<string, object> GetEditorConfigurationValue(this IContextProvider provider, string[] path)
        {
            return Editable(provider).GetEditorConfiguration(path);
        }

        public static void RemoveValue(this IContextProvider provider, string[] path, int index)
        {
            Editable(provider).RemoveValue(path, index);
        }

        public static void MoveValueUp(this IContextProvider provider, string[] path, int index)
        {
            Editable(provider).MoveValueUp(path, index);
        }

        public static void MoveValueDown(this IContextProvider provider, string[] path, int index)
        {
            Editable(provider).MoveValueDown(path, index);
        }

        internal static IEditableContextProvider Editable(IContextProvider provider)
        {
            if (provider == null) throw new ArgumentNullException("provider");
            IEditableContextProvider editable = provider as IEditableContextProvider;
            if (editable == null)
                throw new NotSupportedException(provider.GetType().Name + " does not support this operation.");
            return editable;
        }
    }
}
