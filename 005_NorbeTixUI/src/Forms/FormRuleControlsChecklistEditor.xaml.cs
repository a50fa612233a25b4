/*
 * A property-grid editor that lists components on the surrounding form surface by name and stores
 * the ticked names as a string array. Initialize reads an editor setting that decides whether only
 * data producers or all components are listed. OnLoaded then queries the surface once, fills the
 * list and calls ReadValue to restore the stored selection. Selection changes write the array back
 * through SetValue, and ReadValue detaches that handler while restoring so that restoring does not
 * count as a user edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Browser;

using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Forms
{
	public partial class FormRuleControlsChecklistEditor : EditorBase
	{
		/// <summary>
		/// Read only by OnLoaded, so Initialize has to run before the Loaded event for the setting
		/// to change which components are listed.
		/// </summary>
		protected bool showOnlyDataProviders = true;
		public FormRuleControlsChecklistEditor()
		{
			InitializeComponent();
			// The list stays disabled while it shows placeholder text, and ReadValue and
			// OnListSelectionChanged both return early while it is disabled, so a placeholder can
			// never be stored as a value.
			list.IsEnabled = false;
			list.ItemsSource = new [] { "loading..."};
			list.SelectionChanged += OnListSelectionChanged;
			Loaded += OnLoaded;
		}

		public override void Initialize(DecisionsFramework.Design.Properties.IContextProvider provider, PropertyNodeInformation context)
		{
			base.Initialize(provider, context);
			object showOnlyDataProviders = provider.GetEditorConfigurationValue(context.NodePath, "showOnlyDataProviders");
			// A missing or non-bool setting, such as null or the string "false", keeps the default
			// of true.
			this.showOnlyDataProviders = showOnlyDataProviders is bool ? (bool) showOnlyDataProviders : true;
		}
		
		private void OnLoaded( object sender, RoutedEventArgs e )
		{
			// Unsubscribing first makes the surface lookup and list fill happen only once, even if
			// the control is loaded again.
			Loaded -= OnLoaded;
			
			var model = this.GetProvidedStuff<ISilverFormSurface>();

			if (model == null)
			{
				list.ItemsSource = new[] {"form context not found"};
				return;
			}
			
			IEnumerable<ISilverFormComponent> filteredComponents;
			if (this.showOnlyDataProviders)
			{
				filteredComponents = model.FilterChildren<ISilverFormDataProducer>().OfType<ISilverFormComponent> (); 
			}
			else
			{
				filteredComponents = model.FilterChildren<ISilverFormComponent>();
			}
			

			// An empty result replaces the items with a message and leaves the list disabled.
			if (filteredComponents.Count () == 0)
			{
				list.ItemsSource = new[] {this.showOnlyDataProviders ? "no data producers found" : "no components found"};
				return;
			}
			
			// The names are an IEnumerable<string>, which is the type ReadValue casts ItemsSource
			// to when checking stored names.
			list.ItemsSource = filteredComponents.Select(c => c.ComponentName);
			list.IsEnabled = true;
			
			ReadValue();
		}
		
		#region implementation

		public override PropertyEditorLabelPlacement LabelPlacement
		{
			get
			{
				return PropertyEditorLabelPlacement.Left;
			}
		}

		public override void ReadValue()
		{
			if( !list.IsEnabled ) return;
			
			var components = GetValue<string[]>();
			var dirty = false;
			
			try
			{
				list.SelectionChanged -= OnListSelectionChanged;
				list.SelectedItems.Clear();
				
				
				// Stored names that are no longer on the form are dropped: with ["A","B"] stored
				// and only "A" listed, "A" is selected, dirty is set and ["A"] is written back.
				var all = ((list.ItemsSource as IEnumerable<string>) ?? new string[0]); 
				
				foreach( var c in (components ?? new string[0]) )
				{
					if( all.Contains( c ) ) list.SelectedItems.Add( c );
					else dirty = true;
				}
				
				// This write-back happens while the handler is detached, so the value is written
				// once rather than once per selected item.
				if( dirty ) SetValue();
			}
			finally
			{
				list.SelectionChanged += OnListSelectionChanged;
			}
		}

		#endregion
		
		#region Events

		private void OnListSelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if( !list.IsEnabled ) return;

			SetValue();
		}

		private void SetValue()
		{
			var selected = list.SelectedItems.OfType<string>().ToArray();
			
			SetValue(selected);
		}		
		#endregion
	}
}
