/*
 * A wizard-style editor that shows one property grid per top-level node of a context provider's
 * model, with one step visible at a time. Initialize wraps the provider in a PropertyGridModel,
 * subscribes to the tree model's events and starts its initialization. Each handler ignores events
 * from other models; the node and initialization handlers also wait for the model to be
 * initialized and move to the UI thread before touching Children. Each step is a StackPanel tagged
 * with its node, and removal finds the step by that tag. MoveNext and MovePrevious switch
 * visibility through the shared index, which initialization resets to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Controls.PropertyGrid.Model;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	public sealed class WizardPropertyGridView : StackPanel, IObjectEditor
	{
		PropertyGridModel model = null;
		ISilverContext editorSilverContext = null;
		EditorInformation editorInformation = null;

		#region IObjectEditor Members

		ISilverContext IObjectEditor.SilverContext
		{
			get { return this.editorSilverContext; }
		}

		IContextProvider IObjectEditor.ContextProvider
		{
			get { return this.model == null ? null : this.model.ContextProvider; }
		}


		EditorInformation IObjectEditor.EditorInformation
		{
			get { return this.editorInformation; }
		}

		event Action<IObjectEditor> IObjectEditor.Completed { add { } remove { } }



		public void Initialize(NorbeTix.UI.Contexts.ISilverContext context, IContextProvider provider, EditorInformation information)
		{
			this.editorSilverContext = context;
			this.editorInformation = information;

			model = new PropertyGridModel(provider);
			// All handlers are attached before Initialize so events raised during initialization
			// are not missed.
			model.Model.Initialized += OnModelInitialized;
			model.Model.InitializeError += OnModelInitializeError;
			model.Model.NodeAdded += OnModelNodeAdded;
			model.Model.NodeRemoved += OnModelNodeRemoved;
			model.Model.Initialize();
		}

		void OnModelNodeAdded(ISilverTreeModel sender, SilverTreeModelEventArgs args)
		{
			// Node additions before the model reports initialized are skipped here; the full list
			// is built by OnModelInitialized.
			if (sender != model.Model || !model.Model.IsInitialized)
				return;

			if (!SilverDispatcher.IsOnUIThread)
			{
				// The handler re-runs on the UI thread and this call returns, so the work happens
				// only once.
				SilverDispatcher.Send<ISilverTreeModel, SilverTreeModelEventArgs>(OnModelNodeAdded, sender, args);
				return;
			}

			// Steps added later go at the end without a heading and keep the default visibility,
			// unlike the steps built at initialization.
			var grid = new PropertyGridTree("AlternatePropertyGrid");

			grid.Initialize(args.Node);
			grid.Margin = new Thickness(8);

			StackPanel panelParent = new StackPanel();
			panelParent.Tag = args.Node;
			panelParent.Children.Add(grid);

			this.Children.Add(panelParent);
		}

		void OnModelNodeRemoved(ISilverTreeModel sender, SilverTreeModelEventArgs args)
		{
			if (sender != model.Model || !model.Model.IsInitialized)
				return;

			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<ISilverTreeModel, SilverTreeModelEventArgs>(OnModelNodeRemoved, sender, args);
				return;
			}

			// get the UIElement that is associated with the removed node

			var element = (from p in this.Children.OfType<StackPanel>()
						   where p.Tag == args.Node
						   select p).FirstOrDefault();

			// The step is matched by reference equality of its Tag with the removed node; its grid
			// is disposed before the panel leaves Children.
			if (element != null)
			{
				var propertyGridtree = element.Children.OfType<PropertyGridTree>().FirstOrDefault();
				if (propertyGridtree != null)
				{
					propertyGridtree.Dispose();
				}

				this.Children.Remove(element);
			}
		}

		void OnModelInitializeError(object sender, SilverTreeAsyncModelErrorArgs e)
		{
			if (sender != model.Model)
				return;

			// Initialization failures are shown in a popup; no steps are built.
			SilverErrorPopup.ShowExeption("Error creating context provider model.", e.Error);
		}

		void OnModelInitialized(object sender, EventArgs args)
		{
			if (sender != model.Model || !model.Model.IsInitialized)
				return;

			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send<object, EventArgs>(OnModelInitialized, sender, args);
				return;
			}

			// Rebuilding clears every step and returns to the first one.
			this.Children.Clear();
			index = 0;

			// A null node list is treated as empty, and null entries are skipped below.
			var nodes = model.Model.Nodes ?? new ISilverNodeModel[0];

			foreach (var node in nodes)
			{
				if (node == null)
				{
					continue;
				}
				var grid = new PropertyGridTree("AlternatePropertyGrid");
				grid.HideTopLevelGroup = false;
				grid.IsEmbedded = false;
				grid.Initialize(node);
				grid.Margin = new Thickness(8);

				var text = new TextBlock();
				text.Text = node.Label;
				text.FontSize = 14;
				text.FontWeight = FontWeights.Bold;
				text.Foreground = new SolidColorBrush(ColorUtilities.GetColorFromString("#33618F"));

				// wrap the text and property grid in a stackpanel
				var wrapper = new StackPanel();
				wrapper.Tag = node;
				wrapper.Children.Add(text);
				wrapper.Children.Add(grid);
				// Every step starts collapsed; only the first is made visible after the loop.
				wrapper.Visibility = System.Windows.Visibility.Collapsed;

				this.Children.Add(wrapper);
			}
			if (this.Children.Count > 0)
			{
				this.Children[0].Visibility = System.Windows.Visibility.Visible;
			}
		}

		#endregion

		#region Public Methods

		public WizardPropertyGridView()
		{
		}
		int index = 0;
		public void MoveNext()
		{
			// With 3 steps, the index moves 0→1→2; at 2, further calls do nothing.
			if (index >= Children.Count - 1 || Children.Count <= 0)
				return;

			Children[index].Visibility = System.Windows.Visibility.Collapsed;
			index++;
			Children[index].Visibility = System.Windows.Visibility.Visible;
		}

		public void MovePrevious()
		{
			if (index <= 0 || Children.Count <= 0)
				return;
			Children[index].Visibility = System.Windows.Visibility.Collapsed;
			index--;
			Children[index].Visibility = System.Windows.Visibility.Visible;
		}

		public bool IsLastClassification()
		{
			// This also returns true when there are no steps, so an empty wizard counts as both
			// first and last.
			if (index >= Children.Count - 1 || Children.Count <= 0)
				return true;
			return false;
		}

		public bool IsFirstClassification()
		{
			if (index <= 0 || Children.Count <= 0)
				return true;
			return false;
		}

		#endregion
	}
}
