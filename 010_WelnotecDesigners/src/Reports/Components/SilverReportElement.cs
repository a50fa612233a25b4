/*
 * Makes a report element, either a data source or a filter, from raw values, a toolbox node, a
 * data source node or a ReportElementInfo. Each constructor fills the name, registration ID and
 * data source flag, and applies the SilverReportElement theme style. The data source flag decides
 * which toolbox image the base class shows when it builds content.
 */
using System;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Report.Service.Comunication;
using Welnotec.Designers.Reports.ToolBox;

namespace Welnotec.Designers.Reports.Components
{
	public class SilverReportElement : SilverReportBase
	{
		private string elementRegistrationId;
		private bool isDataSource;
		public string ElementRegistrationID
		{
			get
			{
				return this.elementRegistrationId;
			}
			set
			{
				this.elementRegistrationId = value;
				this.OnPropertyChanged("ElementRegistrationID");
			}
		}
		public bool IsDataSource
		{
			get
			{
				return this.isDataSource;
			}
			set
			{
				this.isDataSource = value;
				this.OnPropertyChanged("IsDataSource");
			}
		}

		public SilverReportElement(string name, string registrationId, bool isDataSource, string remoteContextID)
			: base(name)
		{
			this.ComponentName = name;
			this.ElementRegistrationID = registrationId;
			this.IsDataSource = isDataSource;
			this.RemoteContextID = remoteContextID;
			ThemeManager.SetStyleKey(this, "SilverReportElement");
		}
		public SilverReportElement(ReportElementToolboxNode node)
			: base(node.Label)
		{
			this.ComponentName = node.Label;
			this.ElementRegistrationID = node.NodeData;
			this.IsDataSource = node.IsDataSource;
			ThemeManager.SetStyleKey(this, "SilverReportElement");
		}
		/// <summary>
		/// A data source node always yields a data source; like the toolbox node constructor, this
		/// one leaves RemoteContextID null.
		/// </summary>
		public SilverReportElement(DataSourceNode node)
			: base(node.Label)
		{
			this.ComponentName = node.Label;
			this.IsDataSource = true;
			this.ElementRegistrationID = node.RegistrationId;
			ThemeManager.SetStyleKey(this, "SilverReportElement");
		}

		#region Report Section

		public SilverReportElement(ReportElementInfo info)
			: base(info.Name)
		{
			this.ComponentName = info.Name;
			this.ElementRegistrationID = info.ElementRegistrationID;
			this.IsDataSource = info.ElementType == ReportElementType.DataSource;
			this.RemoteContextID = info.FilterContextID;
			// An element whose filter context ID is null, empty or whitespace is disabled.
			this.IsEnabled = !String.IsNullOrWhiteSpace(this.RemoteContextID);
			this.OnPropertyChanged("IsEnabled");
			ThemeManager.SetStyleKey(this, "SilverReportElement");
		}
		#endregion

		#region Overriden members
		public override string ImagePath
		{
			// True gives the data source image, false the filter image.
			get { return IsDataSource ? "welnotec.designer;component/Reports/ToolBox/datasource.png" : "welnotec.designer;component/Reports/ToolBox/datafilter.png"; }
		}
		#endregion
	}
}
