/*
 * Converts folder-service entity headers and folder tree nodes into report grid rows, and supplies
 * the column definitions those rows are shown with. GetRows and GetRowsByIds fetch
 * EntityHeaderData through SilverServices.FolderService, filter out hidden items unless told to
 * keep them, and pass the result to BuildRowsForEntities. Both row builders emit the same nine
 * named DataPairs in the same order, with Id first. These names match the FieldName of each entry
 * in Columns, so entity rows and folder rows can share one grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using C1.Silverlight.RichTextBox;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Workers;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls.General.Browser
{
	/// <summary>
	/// Holds no state; every member is static.
	/// </summary>
	public sealed class FolderGridHelper
	{
		/// <summary>
		/// This folder overload keeps hidden entities, which is the opposite default to
		/// GetRowsByIds(string[]).
		/// </summary>
		public static List<ReportRow> GetRows(string folderId) => GetRows(folderId, includeHidden: true);

		public static List<ReportRow> GetRows(string folderId, bool includeHidden)
		{
			// The service call returns synchronously, so it blocks the calling thread;
			// FolderGridView.LoadData moves to a background thread before reaching here.
			EntityHeaderData[] allEntities = SilverServices.FolderService.GetAllEntities(SilverServices.Context, folderId);
			// With includeHidden true the predicate passes every item; with false it reduces to
			// item.Hidden == false, so only visible entities remain.
			return BuildRowsForEntities(allEntities.Where(item => includeHidden || item.Hidden == includeHidden));
		}

		/// <summary>
		/// Defaults to excluding hidden entities.
		/// </summary>
		public static List<ReportRow> GetRowsByIds(string[] entityIds) => GetRowsByIds(entityIds, false);

		public static List<ReportRow> GetRowsByIds(string[] entityIds, bool includeHidden)
		{
			List<EntityHeaderData> entities = new List<EntityHeaderData>();
			// Each id costs one service call. Ids the service returns null for are skipped, so the
			// result can be shorter than entityIds, but it keeps the input order.
			foreach (string entityId in entityIds)
			{
				EntityHeaderData item = SilverServices.FolderService.GetEntityByID(SilverServices.Context, entityId);
				if (item != null && (includeHidden || item.Hidden == includeHidden))
				{
					entities.Add(item);
				}
			}

			return BuildRowsForEntities(entities);
		}

		/// <summary>
		/// Id must stay Data[0], because FolderGridView identifies rows by their first DataPair;
		/// every Name must match a FieldName in Columns. ToList materializes the rows so the
		/// entities are enumerated only once.
		/// </summary>
		public static List<ReportRow> BuildRowsForEntities(IEnumerable<EntityHeaderData> entities) => entities.Select(data => new ReportRow
		{
			Data = new DataPair[]
			{
				new DataPair {
					Name = "Id",
					OutputValue = data.Id
				},
				new DataPair {
					Name = "EntityName",
					OutputValue = data.EntityName
				},
				new DataPair {
					Name = "ModifiedBy",
					OutputValue = data.ModifiedBy
				},
				new DataPair {
					Name = "ModifiedDate",
					OutputValue = data.ModifiedDate
				},
				new DataPair {
					Name = "CreatedBy",
					OutputValue = data.CreatedBy
				},
				new DataPair {
					Name = "CreatedOn",
					OutputValue = data.CreatedOnDate
				},
				new DataPair {
					Name = "ShortTypeName",
					OutputValue = data.ShortTypeName
				},
				new DataPair {
					Name = "State",
					OutputValue = data.State
				},
				new DataPair {
					Name = "Hidden",
					OutputValue = data.Hidden
				}
			},
			EntityActions = new EntityReportAction[]
			{
				new EntityReportAction {
					// The single row action targets this entity by its id and full type name.
					EntityID = data.Id,
					EntityTypeName = data.TypeName
				}
			},
			PreviewText = data.EntityDescription
		}).ToList();

		/// <summary>
		/// Mirrors BuildRowsForEntities pair for pair so folders fit the same Columns; folder
		/// fields are mapped onto entity column names, e.g. FolderName goes into EntityName and
		/// FolderID into Id.
		/// </summary>
		public static List<ReportRow> BuildRowsForFolders(IEnumerable<FolderForTree> folders) => folders.Select(data => new ReportRow
		{
			Data = new DataPair[]
			{
				new DataPair {
					Name = "Id",
					OutputValue = data.FolderID
				},
				new DataPair {
					Name = "EntityName",
					OutputValue = data.FolderName
				},
				new DataPair {
					Name = "ModifiedBy",
					OutputValue = data.ModifiedBy
				},
				new DataPair {
					Name = "ModifiedDate",
					OutputValue = data.ModifiedDate
				},
				new DataPair {
					Name = "CreatedBy",
					OutputValue = data.CreatedBy
				},
				new DataPair {
					Name = "CreatedOn",
					OutputValue = data.CreatedOnDate
				},
				new DataPair {
					Name = "ShortTypeName",
					OutputValue = typeof(Folder).Name
				},
				new DataPair {
					Name = "State",
					OutputValue = data.State
				},
				new DataPair {
					Name = "Hidden",
					OutputValue = data.Hidden
				}
			},
			EntityActions = new EntityReportAction[]
			{
				new EntityReportAction {
					// Folders carry no type name here, so the Folder type supplies it: FullName
					// for the action and the short Name for the ShortTypeName column.
					EntityID = data.FolderID,
					EntityTypeName = typeof(Folder).FullName
				}
			},
			PreviewText = data.EntityDescription
		}).ToList();

		/// <summary>
		/// The getter builds a new nine-element array on every read, so a caller can alter the
		/// returned columns without affecting any other caller.
		/// </summary>
		public static ReportColumnInfo[] Columns => new ReportColumnInfo[9]
		{
			new ReportColumnInfo
			{
				// The Id column keeps row identity available but is neither visible, sortable nor
				// groupable.
				Title = "Id",
				FieldName = "Id",
				Alignment = TextAlignment.Left,
				AllowSort = false,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = false,
				Width = 100.0,
				FullTypeName = typeof(string).FullName,
				IsVisible = false,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Entity Name",
				FieldName = "EntityName",
				Alignment = TextAlignment.Left,
				AllowSort = true,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 100.0,
				FullTypeName = typeof(string).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Last Saved By",
				FieldName = "ModifiedBy",
				Alignment = TextAlignment.Left,
				AllowSort = true,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 50.0,
				FullTypeName = typeof(string).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Last Saved On",
				FieldName = "ModifiedDate",
				Alignment = TextAlignment.Left,
				AllowSort = true,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 100.0,
				FullTypeName = typeof(DateTime).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Created By",
				FieldName = "CreatedBy",
				Alignment = TextAlignment.Left,
				AllowSort = true,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 50.0,
				FullTypeName = typeof(string).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Created On",
				FieldName = "CreatedOn",
				Alignment = TextAlignment.Left,
				AllowSort = true,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 100.0,
				FullTypeName = typeof(DateTime).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Short Type Name",
				FieldName = "ShortTypeName",
				Alignment = TextAlignment.Left,
				AllowSort = true,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 100.0,
				FullTypeName = typeof(string).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "State",
				FieldName = "State",
				Alignment = TextAlignment.Left,
				AllowSort = false,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = true,
				Width = 50.0,
				FullTypeName = typeof(string).FullName,
				IsVisible = true,
				Wrapping = TextWrapping.Wrap
			},
			new ReportColumnInfo
			{
				Title = "Hidden",
				FieldName = "Hidden",
				Alignment = TextAlignment.Left,
				AllowSort = false,
				SortingOrder = SortOrder.Ascending,
				AllowGroup = false,
				Width = 50.0,
				FullTypeName = typeof(bool).FullName,
				IsVisible = true,
				IsHidden = true,
				Wrapping = TextWrapping.Wrap
			}
		};
	}
}
