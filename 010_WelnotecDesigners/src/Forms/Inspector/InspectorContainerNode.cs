/*
 * Tree node for a form container in the inspector. Its child model, InspectorContainerNodeModel,
 * holds the container and builds one child node per component. The node itself listens for renames
 * so it can refresh its label. Disposing it unhooks that listener and clears the model's
 * container, which in turn disposes all child nodes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Tree;
using System.ComponentModel;

namespace Welnotec.Designers.Forms.Inspector
{
    public sealed partial class InspectorContainerNode : SilverNodeModelBase<InspectorContainerNodeModel>, ISilverComponentNode, IDisposable
    {
        public InspectorContainerNode(ISilverFormContainer container)
            : base(new InspectorContainerNodeModel(container))
        {
            if (container != null)
            {
                container.PropertyChanged += OnContainerPropertyChanged;
            }
        }

        /// <summary>
        /// The container lives only in the child model, so it is read back from there and not kept
        /// in a field.
        /// </summary>
        public ISilverFormComponent Component
        {
            get { return ((InspectorContainerNodeModel)Children).Container; }
        }

        public override string Label
        {
            get { ISilverFormComponent component = Component; return String.Format("{0} [{1}]", component.ComponentName, component.GetType().Name); }
        }

        /// <summary>
        /// Raises a Label change when the container is renamed.
        /// </summary>
        private void OnContainerPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ComponentName") OnPropertyChanged("Label");
        }

        private void Dispose(Boolean isDisposing)
        {
            if (Component != null)
            {
                Component.PropertyChanged -= OnContainerPropertyChanged;
            }

            // Setting the container to null detaches the model's events and removes and disposes
            // every child node, so disposal reaches down the whole subtree.
            Model.Container = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~InspectorContainerNode()
        {
            Dispose(false);
        }
    }
}
