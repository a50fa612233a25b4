/*
 * A property-grid editor that lists the distinct outcome names offered by the form's outcome path
 * providers and stores the ticked names as a string array. OnLoaded queries the surface once,
 * merges the names and calls ReadValue. ReadValue restores the stored selection, dropping names
 * that no longer exist, and selection changes write the array back through SetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Browser;

using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Forms
{
	public partial class FormRuleOutcomeChecklistEditor : EditorBase
	{
		public FormRuleOutcomeChecklistEditor()
		{
			InitializeComponent();
			// While disabled with placeholder text, ReadValue and the selection handler both
			// return early, so the placeholder is never stored.
			list.IsEnabled = false;
			list.ItemsSource = new[] {"loading..."};
			list.SelectionChanged += OnListSelectionChanged;
			Loaded += OnLoaded;
		}

		private void OnLoaded( object sender, RoutedEventArgs e )
		{
			Loaded -= OnLoaded;
			
			var model = this.GetProvidedStuff<ISilverFormSurface>();
			
			if (model == null)
			{
				list.ItemsSource = new [] {"form context not found"};
				return;
			}
			
			var outcomePathProviders = model.FilterChildren<ISilverFormOutcomePathProvider>();

			// No providers leaves the list disabled and shows a message instead.
			if (outcomePathProviders.Count() == 0)
			{
				list.ItemsSource = new[] {"no outcome path providers found" };
				return;
			}

			var allSuggestions = new List<string>();
			
			foreach (var comp in outcomePathProviders ?? new ISilverFormOutcomePathProvider[0] )
			{
				var suggestions = comp.PossibleOutcomeNames;

				if( suggestions == null || suggestions.Length == 0 ) continue;
				
				foreach( var suggestion in suggestions )
				{
					// Duplicates are skipped and first-seen order is kept: ["Yes","No"] and then
					// ["No","Maybe"] give ["Yes","No","Maybe"].
					if( allSuggestions.Contains( suggestion ) ) continue;
						
					allSuggestions.Add( suggestion );
				}
			}
			
			// A string array, so the IEnumerable<string> cast in ReadValue succeeds.
			list.ItemsSource = allSuggestions.ToArray();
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
			
				var all = ((list.ItemsSource as IEnumerable<string>) ?? new string[0]); 
				
				// A null stored value is treated as an empty selection.
				foreach( var c in (components ?? new string[0]) )
				{
					if( all.Contains( c ) ) list.SelectedItems.Add( c );
					else dirty = true;
				}
						
				// Stored names missing from the list set dirty, and the reduced selection is
				// written back while the handler is detached.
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
