/*
 * A process-wide registry that maps an element type, optionally narrowed by a sub-element type, to
 * a designer handler type. GetHandler creates a new handler instance on each call.
 */
using System;

using System.Collections.Generic;

namespace NorbeTix.UI.Forms
{
    public static class FormDesignerHandlerRegistry
    {
        static Dictionary<string, Type> handlers;

        static FormDesignerHandlerRegistry()
        {
            handlers = new Dictionary<string, Type>();
        }

        public static void Register(string elementType, string subElementType, Type handlerType)
        {
            if (handlerType == null)
                throw new ArgumentNullException("handlerType");
            // The key is the two strings joined together; a null sub type gives the element type
            // alone, which makes that entry the fallback GetHandler tries second. A later
            // registration replaces an earlier one.
            handlers[elementType + (subElementType ?? String.Empty)] = handlerType;
        }


        public static IDesignerHandler GetHandler(string elementType, string subElementType)
        {
            Type t = null;
            string key = elementType + (subElementType ?? String.Empty);
            if (handlers.ContainsKey(key))
            {
                t = handlers[key];
            }
            else
            {
                key = elementType;
                if (handlers.ContainsKey(key))
                    t = handlers[key];
            }
            // Returns null when neither key matches, or when the registered type does not
            // implement IDesignerHandler.
            return t == null ? null : Activator.CreateInstance(t) as IDesignerHandler;
        }
    }
}
