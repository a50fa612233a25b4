/*
 * Abstract grid that keeps views for the ActionModel children of an ActionsModel. Initialize must
 * be called with a non-null model. It stores the model, subscribes to its PropertyChanged,
 * ItemAdded and ItemRemoved events, then replays the add hook for each existing action child, so
 * subclasses see current items as well as later ones. Add and remove events from other
 * collections, or for items that are not actions, are filtered out before they reach the abstract
 * hooks. IsVisible combines the model's state and is re-announced on initialization and whenever
 * HasActions changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers
{
    public abstract class ActionsContainerBase : Grid, INotifyPropertyChanged
    {
        #region Model

        private ActionsModel model;
        protected ActionsModel Model
        {
            get { return model; }
            private set { model = value; }
        }

        #endregion

        protected abstract void OnModelItemAdded(ActionModel actionModel);
        protected abstract void OnModelItemRemoved(ActionModel actionModel);

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #region IActionsContainerView Members

        internal virtual void Initialize(ActionsModel model)
        {
            // A null model throws ArgumentNullException before any state changes.
            if (model == null) throw new ArgumentNullException("model");
            this.Model = model;
            this.Model.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
            this.Model.ItemAdded += OnModelItemAdded;
            this.Model.ItemRemoved += OnModelItemRemoved;
            // Only existing ActionModel children are replayed; other child types are skipped, just
            // as in the event filter.
            foreach (ActionModel actionModel in this.Model.Children.OfType<ActionModel>())
                this.OnModelItemAdded(actionModel);
            this.OnPropertyChanged("IsVisible");

        }

        #endregion

        private void OnModelItemAdded(IRuleCollection collection, IRuleItem item)
        {
            // The handler can be called for another collection, so such events are dropped here.
            if (collection != this.Model) return;
            if (!(item is ActionModel)) return;
            this.OnModelItemAdded((ActionModel)item);
        }

        private void OnModelItemRemoved(IRuleCollection collection, IRuleItem item)
        {
            if (collection != this.Model) return;
            if (!(item is ActionModel)) return;
            this.OnModelItemRemoved((ActionModel)item);
        }

        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasActions")
            {
                this.OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// False until Initialize has run, and false in debug mode even when actions exist.
        /// </summary>
        public bool IsVisible { get { return this.Model != null && this.Model.HasActions && !this.Model.IsInDebugMode; } }
    }
}
