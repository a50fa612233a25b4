/*
 * Shows a list of export entity records in a report grid, every row selected at first, and hands
 * back the ids of the rows the user leaves selected. Assigning ExportObjectInfos is the only thing
 * that fills the grid: SetupGrid hides the loading text, defines seven columns, turns each record
 * into a row of named data pairs and then selects every row. GetSelectedEntities later reads the
 * EntityID value from each selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using Welnotec.Controls.ReportDesigner;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Utilities;

namespace Welnotec.Host.Actions.UI
{
	public partial class SelectExportEntitiesControl : UserControl
	{
		/// <summary>
		/// Backing array for ExportObjectInfos; it stays null until the property is first assigned.
		/// </summary>
		ExportObjectInfo[] exportObjectInfos = null;
		public SelectExportEntitiesControl()
		{
			InitializeComponent();

		}

		public ExportObjectInfo[] ExportObjectInfos
		{
			get
			{
				return exportObjectInfos;
			}
			set
			{
				exportObjectInfos = value;
				// The grid is rebuilt on every assignment and all rows end up selected, so any
				// selection the user made earlier does not survive a new assignment.
				SetupGrid();
			}
		}


		private void SetupGrid()
		{
			// Once data arrives, the loading text gives way to the grid.
			tbLoading.Visibility = System.Windows.Visibility.Collapsed;
			gridExportEntities.Visibility = System.Windows.Visibility.Visible;

			List<ReportColumnInfo> columnInfos = new List<ReportColumnInfo>();
			List<ReportRow> reportRows = new List<ReportRow>();

			// Each column's FieldName pairs with a DataPair Name set per row below, so renaming
			// one side without the other breaks that pairing.
			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Entity Name",
				FieldName = "EntityName",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(string).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});

			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Entity Id",
				FieldName = "EntityID",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(string).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});

			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Short Type Name",
				FieldName = "ShortTypeName",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(string).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});

			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Modified By",
				FieldName = "ModifiedBy",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(string).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});

			// ModifiedOn is the only column typed as a nullable DateTime; the other six are
			// declared as strings.
			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Modified On",
				FieldName = "ModifiedOn",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(DateTime?).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});

			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Module",
				FieldName = "ModuleName",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(string).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});
			// No column exists for IncludedByEntityID, so that value travels inside each row
			// without being shown.
			columnInfos.Add(new ReportColumnInfo()
			{
				Title = "Included By Entity",
				FieldName = "IncludedByEntityName",
				AllowGroup = true,
				AllowSort = true,
				FullTypeName = typeof(string).FullName,
				Width = 150,
				IsVisible = true,
				SortingOrder = SortOrder.None,
				Alignment = DecisionsFramework.Design.Report.TextAlignment.Left,
			});

			foreach (var exportObject in this.ExportObjectInfos){
				ReportRow row = new ReportRow();
				// Eight pairs for seven columns, in a different order from the columns (ModifiedOn
				// comes before ModifiedBy). The fixed array size must match the number of
				// initializers.
				row.Data = new DataPair[8] { 
					new DataPair(){ Name="EntityName", OutputValue = exportObject.EntityName},
					new DataPair(){ Name="EntityID", OutputValue = exportObject.EntityID},
					new DataPair(){ Name="ShortTypeName", OutputValue = exportObject.ShortTypeName},
					new DataPair(){ Name="ModifiedOn", OutputValue = exportObject.ModifiedOn},
					new DataPair(){ Name="ModifiedBy", OutputValue = exportObject.ModifiedBy},
					new DataPair(){ Name="ModuleName", OutputValue = exportObject.ModuleName},
					new DataPair(){ Name="IncludedByEntityName", OutputValue = exportObject.IncludedByEntityName},
					new DataPair(){ Name="IncludedByEntityID", OutputValue = exportObject.IncludedByEntityID},


				}; 
				reportRows.Add(row);
			}

			// The rows are handed over as arrays built from the lists above; the third argument is
			// passed as null.
			gridExportEntities.InitializeGrid(columnInfos.ToArray(), reportRows.ToArray(), null);

			//Select all by default
			gridExportEntities.SelectAll();
		}

		/// <summary>
		/// Returns an empty array when nothing is selected, otherwise one EntityID string per
		/// selected row, in the order the grid's SelectedItems yields them.
		/// </summary>
		public string[] GetSelectedEntities()
		{
			List<string> selectedEntities = new List<string>();
			if (gridExportEntities.SelectedItems != null && gridExportEntities.SelectedItems.Count > 0 )
			{
				foreach (var selectedItem in gridExportEntities.SelectedItems)
				{
					selectedEntities.Add(selectedItem.GetValue<string>("EntityID"));
				}			
			}

			return selectedEntities.ToArray();
		}
	}
}
