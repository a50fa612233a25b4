/*
 * Acts as an in-memory clipboard of form components, one slot per designer type, held in a static
 * dictionary for the life of the process. Storing serializes the component to bytes, and fetching
 * deserializes a new object graph. The fetched tree is then walked so that `ResetComponentId` runs
 * on each component in it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.ConfigurationStorage;

namespace Welnotec.Designers.Forms
{
    static class CopyPasteProvider
    {
        static Dictionary<string,byte[]> storedData = new Dictionary<string, byte[]>();


        /// <summary>
        /// `SetStoredComponent` never stores null, so a present key means bytes are stored.
        /// </summary>
        internal static bool HasStoredComponent(string designerType)
        {
            return storedData.ContainsKey(designerType);
        }

        internal static ISilverFormComponent GetStoredComponent(string designerType)
        {
            // Also returns null when the deserialized object is not an `ISilverFormComponent`; the
            // walk below then pops only that null and skips it.
            if (!storedData.ContainsKey(designerType) || storedData[designerType] == null)
                return null;
            ISilverFormComponent component = ObjectGraphSerializer.Deserialize(storedData[designerType]) as ISilverFormComponent;
            {
                // Depth-first walk with an explicit stack; a container whose `Children` is null is
                // treated as having none.
                Stack<ISilverFormComponent> workStack = new Stack<ISilverFormComponent>();
                workStack.Push(component);
                while (workStack.Count > 0)
                {
                    ISilverFormComponent current = workStack.Pop();
                    if (current is ISilverFormContainer)
                    {
                        foreach (ISilverFormComponent child in ((ISilverFormContainer)current).Children ?? new ISilverFormContainer[] { })
                            workStack.Push(child);
                    }
                    if (current is SilverFormComponentBase)
                        ((SilverFormComponentBase)current).ResetComponentId();
                }
            }
            return component;
        }

        /// <summary>
        /// A null component clears the slot, or does nothing if the slot is empty; a non-null
        /// component replaces any earlier entry.
        /// </summary>
        internal static void SetStoredComponent(string designerType, ISilverFormComponent component)
        {
            if (component == null && storedData.ContainsKey(designerType))
                storedData.Remove(designerType);
            else if (component != null)
                storedData[designerType] = ObjectGraphSerializer.Serialize(component);
        }
    }
}
