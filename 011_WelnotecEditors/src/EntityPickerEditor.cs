using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using NorbeTix.UI.Controls.PropertyGrid;
using Welnotec.Controls;

namespace Welnotec.Editors
{
    /// <summary>
    /// Editor for a property that holds the id of an entity: shows the entity's name and opens
    /// the entity picker dialog over the model of CreatePickerModel. The entity types, search
    /// filters and picker settings come from the "types", "filters" and "settings" editor
    /// configuration.
    /// </summary>
    public class EntityPickerEditor : LabeledEditorBase
    {
        private readonly TextBlock label;
        private BaseEntityPickerModel model;
        protected EntityPickerSettings settings;

        public EntityPickerEditor()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            label = new TextBlock() { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.WordEllipsis };
            grid.Children.Add(label);

            Button pick = new Button() { Content = "...", Margin = new Thickness(4, 0, 0, 0) };
            pick.Click += OnPickClick;
            Grid.SetColumn(pick, 1);
            grid.Children.Add(pick);

            Button clear = new Button() { Content = "X", Margin = new Thickness(2, 0, 0, 0) };
            clear.Click += (s, e) => SetValue(null);
            Grid.SetColumn(clear, 2);
            grid.Children.Add(clear);

            Content = grid;
        }

        /// <summary>
        /// The model the picker dialog and the label work with.
        /// </summary>
        protected virtual BaseEntityPickerModel CreatePickerModel(EntityTypeInfo[] entityTypes, string[] searchFilters, EntityPickerSettings pickerSettings)
        {
            return new BaseEntityPickerModel(entityTypes, searchFilters, pickerSettings);
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            string[] typeNames = provider.GetEditorConfigurationValue<string[]>(context.NodePath, "types") ?? new string[0];
            EntityTypeInfo[] types = typeNames.Select(t => new EntityTypeInfo() { EntityTypeName = t }).ToArray();
            string[] filters = provider.GetEditorConfigurationValue<string[]>(context.NodePath, "filters");
            settings = EntityPickerSettingsRegistry.MergeWithDefault(types, provider.GetEditorConfigurationValue<EntityPickerSettings>(context.NodePath, "settings"));
            model = CreatePickerModel(types, filters, settings);
            base.Initialize(provider, context);
        }

        /// <summary>
        /// The label is looked up by a service call, so it is fetched off the UI thread.
        /// </summary>
        public override void ReadValue()
        {
            object value = GetValue();
            BaseEntityPickerModel current = model;
            if (current == null)
                return;
            SilverDispatcher.StartThread(() =>
            {
                string text;
                try
                {
                    text = current.GetLabelFromValue(value);
                }
                catch (Exception ex)
                {
                    text = ex.Message;
                }
                SilverDispatcher.Send(() => label.Text = text);
            });
        }

        private void OnPickClick(object sender, RoutedEventArgs e)
        {
            if (model == null)
                return;
            EntityPickerDialog dialog = new EntityPickerDialog(model);
            dialog.Closed += (s, args) =>
            {
                if (dialog.DialogResult == true && dialog.PickedItem != null)
                {
                    // The value may come from the server: it is read off the UI thread.
                    var picked = dialog.PickedItem;
                    SilverDispatcher.StartSafeThread(() =>
                    {
                        object value = model.GetValueFromPickedItem(picked);
                        SilverDispatcher.Send(() => SetValue(value));
                    });
                }
            };
            dialog.Show();
        }
    }
}
