/*
 * A property-grid editor that offers the named outputs of the form's data-producing components in
 * a combo box and stores the chosen output's name as a string. OnLoaded gathers DataDescription
 * entries from every outcome scenario of every producer, keyed by name. When a context provider is
 * present, the pairs pass through FilterDataSourceAsync, which then fills the combo, enables it
 * and calls ReadValue. Initialize can start the same filtering if it runs after OnLoaded has
 * already shown unfiltered pairs. Selection changes store only the pair's key.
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
using DecisionsFramework.Design.Flow.CoreSteps.Global.ObtainList;
using DecisionsFramework.Design.Flow.CoreSteps.Include;
using DecisionsFramework.Design.Flow.CoreSteps.Subflow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;

namespace NorbeTix.UI.Forms
{
	using Controls;

	public partial class FormRuleDataSelectorEditor : EditorBase
	{
		public FormRuleDataSelectorEditor()
		{
			InitializeComponent();
			// The combo stays disabled until real data arrive, and ReadValue and the selection
			// handler both return early while it is disabled.
			combo.IsEnabled = false;
			combo.ItemsSource = new [] { "loading..." };
			combo.SelectionChanged += OnComboSelectionChanged;
			Loaded += OnLoaded;

		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			Loaded -= OnLoaded;

			var provider = this.GetProvidedStuff<ISilverFormSurface>();
			
			if (provider == null)
			{
				combo.ItemsSource = new [] {"form context not found"};
				return;
			}
			
			var objectComponents = provider.FilterChildren<ISilverFormDataProducer>();

			if (objectComponents.Count() == 0)
			{
				combo.ItemsSource = new [] {"no data producers found"};
				return;
			}
			
			var dict = new Dictionary<string, DataDescription>();
			
			foreach (var item in objectComponents)
			{
				var scenarios = item.OutcomeScenarios;
				
				if( scenarios == null || scenarios.Length == 0 ) continue;
				
				foreach (var scenario in scenarios)
				{
					if( scenario.OutputData == null || scenario.OutputData.Length == 0 ) continue;
					
					foreach (var dataDescription in scenario.OutputData)
					{
						// Entries without a name or a type are skipped, so every key in the
						// dictionary names a typed output.
						if( dataDescription == null || string.IsNullOrWhiteSpace( dataDescription.Name ) || dataDescription.Type == null ) continue;
						
						// A repeated name overwrites the earlier entry: if two producers both
						// output "Total", only the later description is kept and "Total" appears
						// once.
						dict[dataDescription.Name] = dataDescription;
					}
				}
			}
			
			// ToArray yields KeyValuePair<string, DataDescription>[], the exact type that
			// Initialize checks ItemsSource against.
			var data = dict.ToArray();
			
			combo.DisplayMemberPath = "Key";
			
			// Without a context or context provider, the pairs are shown unfiltered and enabled at
			// once.
			if( context != null && context.ContextProvider != null )
				FilterDataSourceAsync( data );
			else
			{
				combo.ItemsSource = data;
				combo.IsEnabled = true;			
				ReadValue();
			}
		}

		public override void Initialize( DecisionsFramework.Design.Properties.IContextProvider provider, PropertyNodeInformation context )
		{
			base.Initialize(provider, context);

			// While the placeholder strings are shown this check fails, so this path only acts
			// when OnLoaded has already put unfiltered pairs in the combo.
			if( combo.ItemsSource is KeyValuePair<string, DataDescription>[] )
				FilterDataSourceAsync( (KeyValuePair<string, DataDescription>[]) combo.ItemsSource );
		}

        private void FilterDataSourceAsync( KeyValuePair<string, DataDescription>[] data )
        {
            // When called on the UI thread, the method hands itself and the same data to
            // SilverDispatcher.StartSafeThread and returns, so FilterDataSource runs from that
            // second call.
            if( SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.StartSafeThread(FilterDataSourceAsync, data);
                
                return;
            }
            
            var filtered = FilterDataSource(data).ToArray();
            
            // The filtered array arrives as x, and setting IsEnabled before ReadValue is required
            // because ReadValue returns early while the combo is disabled.
            SilverDispatcher.Send( x => {
				combo.ItemsSource = x;
				combo.IsEnabled = true;
				ReadValue();
			}, filtered );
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
			if( !combo.IsEnabled ) return;
			
			try
			{
				combo.SelectionChanged -= OnComboSelectionChanged;

				var items = combo.ItemsSource as IEnumerable<KeyValuePair<string, DataDescription>>;

				var value = GetValue<string>();
				
				// A stored name with no matching key is not written back, unlike in the checklist
				// editors.
				combo.SelectedItem = (items ?? new KeyValuePair<string, DataDescription>[0]).FirstOrDefault(pair => pair.Key == value);
			}
			finally
			{
				combo.SelectionChanged += OnComboSelectionChanged;
			}
		}

		#endregion

		#region Events

		private void OnComboSelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if( !combo.IsEnabled ) return;

			SetValue();
		}

		private void SetValue()
		{
			var pair = combo.SelectedItem;
			
			// A null or non-pair selection leaves the stored value unchanged.
			if( !(pair is KeyValuePair<string, DataDescription>) ) return;

			SetValue(((KeyValuePair<string, DataDescription>) pair).Key);
		}
		#endregion
	}
}
