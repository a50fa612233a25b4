/*
 * An object editor that shows, in its own window, a tree of the flow data available at one flow
 * step. Initialize requires FlowStepEditorInformation, which carries the step id. Execute finds
 * the FlowDesigner through the given context, builds a FlowMappingContext for that step, and lays
 * out the tree above a Close button. OnCompleted is raised when the window closes, or at once if
 * no window could be shown.
 */
namespace Welnotec.Designers.Flows.Editors
{
	using System;
	using NorbeTix.UI.Contexts;
	using NorbeTix.UI.Controls;
	using NorbeTix.UI.Controls.Layers;
	using NorbeTix.UI.Controls.Timber;
	using NorbeTix.UI.Core;
	using NorbeTix.UI.LocalServices;
	using NorbeTix.UI.Providers;
	using NorbeTix.UI.Themes;
	using Welnotec.Designers.Common.Mapping;
	using Welnotec.Designers.Common.Mapping.Models;
	using DecisionsFramework.Design.Flow;
	using DecisionsFramework.Design.Properties;
	using DecisionsFramework.Utilities.Data;

	public class FlowStepDataViewer : BaseObjectEditor, IObjectEditorCustomUI
	{
		private FlowStepEditorInformation editorInformation;

		#region Overrides

		public override void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
		{
			base.Initialize(context, provider, information);


			// Any other information type throws here, so Execute can rely on the step id being
			// present.
			this.editorInformation = information as FlowStepEditorInformation;
			if (this.editorInformation == null)
			{
				throw new InvalidOperationException("Invalid editor information received.");
			}
		}

		public void Execute(ISilverContext context)
		{
			// The context must be a DependencyObject because the designer is looked up through it
			// as a provider.
			if (context == null || !(context is System.Windows.DependencyObject))
			{
				throw new ArgumentException("Received context was null or not a valid mapping context.", "context");
			}

			FlowDesigner designer = ((System.Windows.DependencyObject)context).GetProvidedStuff<FlowDesigner>();
			if (designer == null)
			{
				throw new ArgumentException("Flow designer not found.", "context");
			}

			FlowMappingContext mappingContext = new FlowMappingContext(designer, this.editorInformation.FlowStepId);

			System.Windows.Controls.Grid container = new System.Windows.Controls.Grid()
			{
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				VerticalAlignment = System.Windows.VerticalAlignment.Stretch
			};

			// Row 0 takes all the remaining height for the tree; row 1 sizes itself to the Close
			// button.
			container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition()
			                             {
			                             	Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star)
			                             });

			container.RowDefinitions.Add(new System.Windows.Controls.RowDefinition()
			                             {
			                             	Height = System.Windows.GridLength.Auto
			                             });

			System.Windows.Controls.Button close = new System.Windows.Controls.Button()
			                                       {
			                                       	HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
			                                       	VerticalAlignment = System.Windows.VerticalAlignment.Center,
			                                       	Margin = new System.Windows.Thickness(5)
			                                       };
			close.SetTranslationKey("Close");
			ThemeManager.SetStyleKey(close, "Button");
			close.ClickMode = System.Windows.Controls.ClickMode.Release;
			// The button closes whichever ISilverWindow provides for it, passing true; nothing
			// happens if none is found.
			close.Click += (s, a) =>
			               {
			               		System.Windows.UIElement element = s as System.Windows.UIElement;
			               		if (element != null)
			               		{
			               			ISilverWindow ownerWindow = element.GetProvidedStuff<ISilverWindow>();
			               			if (ownerWindow != null)
			               			{
			               				ownerWindow.Close(true);
			               			}
			               		}
			               };
			
			System.Windows.Controls.Grid.SetRow(close, 1);
			container.Children.Add(close);
			
			// The minimum width and height keep the tree at least 300 by 400.
			SilverTree tree = new SilverTree()
			                  {
			                  	HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
			                  	VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
			                  	MinWidth = 300,
			                  	MinHeight = 400
			                  };
			
			ThemeManager.SetStyleKey(tree, "FlowStepDataTree");
			// The tree is given no row, so it sits in row 0; its root is built from the mapping
			// context with the List description type.
			tree.RootModelNode = new RootDataDefinitionNodeModel(mappingContext, DataDescriptionType.List);
			container.Children.Add(tree);

			ISilverWindow window = container.ShowInWindow(string.Format("Flow Data for {0}", mappingContext.InitialStepName));
			// Without a window the Closed event can never fire, so completion is raised
			// immediately.
			if (window == null)
			{
				this.OnCompleted();
			}
			else
			{
				window.Closed += (s, a) =>
				                 {
				                 	this.OnCompleted();
				                 };
			}
		}

		#endregion
	}
}
