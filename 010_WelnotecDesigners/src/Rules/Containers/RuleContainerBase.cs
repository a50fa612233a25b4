/*
 * Base for rule group views: a BracketsDecorator whose content is a stretched Grid, with the
 * grid's rows, columns and children exposed directly. Initialize binds the view to a group model.
 * It replays the model's existing children through the abstract add and remove hooks. It then
 * subscribes to the model's ItemAdded, ItemRemoved and PropertyChanged events, so later changes
 * reach the same hooks. Subclasses raise PropertyChanged through OnPropertyChanged for their own
 * derived properties.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Welnotec.Designers.Rules.Models;
using System.ComponentModel;

namespace Welnotec.Designers.Rules.Containers {
	public abstract class RuleContainerBase<ModelType> : BracketsDecorator, INotifyPropertyChanged where ModelType : class, IRuleGroup {
		Grid grid = null;
		public RuleContainerBase(Boolean createGrid = true) {
			grid = new Grid();
			grid.HorizontalAlignment = HorizontalAlignment.Stretch;
			grid.VerticalAlignment = VerticalAlignment.Stretch;
			HorizontalAlignment = HorizontalAlignment.Stretch;
			HorizontalContentAlignment = HorizontalAlignment.Stretch;
			VerticalAlignment = VerticalAlignment.Stretch;
			VerticalContentAlignment = VerticalAlignment.Stretch;
			Content = grid;
		}

		protected Grid InnerGrid {
			get {
				return grid;
			}
		}

		public RowDefinitionCollection RowDefinitions {
			get {
				return grid.RowDefinitions;
			}
		}
		public ColumnDefinitionCollection ColumnDefinitions {
			get {
				return grid.ColumnDefinitions;
			}
		}
		public UIElementCollection Children {
			get {
				return grid.Children;
			}
		}

		/// <summary>
		/// Set only by Initialize, which keeps the event subscriptions in step with it.
		/// </summary>
		public ModelType Model {
			get;
			private set;
		}

		/// <summary>
		/// The old model is unsubscribed before its children are removed, and the new one is
		/// subscribed only after its children are added. Existing items therefore reach the hooks
		/// from the loops, and later ones from the events. Passing null just detaches the view. A
		/// null child list counts as empty, and null children are skipped.
		/// </summary>
		public virtual void Initialize(ModelType model) {
			if (this.Model != null) {
				this.Model.ItemRemoved -= this.OnModelItemRemoved;
				this.Model.ItemAdded -= this.OnModelItemAdded;

				if (Model is INotifyPropertyChanged)
					((INotifyPropertyChanged)Model).PropertyChanged -= OnModelPropertyChanged;

				foreach (var item in this.Model.Children ?? new IRuleItem[0]) {
					if (item == null)
						continue;

					this.OnModelItemRemoved(item);
				}
			}

			this.Model = model;

			if (this.Model != null) {
				foreach (var item in this.Model.Children ?? new IRuleItem[0]) {
					if (item == null)
						continue;

					this.OnModelItemAdded(item);
				}

				if (Model is INotifyPropertyChanged)
					((INotifyPropertyChanged)Model).PropertyChanged += OnModelPropertyChanged;

				this.Model.ItemAdded += this.OnModelItemAdded;
				this.Model.ItemRemoved += this.OnModelItemRemoved;
			}
		}

		protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
		}

		private void OnModelItemAdded(IRuleCollection group, IRuleItem item) {
			if (group == null)
				throw new ArgumentNullException("group");
			// Events from any group other than the current Model throw ArgumentException.
			if (group != this.Model)
				throw new ArgumentException("Event received from a different group.", "group");

			this.OnModelItemAdded(item);
		}

		private void OnModelItemRemoved(IRuleCollection group, IRuleItem item) {
			if (group == null)
				throw new ArgumentNullException("group");
			if (group != this.Model)
				throw new ArgumentException("Event received from a different group.", "group");

			this.OnModelItemRemoved(item);
		}

		protected abstract void OnModelItemAdded(IRuleItem item);
		protected abstract void OnModelItemRemoved(IRuleItem item);

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged with this view as sender, and does nothing when no listener is
		/// attached.
		/// </summary>
		protected void OnPropertyChanged(String propertyName) {
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
