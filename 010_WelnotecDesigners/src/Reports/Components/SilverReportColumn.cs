/*
 * Describes a report column by name and remote context ID for code that works through the
 * component interfaces; neither value can change from outside.
 */
using System.Windows;
using Welnotec.Designers.Reports.Core;

namespace Welnotec.Designers.Reports.Components
{
	public sealed class SilverReportColumn : ISilverReportComponent, IRemoteContextIDProvider
	{
		public SilverReportColumn(string columnName, string remoteContextId)
		{
			this.ColumnName = columnName;
			this.RemoteContextID = remoteContextId;
		}
		public string ColumnName { get; private set; }

		string ISilverReportComponent.Label
		{
			get { return ColumnName; }
		}

		UIElement ISilverReportComponent.View
		{
			// A column has no visual, so callers get null.
			get { return null; }
		}

		public string RemoteContextID { get; private set; }
	}
}
