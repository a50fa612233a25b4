/*
 * Wraps a step's default editor view in a grid and passes submission on to the quick-add host. The
 * constructor initializes the view when it is an IFlowStepDefaultEditor and places it across row 0
 * of the grid. Submit either hands off to a custom-submit editor with a callback or runs the
 * editor's own Submit. Both paths end in ContinueSubmit, which moves to the UI thread and then
 * either cancels the host or refreshes the entity's display data and calls HandleButton. The click
 * handlers send Cancel, Add and Add Default through the same host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.SL;
using Welnotec.Designers.Flows.Editors;


namespace Welnotec.Designers.Flows.QuickAdd
{
	public partial class DefaultEditorPage : Grid, IQuickAddStep
	{
		private FlowQuickAddContext context;
		private NewFlowEntityInfo entity;
		private UIElement view;

		public DefaultEditorPage(FlowQuickAddContext context, NewFlowEntityInfo entity, UIElement view)
		{
			this.context = context;
			this.entity = entity;
			InitializeComponent();

			// A null view leaves the page showing only its own XAML content.
			if ((this.view = view) != null)
			{
				if (view is IFlowStepDefaultEditor)
					((IFlowStepDefaultEditor)view).Initialize(context.FlowSessionId, entity.StepDisplayData);

				if (view is FrameworkElement)
				{
					FrameworkElement element = (FrameworkElement)view;
					element.Margin = new Thickness(0, 0, 0, 8);
					element.HorizontalAlignment = HorizontalAlignment.Stretch;
					element.VerticalAlignment = VerticalAlignment.Stretch;

					Grid.SetRow(element,0);
					Grid.SetColumn(element,0);
					Grid.SetColumnSpan(element,2);
				}

				this.Children.Add(view);
			}
		}

		#region IQuickAddStep Members

		public void Initialize(FlowQuickAddContext context)
		{
			
		}

		/// <summary>
		/// Offers no buttons through the step interface, because this page's own click handlers
		/// call the host directly.
		/// </summary>
		public string[] NextStepButtons { get { return new string[0]; } }

		public bool IsValid { get { return true; } }

		public bool CanCancel { get { return false; } }

		public void Cancel()
		{
			
		}

		public virtual void CameBack()
		{
			
		}

		public event Action<IQuickAddStep> MoveNext;

		public event Action MoveBack;

		public event Action Completed;

		public UIElement CreateUI()
		{
			return this;
		}

		/// <summary>
		/// The view parameter is the element the host passes in, not the wrapped editor held in
		/// this.view. The custom-submit callback may run on another thread, which is why
		/// ContinueSubmit checks the dispatcher.
		/// </summary>
		public void Submit(string button, UIElement view)
		{
			if (this.view is IFlowStepDefaultEditorCustomSubmit)
			{
				((IFlowStepDefaultEditorCustomSubmit)this.view).Submit(this.context.Designer.GetProvidedStuff<ISilverContext>(), 
							this.context, button, view, 
							(handled, hideQuickAdd) => 
								ContinueSubmit(button,view,handled,hideQuickAdd));
			}
			else
			{
				if (this.view is IFlowStepDefaultEditor)
				{
					// When the editor's Submit returns false, the method returns without
					// contacting the host, so the page stays open.
					if (!((IFlowStepDefaultEditor)this.view).Submit())
						return;
				}

				this.ContinueSubmit(button, view, false, false);
			}
		}
		#endregion

		/// <summary>
		/// handled means the custom editor already did its own work. With hideQuickAdd the host is
		/// cancelled, and without it nothing more happens.
		/// </summary>
		void ContinueSubmit(string button, UIElement view, bool handled, bool hideQuickAdd)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				// Re-enters on the UI thread with the same arguments and returns, so the body runs
				// only once, and only there.
				SilverDispatcher.Send<string, UIElement, bool, bool>(ContinueSubmit, button, view, handled, hideQuickAdd);
				return;
			}


			// When no host is found, neither branch does anything beyond refreshing the display
			// data.
			QuickAddHost host = this.GetQuickAddHost();

			if (handled)
			{
				if (hideQuickAdd)
				{
					if (host != null)
						host.InvokeCancel();
				}
			}
			else
			{
				// sometimes we have a more concrete "step" that may have changed between the process of creating, editing, and then adding
				var newStep = this.context.Designer.GetComponentById(this.entity.EntityId);
				// If the designer has no component under EntityId, the entity keeps the display
				// data it started with.
				if (newStep != null)
					this.entity.StepDisplayData = newStep.DisplayData;
				
				if (host != null)
					host.HandleButton(button, view, entity, context, true, true);
			}
		}

		private void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			QuickAddHost host = this.GetQuickAddHost();
			if (host != null)
			{
				host.InvokeCancel();
			}
		}
		
		private void OnAddDefaultButtonClick(object sender, RoutedEventArgs e)
		{
			QuickAddHost host = this.GetQuickAddHost();
			if (host != null)
			{
				host.InvokeButton("Add Default", sender as UIElement);
			}
		}

		private void OnAddButtonClick(object sender, RoutedEventArgs e)
		{
			QuickAddHost host = this.GetQuickAddHost();
			if (host != null)
			{
				host.InvokeButton("Add", sender as UIElement);
			}
		}
	}
}
