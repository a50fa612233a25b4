/*
 * Fills a report designer's toolbox by querying SilverServices.ReportingService for the report
 * context held in reportContextId, then wrapping the fields, data sources and calculated column
 * types it returns in toolbox nodes. When the context id is null, the query methods skip the
 * service and return null or an empty result. Each node gets the ReportElementHandler that is
 * current when the node is built, so the handler must be assigned before nodes are loaded. Field
 * lists are ordered by category, then by display name.
 */
using System.Collections.Generic;
using System.Linq;
using Welnotec.Designers.Reports.ToolBox;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI;
using DecisionsFramework.Utilities;

namespace Welnotec.Designers.Reports
{
	/// <summary>
	/// Loads data into the toolbox
	/// </summary>
	public sealed class ReportToolboxLoader : IToolboxLoader
	{
		/// <summary>
		/// Null means there is no report context, so every query below returns an empty result, or
		/// null for the designer tree.
		/// </summary>
		private string reportContextId;
		
		/// <summary>
		/// Constuctor
		/// </summary>
		/// <param name="reportContextId"></param>
		public ReportToolboxLoader( string reportContextId)
		{
			this.reportContextId = reportContextId;
		}

		#region IToolboxLoader Members

		string IToolboxLoader.ReportContextId
		{
			get { return reportContextId; }
			set { reportContextId = value; }
		}

		/// <summary>
		/// The value is copied onto each node when the node is created, so reassigning it later
		/// does not change nodes that already exist.
		/// </summary>
		IReportElementHandler reportElementHandler;
		internal IReportElementHandler ReportElementHandler
		{
			get { return reportElementHandler; }
			set { reportElementHandler = value; }
		}

		/// <summary>
		/// Gets the designer tree
		/// </summary>
		/// <param name="folderId"></param>
		/// <param name="categoryType"></param>
		/// <returns></returns>
		ReportDesignerFolderInfo IToolboxLoader.GetDesignerTree(string folderId, ReportingCategoryType? categoryType)
		{
			// Requires categoryType to have a value, because its Value is read unconditionally
			// before being translated into a ReportElementType for the service.
			if (reportContextId == null) return null;
			return SilverServices.ReportingService.GetDesignerTreeInfo(SilverServices.Context, reportContextId, folderId, EnumUtility.Translate<ReportElementType>(categoryType.Value));
		}

		/// <summary>
		/// Gets information about all the fields
		/// </summary>
		/// <returns></returns>
		ReportColumnToolboxNode[] IToolboxLoader.GetAllFields()
		{
			List<ReportColumnToolboxNode> list = new List<ReportColumnToolboxNode>();
			if (reportContextId != null)
			{
				var info =
					SilverServices.ReportingService.GetColumnsForReport(SilverServices.Context, reportContextId) ?? new ReportFieldInfo[0];

				// Null categories sort as empty strings, so uncategorized fields come first. For
				// example, categories null, "B", "A" come out as null, "A", "B", and each group is
				// ordered by DisplayName.
				var allElementFields =
					new List<ReportFieldInfo>(
						info.OrderBy(c => c.FieldCategory ?? string.Empty).ThenBy(c => c.DisplayName)).
						ToArray();

				foreach (ReportFieldInfo field in allElementFields)
				{

					ReportColumnToolboxNode node = new ReportColumnToolboxNode(field.FieldName, field.DisplayName,null);
					node.DataSourceName = field.DataSource;
					// This stays null here, whereas GetDataSourceFields stamps each node with the
					// registration id of the element that was asked for.
					node.ElementRegistrationId = null;
					node.IsUsed = field.IsUsed;
					node.ReportElementHandler = this.ReportElementHandler;
					list.Add(node);
				}

			}
			return list.ToArray();
		}

		/// <summary>
		/// Gets the fields for the element
		/// </summary>
		/// <param name="elementRegistrationId"></param>
		/// <returns></returns>
		IEnumerable<ReportColumnToolboxNode> IToolboxLoader.GetDataSourceFields(string elementRegistrationId)
		{

			// Because this is an iterator, nothing runs until the result is enumerated, so
			// reportContextId and the handler are read at that point, not when the method is
			// called.
			if (reportContextId != null)
			{
				var info =
					SilverServices.ReportingService.GetDataSourceFields(SilverServices.Context, reportContextId, elementRegistrationId) ?? new ReportFieldInfo[0];

				var allElementFields =
					new List<ReportFieldInfo>(
						info.OrderBy(c => c.FieldCategory ?? string.Empty).ThenBy(c => c.DisplayName)).
						ToArray();

				foreach (ReportFieldInfo field in allElementFields)
				{

					ReportColumnToolboxNode node = new ReportColumnToolboxNode(field.FieldName, field.DisplayName,null);
					node.IsUsed = field.IsUsed;
					node.DataSourceName = field.DataSource;
					node.ElementRegistrationId = elementRegistrationId;
					node.ReportElementHandler = this.ReportElementHandler;
					yield return node;
				}
			}
			yield break;
		}

		ReportElementInfo[] IToolboxLoader.GetDataSources()
		{
			List<ReportElementInfo> dataSources = new List<ReportElementInfo>();

			if (reportContextId != null)
			{
				ReportElementInfo[] parameters = SilverServices.ReportingService.GetDataSources(SilverServices.Context, reportContextId);
				ReportElementInfo[] info = parameters ?? new ReportElementInfo[0];

				foreach (ReportElementInfo element in info)
				{
					// Only elements of type Data are kept, and every other element kind the
					// service returns is dropped.
					if (element.ElementType == ReportElementType.Data)
					{
						dataSources.Add(element);
					}
				}
			}

			return dataSources.ToArray();
		}

		IEnumerable<CalcColumnToolboxNode> IToolboxLoader.GetCalculatedColumns()
		{

			// This is also lazy, so the service is queried only on enumeration. The type's Name is
			// used for both the first and second constructor arguments.
			if (reportContextId != null)
			{
				var elements = SilverServices.ReportingService.GetCalculatedColumnTypes(SilverServices.Context, reportContextId);
				foreach (var element in elements) {
					CalcColumnToolboxNode node = new CalcColumnToolboxNode(element.Name, element.Name, null);
					node.IsUsed = element.IsUsed;
					node.ReportElementHandler = this.ReportElementHandler;
					yield return node;
				}
			}
			yield break;
		}

		ReportElementToolboxNode IToolboxLoader.BuildReportElementNode(ReportElementInfo element)
		{
			ReportElementToolboxNode node = new ReportElementToolboxNode(element.ElementRegistrationID, element.Name, element.Description, element.ElementType);
			// This uses the same Data test that GetDataSources uses for filtering.
			node.IsDataSource = element.ElementType == ReportElementType.Data;
			node.ReportElementHandler = this.ReportElementHandler;
			return node;
		}

		DataSourceNode IToolboxLoader.BuildDataSourceNode(ReportElementInfo element, bool isActive, bool isExpandable)
		{
			// The node receives this loader itself, along with the registration id and name and
			// the caller's active and expandable flags.
			DataSourceNode node = new DataSourceNode(this, element.ElementRegistrationID, element.Name, isActive, isExpandable);
			node.ReportElementHandler = this.ReportElementHandler;
			return node;
		}

		#endregion
	}
}
