/*
 * Opens drill-down dialogs over report data. Each of the three ShowData overloads works out a
 * window title, builds a ReportViewerPart through the matching BuildRVSP overload, and shows it in
 * a new DrillDownDialog. That part is disposed when its dialog closes. All three builders
 * configure the part the same way: a child part with report selection, settings saving and the
 * save and RTE buttons turned off, and five views enabled. They differ only in which
 * InitializeDrillDownMode overload receives the drill target: a matrix intersection, a tile, or a
 * date range.
 */
namespace Welnotec.Components.Page.ReportViewer
{
	public static class DataDrillDown
	{	
		/// <summary>
		/// Shows a dialog with a drilldown view of the Context/Intersection specified.
		/// </summary>
		public static void ShowData(ReportContextInfo context, DecisionsFramework.Design.Report.Matrix.IntersectionData intersection, bool useMatrix, Views view, Welnotec.Controls.ReportDesigner.NavigateBehavior navigateBehavior)
		{
			// calculate title
			string title = "Show Data";
			// A null intersection keeps the plain "Show Data" title.
			if (intersection != null)
			{
				string columnName = intersection.Column.Name;
				// Prepends each ancestor's name to the column's name, so a column "East" under
				// "Sales" becomes "Sales > East"; the row path below is built the same way.
				for (var p = intersection.Column.Parent; p != null; p = p.Parent)
					columnName = columnName = p.Name + " > " + columnName;

				string rowName = intersection.Row.Name;
				for (var p = intersection.Row.Parent; p != null; p = p.Parent)
					rowName = rowName = p.Name + " > " + rowName;

				// Blank parts are dropped: column "Sales > East" and row "Widgets" give "Sales >
				// East x Widgets data", a blank column gives "Widgets data", and both blank give "
				// data".
				title = string.Format("{0}{1} data",
					string.IsNullOrWhiteSpace(columnName) ? string.Empty : string.Format("{0} x ", columnName),
					string.IsNullOrWhiteSpace(rowName) ? string.Empty : rowName);
			}

			// build content
			var rvsp = BuildRVSP(context, intersection, useMatrix, view, navigateBehavior);

			// create and show the drill down dialog
			var drillDownDialog = new DrillDownDialog();
			// The part is built fresh for this dialog, so it is disposed when the dialog closes;
			// the lambda keeps the part reachable until then.
			drillDownDialog.Closing += (sender, e) => ((NorbeTix.UI.Forms.SilverFormComponentBase)rvsp).Dispose();
			drillDownDialog.Show(rvsp, title);
		}

		/// <summary>
		/// Shows a dialog with a drilldown view of the Tile specified.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="tileId"></param>
		/// <param name="tileName"></param>
		/// <param name="navigateBehavior"></param>
		public static void ShowData(ReportContextInfo context, string tileId, string tileName, Views view, Welnotec.Controls.ReportDesigner.NavigateBehavior navigateBehavior)
		{
			// calculate title
			string title = string.Format("{0} Data", string.IsNullOrEmpty(tileName) ? "Tile" : tileName);

			// build content
			var rvsp = BuildRVSP(context, tileId, tileName, view, navigateBehavior);

			// create and show the drill down dialog
			var drillDownDialog = new DrillDownDialog();
			drillDownDialog.Closing += (sender, e) => ((NorbeTix.UI.Forms.SilverFormComponentBase)rvsp).Dispose();
			// Uses "Tile Data" as the title when tileName is null or empty; otherwise it uses, for
			// example, "Revenue Data".
			drillDownDialog.Show(rvsp, title);
		}

		/// <summary>
		/// Shows the data.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="dateStart">The date start.</param>
		/// <param name="dateEnd">The date end.</param>
		/// <param name="title">The title.</param>
		public static void ShowData(ReportContextInfo context, System.DateTime dateStart, System.DateTime dateEnd, string title, Views view, Welnotec.Controls.ReportDesigner.NavigateBehavior navigateBehavior)
		{
			// build content
			var rvsp = BuildRVSP(context, dateStart, dateEnd, view, navigateBehavior);

			// create and show the drill down dialog
			var drillDownDialog = new DrillDownDialog();
			drillDownDialog.Closing += (sender, e) => ((NorbeTix.UI.Forms.SilverFormComponentBase)rvsp).Dispose();
			// The caller's title is passed through unchanged; DrillDownDialog.Show keeps its
			// existing window title when this is null or whitespace.
			drillDownDialog.Show(rvsp, title);
		}

		/// <summary>
		/// Builds the viewer part for a matrix intersection; useMatrix and view go straight to
		/// InitializeDrillDownMode.
		/// </summary>
		private static ReportViewerPart BuildRVSP(ReportContextInfo context, DecisionsFramework.Design.Report.Matrix.IntersectionData intersection, bool useMatrix, Views view, Welnotec.Controls.ReportDesigner.NavigateBehavior navigateBehavior)
		{
			var rvsp = new ReportViewerPart();
			// Marks the part as a child part, since it is hosted inside the dialog rather than on
			// a page.
			rvsp.SilverPartType = NorbeTix.UI.Controls.SilverPartType.Child;
			rvsp.AllowReportSelection = false;
			rvsp.SaveSelectedReportMode = SettingsSaveMode.No;
			rvsp.SaveGridSettingsMode = SettingsSaveMode.No;
			rvsp.ShowReportSaveButton = OptionShowMode.None;
			rvsp.ShowRTEButton = OptionShowMode.None;
			// The drill-down exposes Data, Matrix, Blurb, Text and Cells views, whatever view the
			// caller asks to start in.
			rvsp.ReportViews = Views.Data | Views.Matrix | Views.Blurb | Views.Text | Views.Cells;
			// Normal and NormalSingleNonViewerTarget are widened to
			// NormalMultipleNonViewerTargets; every other behavior is passed through unchanged.
			if (navigateBehavior == Welnotec.Controls.ReportDesigner.NavigateBehavior.Normal || navigateBehavior == Welnotec.Controls.ReportDesigner.NavigateBehavior.NormalSingleNonViewerTarget)
				navigateBehavior = Welnotec.Controls.ReportDesigner.NavigateBehavior.NormalMultipleNonViewerTargets;
			rvsp.GridModeNavigateBehavior = navigateBehavior;
			// Runs after all display and navigation settings have been assigned.
			rvsp.InitializeDrillDownMode(context, intersection, useMatrix, view);
			return rvsp;
		}

		/// <summary>
		/// Same configuration as the intersection builder; only the tile id and name reach
		/// InitializeDrillDownMode.
		/// </summary>
		private static ReportViewerPart BuildRVSP(ReportContextInfo context, string tileId, string tileName, Views view, Welnotec.Controls.ReportDesigner.NavigateBehavior navigateBehavior)
		{
			var rvsp = new ReportViewerPart();
			rvsp.SilverPartType = NorbeTix.UI.Controls.SilverPartType.Child;
			rvsp.AllowReportSelection = false;
			rvsp.SaveSelectedReportMode = SettingsSaveMode.No;
			rvsp.SaveGridSettingsMode = SettingsSaveMode.No;
			rvsp.ShowReportSaveButton = OptionShowMode.None;
			rvsp.ShowRTEButton = OptionShowMode.None;
			rvsp.ReportViews = Views.Data | Views.Matrix | Views.Blurb | Views.Text | Views.Cells;
			if (navigateBehavior == Welnotec.Controls.ReportDesigner.NavigateBehavior.Normal || navigateBehavior == Welnotec.Controls.ReportDesigner.NavigateBehavior.NormalSingleNonViewerTarget)
				navigateBehavior = Welnotec.Controls.ReportDesigner.NavigateBehavior.NormalMultipleNonViewerTargets;
			rvsp.GridModeNavigateBehavior = navigateBehavior;
			rvsp.InitializeDrillDownMode(context, tileId, tileName, view);
			return rvsp;
		}

		/// <summary>
		/// Same configuration again, with the start and end of the date range handed to
		/// InitializeDrillDownMode.
		/// </summary>
		private static ReportViewerPart BuildRVSP(ReportContextInfo context, System.DateTime dateStart, System.DateTime dateEnd, Views view, Welnotec.Controls.ReportDesigner.NavigateBehavior navigateBehavior)
		{
			var rvsp = new ReportViewerPart();
			rvsp.SilverPartType = NorbeTix.UI.Controls.SilverPartType.Child;
			rvsp.AllowReportSelection = false;
			rvsp.SaveSelectedReportMode = SettingsSaveMode.No;
			rvsp.SaveGridSettingsMode = SettingsSaveMode.No;
			rvsp.ShowReportSaveButton = OptionShowMode.None;
			rvsp.ShowRTEButton = OptionShowMode.None;
			rvsp.ReportViews = Views.Data | Views.Matrix | Views.Blurb | Views.Text | Views.Cells;
			if (navigateBehavior == Welnotec.Controls.ReportDesigner.NavigateBehavior.Normal || navigateBehavior == Welnotec.Controls.ReportDesigner.NavigateBehavior.NormalSingleNonViewerTarget)
				navigateBehavior = Welnotec.Controls.ReportDesigner.NavigateBehavior.NormalMultipleNonViewerTargets;
			rvsp.GridModeNavigateBehavior = navigateBehavior;
			rvsp.InitializeDrillDownMode(context, dateStart, dateEnd, view);
			return rvsp;
		}
	}
}
