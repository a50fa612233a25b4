/*
 * Lets the user choose database views, and for each view its fields and key fields, by editing the
 * SilverViewDefinition rows shown in a data grid. Each choice is made in a
 * TableFieldSelectorDialog that does not block. Its result is applied only when the dialog closes
 * with a true result. Key selection here enables fewer operations than it does for tables.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.DatabaseIntegration.Component;
using Welnotec.Designers.DatabaseIntegration.Dialogs;
using DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
    public partial class ViewDefinitionSelector : UserControl
    {
        /// <summary>
        /// The grid and the select-all handlers share this array. It is null until InitGrid is
        /// called.
        /// </summary>
        SilverViewDefinition[] viewList;
        public ViewDefinitionSelector()
        {
            InitializeComponent();
        }

        public ViewDefinitionSelector(SilverViewDefinition[] viewList)
        {
            this.InitializeComponent();
            this.InitGrid(viewList);
        }

        public void InitGrid(SilverViewDefinition[] views)
        {
            dataGrid.ItemsSource = this.viewList = views;
        }

        private void btSelectKeyClick(object sender, RoutedEventArgs e)
        {
            //obtem a linha actual
            SilverViewDefinition data = (((Button)sender).Tag as SilverViewDefinition);

            // The candidate keys are limited to the view's currently chosen fields.
            TableFieldSelectorDialog window = new TableFieldSelectorDialog(data.TableName, data.Fields);
            window.SelectMode = SelectionMode.Multiple;
            window.SetSelected(data.Keys);
            window.Closed += delegate
            {
                if (window.DialogResult == true)
                {
                    ParameterDefinition[] keys = window.SeletedFields;

                    // Only GetById and Exists are switched on, so views get no insert, update or
                    // delete flags. An empty choice clears the keys and leaves the flags
                    // unchanged.
                    if (keys != null && keys.Length > 0)
                    {
                        data.Keys = keys.Select(f => f.Name).ToArray();
                        data.GetById = true;
                        data.Exists = true;
                    }
                    else
                        data.Keys = null;
                }
            };
            window.CanResize = true;
            window.Show();

        }

        /// <summary>
        /// Limpa as keys
        /// </summary>
        private void btClearKeyClick(object sender, RoutedEventArgs e)
        {
            //obtem a linha actual
            SilverViewDefinition data = (((Button)sender).Tag as SilverViewDefinition);
            // The GetById and Exists flags stay as they were.
            data.Keys = null;

        }

        /// <summary>
        /// Marca todas as vistas como selecionadas
        /// </summary>
        private void SelectAllChecked(object sender, RoutedEventArgs e)
        {
            Array.ForEach(viewList, f => f.IsSelected = true);
        }

        /// <summary>
        /// Marca todas as vistas como nao selecionadas
        /// </summary>
        private void SelectAllUnchecked(object sender, RoutedEventArgs e)
        {
            Array.ForEach(viewList, f => f.IsSelected = false);
        }     

        private void btSelectFieldsClick(object sender, RoutedEventArgs e)
        {
            //obtem a vista seleccionada
            SilverViewDefinition data = (((Button)sender).Tag as SilverViewDefinition);

            // The dialog lists all of the view's columns, with the current fields pre-selected.
            TableFieldSelectorDialog window = new TableFieldSelectorDialog(data.TableName, data.AllFields);
            window.SelectMode = SelectionMode.Multiple;
            window.IsChoiceObligatory = true;

            //obtem os fields selecionados
            window.SetSelected(data.Fields.Select(f => f.Name).ToArray());
            
            window.Closed += delegate
            {
                if (window.DialogResult == true)
                {
                    ParameterDefinition[] fields = window.SeletedFields;
                    data.Fields = fields;

                    //limpa os keys que mudaram
                    data.Keys = data.Keys == null ? null : fields.Select(f => f.Name).Intersect(data.Keys).ToArray();
                }
            };
            window.CanResize = true;
            window.Show();    

        }     

        public override string ToString()
        {
            // This is a constant label, independent of the views listed.
            return "Views";
        }

    }
}
