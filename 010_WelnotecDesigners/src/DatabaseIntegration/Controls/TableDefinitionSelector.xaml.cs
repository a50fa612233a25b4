/*
 * Lets the user choose tables, and for each table its fields and key fields, by editing the
 * SilverTableDefinition rows bound to a data grid. Field and key choices go through a
 * TableFieldSelectorDialog that does not block. Its result is applied in the Closed handler, and
 * only when the dialog closed with a true result. Choosing keys also turns on the key-based
 * operations for that table.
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
    public partial class TableDefinitionSelector : UserControl
    {
        /// <summary>
        /// This is the same array as the grid's ItemsSource. It stays null until InitGrid runs, and
        /// the select-all handlers need it to be set.
        /// </summary>
        SilverTableDefinition[] tableList;
        public TableDefinitionSelector()
        {
            InitializeComponent();
        }

        public TableDefinitionSelector(SilverTableDefinition[] tableList)
        {
            this.InitializeComponent();
            this.InitGrid(tableList);
           
        }

        public void InitGrid(SilverTableDefinition[] tables)
        {
            // The field and the grid share one array, so select-all edits the row objects the grid
            // shows and that the caller passed in.
            dataGrid.ItemsSource = this.tableList = tables;
        } 

        private void btSelectKeyClick(object sender, RoutedEventArgs e)
        {
            //obtem a linha actual
            SilverTableDefinition data = (((Button)sender).Tag as SilverTableDefinition);

            // Keys can only be picked from the table's currently chosen fields, not from all of
            // its columns.
            TableFieldSelectorDialog window = new TableFieldSelectorDialog(data.TableName, data.Fields);
            window.SelectMode = SelectionMode.Multiple;
            window.SetSelected(data.Keys);
            // Show does not wait for the user, so the choice is read here when the dialog closes.
            window.Closed += delegate
            {
                if (window.DialogResult == true)
                {
                    ParameterDefinition[] keys = window.SeletedFields;
                    
                    // If the choice is not empty, the field names become the keys and every
                    // key-based operation is enabled. If it is empty or null, the keys are cleared
                    // but the operation flags keep their values.
                    if (keys != null && keys.Length > 0)
                    {
                        data.Keys = keys.Select(f => f.Name).ToArray();
                        data.GetById = true;
                        data.Insert = true;
                        data.Update = true;
                        data.InsertOrUpdate = true;
                        data.Delete = true;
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
            SilverTableDefinition data = (((Button)sender).Tag as SilverTableDefinition);
            // Only the keys are cleared. Operation flags that were set when keys were chosen stay
            // on.
            data.Keys = null;       

        }

        /// <summary>
        /// Marca todas as tabelas como selecionadas
        /// </summary>
        private void SelectAllChecked(object sender, RoutedEventArgs e)
        {
            Array.ForEach(tableList, f => f.IsSelected = true);
        }

        /// <summary>
        /// Marca todas as tabelas como nao selecionadas
        /// </summary>
        private void SelectAllUnchecked(object sender, RoutedEventArgs e)
        {
            Array.ForEach(tableList, f => f.IsSelected = false);
        }      

        private void btSelectFieldsClick(object sender, RoutedEventArgs e)
        {
            //obtem a tabela seleccionada
            SilverTableDefinition data = (((Button)sender).Tag as SilverTableDefinition);

            // Field selection offers every column of the table and starts with the current fields
            // selected.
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
                    // Keys no longer among the chosen fields are dropped, and the rest follow the
                    // new field order. For example, keys {Id, Code} with new fields {Id, Name}
                    // leave keys {Id}. If no key survives, Keys becomes an empty array, not null.
                    data.Fields = fields;
                    
                    //limpa os keys que mudaram
                    data.Keys = data.Keys == null ? null : fields.Select(f => f.Name).Intersect(data.Keys).ToArray();
                }
            };
            window.CanResize = true;
            window.Show();    

        } 

        /// <summary>
        /// This is a fixed label that does not depend on the rows.
        /// </summary>
        public override string ToString()
        {
            return "Tables";
        }

    }
}
