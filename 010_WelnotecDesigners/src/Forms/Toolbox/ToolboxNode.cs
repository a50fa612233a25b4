/*
 * A leaf toolbox entry that builds a form element when placed on a design surface. CreateElement
 * either creates an instance of a type found by its full class name, or deserializes stored data
 * and gives every component in the result a fresh component id. Results that are configurable
 * components are then configured with the entry's configuration data. The displayed Label adds the
 * node path in brackets, and the ElementType constructor picks a themed icon on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Form;
using Welnotec.Designers.Flows.Executioner;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Contexts;
using System.Windows;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Utilities;


using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Themes;

namespace Welnotec.Designers.Forms.Toolbox
{
    public sealed class ToolboxNode : SilverNodeModelBase<DummyTreeModel>, ISilverFormToolboxNode
    {
        string className;
        string description;
        string registrationId;
        byte[] data;
        FormToolboxInformation info;
        string nodePath;

        public ToolboxNode(string registrationId, string className, byte[] data, string label, string description, ElementType elementType)
            : this(registrationId, className, data, label, description)
        {
            // When the node is built on the UI thread the icon is set directly; otherwise the
            // setter is sent to the UI thread through SilverDispatcher.Send.
            if (SilverDispatcher.IsOnUIThread)
            {
                SetImageUriByElementType(elementType);
            }
            else
            {
                SilverDispatcher.Send<ElementType>(SetImageUriByElementType, elementType);
            }
        }
        private ToolboxNode(string registrationId, string className, byte[] data, string label, string description) 
            : base(new DummyTreeModel())
        {
            this.registrationId = registrationId;
            this.className = className;
            this.data = data;
            this.Label = label;
            this.description = description;
        }

        /// <summary>
        /// Nodes built from service information always have an empty description. The info is kept
        /// so CreateElement can read its ConfigurationData, and NodePath is left for the caller to
        /// set.
        /// </summary>
        public ToolboxNode(FormToolboxInformation info)
            : this(info.RegistrationId, info.ClassName, info.Data, info.Label, string.Empty)
        {
            this.info = info;
        }

        #region TreeNodeBase Members

        public override string Label
        {
            get
            {
                // With a base label "Button" and NodePath "Inputs/Basic", this gives "Button
                // [Inputs/Basic]". Without a path, the base label is still followed by a trailing
                // space.
                return base.Label + " " + (string.IsNullOrEmpty(NodePath) ? string.Empty : "[" + NodePath + "]");
            }
            protected set
            {
                base.Label = value;
            }
        }

        #endregion

        #region IFormToolboxNode Members

        public string RegistrationId
        {
            get { return registrationId; }
        }

        public string ClassName
        {
            get { return className; }
        }

        public byte[] Data
        {
            get { return data; }
        }
        public string Description
        {
            get { return description; }
        }

        public string NodePath { get {return nodePath; } set { nodePath = value;} }


        public FrameworkElement  CreateElement(ISilverContext context)
        {
            FrameworkElement result = null;
            // A class name takes precedence over serialized data when an entry has both.
            if (!string.IsNullOrEmpty(className))
            {
                Type t = TypeUtilities.FindTypeByFullName(className);
                // An unknown type is logged and null is returned right away, which skips
                // configuration.
                if (t == null)
                {
                    Log log = new Log("ToolboxNode.CreateElement");
                    log.LogError(null, string.Format("type '{0}' was not found", className));
                    return null;
                }
                // The type must have a public parameterless constructor or Activator throws. A
                // type that is not a FrameworkElement yields null.
                result = Activator.CreateInstance(t) as FrameworkElement;
            }
            else if (data != null && data.Length > 0)
            {
                result = ObjectGraphSerializer.Deserialize(data) as FrameworkElement;
                // A breadth-first walk through the deserialized component tree resets the id of
                // every component, so the new copy does not keep the ids stored in the data.
                Queue<ISilverFormComponent> queue = new Queue<ISilverFormComponent>();
                if (result is ISilverFormComponent)
                    queue.Enqueue(result as ISilverFormComponent);
                while (queue.Count > 0)
                {
                    ISilverFormComponent cur = queue.Dequeue();
                    if (cur is SilverFormComponentBase)
                        (cur as SilverFormComponentBase).ResetComponentId();
                    if (cur is ISilverFormContainer)
                    {
                        // A null Children collection is treated as empty, and null children are
                        // skipped.
                        foreach (ISilverFormComponent child in (cur as ISilverFormContainer).Children ?? new ISilverFormComponent[0])
                        {
                            if (child != null)
                                queue.Enqueue(child);
                        }
                    }
                }
            }

            // If neither a class name nor data is present, result is null and this check is
            // skipped.
            if (result is NorbeTix.UI.Core.IConfigurableComponent)
            {
                NorbeTix.UI.Core.IConfigurableComponent cfgCmp = (NorbeTix.UI.Core.IConfigurableComponent)result;
                // Nodes built without info, or info without configuration data, are configured
                // with an empty dictionary.
                cfgCmp.Configure(context, ((info == null ? null : info.ConfigurationData) ?? new DataPair[0]).ToDictionary());
            }
            return result;
        }

        #endregion

        private void SetImageUriByElementType(ElementType elementType)
        { 
             // The name of the enum member is used as the theme image key.
             this.ImageURI = ThemeManager.Instance.GetThemedImageByKey(Enum.GetName(typeof(ElementType), elementType));
        }
    }
}
