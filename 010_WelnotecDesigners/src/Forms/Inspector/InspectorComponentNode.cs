/*
 * Tree node for a single form component in the inspector, with no child nodes of its own. The
 * constructor subscribes to the component's PropertyChanged, and a rename then raises a Label
 * change so the tree can refresh the text. Dispose, or the finalizer, removes that subscription.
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
    public sealed partial class InspectorComponentNode : SilverNodeModelBase<DummyTreeModel>, ISilverComponentNode, IDisposable
    {
        private ISilverFormComponent component;

        public InspectorComponentNode(ISilverFormComponent component)
            : base(new DummyTreeModel())
        {
            this.component = component;

            if (component != null)
            {
                component.PropertyChanged += OnComponentPropertyChanged;
            }
        }

        public ISilverFormComponent Component
        {
            get { return component; }
        }

        /// <summary>
        /// Shows the component name followed by its runtime type name in brackets, for example
        /// "name1 [TypeName]".
        /// </summary>
        public override string Label
        {
            get { return String.Format("{0} [{1}]", component.ComponentName, component.GetType().Name); }
        }

        /// <summary>
        /// Only ComponentName affects the label; other property changes are ignored.
        /// </summary>
        private void OnComponentPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ComponentName") OnPropertyChanged("Label");
        }

        /// <summary>
        /// Unsubscribes whether called from Dispose or from the finalizer, since the flag is not
        /// checked.
        /// </summary>
        private void Dispose(Boolean isDisposing)
        {
            if (Component != null)
            {
                Component.PropertyChanged -= OnComponentPropertyChanged;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~InspectorComponentNode()
        {
            Dispose(false);
        }
    }
}
