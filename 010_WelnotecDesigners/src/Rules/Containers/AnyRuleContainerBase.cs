using System;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	/// <summary>
	/// Base for views of an "any" group: each alternative of the group is an "all" group shown by
	/// its own view; subclasses place those views.
	/// </summary>
	public abstract class AnyRuleContainerBase<AllContainerType> : RuleContainerBase<AnyGroupModel>, IAnyRuleContainer, IRuleItemView
		where AllContainerType : FrameworkElement, IAllRuleContainer, new() {

		protected AnyRuleContainerBase()
			: base(true) {
		}

		protected override sealed void OnModelItemAdded(IRuleItem item) {
			if (item == null)
				throw new ArgumentNullException("item");

			// An "any" group holds only "all" groups.
			if (!(item is AllGroupModel))
				throw new InvalidOperationException("Invalid rule step added to tree.");

			var allView = new AllContainerType();

			// The view is placed before Initialize, so it is already in the tree when it builds
			// its content.
			this.AddAllGroup(allView);

			allView.Initialize((AllGroupModel)item);
		}

		protected override sealed void OnModelItemRemoved(IRuleItem item) {
			if (item == null)
				return;

			if (!(item is AllGroupModel))
				throw new InvalidOperationException("Invalid rule step removed from tree.");

			if (!this.RemoveAllGroup((AllGroupModel)item))
				throw new InvalidOperationException("Removed rule step not found in view.");
		}

		protected abstract void AddAllGroup(AllContainerType view);
		protected abstract Boolean RemoveAllGroup(AllGroupModel view);

		/// <summary>
		/// Adds auto-height rows until the row with the given index exists.
		/// </summary>
		protected void EnsureRow(int index) {
			while (this.RowDefinitions.Count <= index)
				this.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		}

		/// <summary>
		/// Adds auto-width columns until the column with the given index exists.
		/// </summary>
		protected void EnsureColumn(int index) {
			while (this.ColumnDefinitions.Count <= index)
				this.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		}

		#region IRuleItemView Members

		IRuleItem IRuleItemView.Model {
			get {
				return this.Model;
			}
		}

		void IRuleItemView.Initialize(IRuleItem model) {
			// Groups are bound through the typed Initialize; the untyped interface form always
			// throws.
			throw new NotSupportedException();
		}

		#endregion

		public virtual UIElement SelectionTarget {
			get {
				return null;
			}
		}
	}
}
