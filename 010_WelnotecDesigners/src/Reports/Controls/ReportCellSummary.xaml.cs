/*
 * Shows a preview of report cells as a WPF user control whose properties raise change
 * notifications for XAML bindings. Assigning PreviewSource is the entry point: it copies the
 * template's style settings (column count, the alternating-background flag and both background
 * colors) into the bindable properties and points cellsList at the source's cells. Finally it
 * raises notifications for Cells and PreviewSource. The control also acts as a table template
 * provider by returning itself, and that provider reports the preview source's template and never
 * a summary template.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Report.Service.Comunication;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Utilities;

namespace Welnotec.Designers.Reports.Controls
{
	public partial class ReportCellSummary : UserControl, INotifyPropertyChanged, ITableTemplateProvider, IProvider<ITableTemplateProvider>
	{
		public ReportCellSummary()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Setting PreviewSource runs OnPreviewSourceChanged, which pushes the template's style
		/// values into Columns, the background properties and Cells.
		/// </summary>
		private ReportCells previewSource;
		public ReportCells PreviewSource
		{
			get
			{
				return previewSource;
			}
			set
			{
				previewSource = value;
				OnPreviewSourceChanged();
			}
		}

		private int columns;
		public int Columns
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
				OnPropertyChanged("Columns");
			}
		}

		private bool useAlternatedBackground;
		public bool UseAlternatedBackground
		{
			get
			{
				return useAlternatedBackground;
			}
			set
			{
				useAlternatedBackground = value;
				OnPropertyChanged("UseAlternatedBackground");
			}
		}

		private DesignerColor normalItemBackground;
		public DesignerColor NormalItemBackground
		{
			get
			{
				return normalItemBackground;
			}
			set
			{
				normalItemBackground = value;
				OnPropertyChanged("NormalItemBackground");
			}
		}

		private DesignerColor alternateItemBackground;
		public DesignerColor AlternateItemBackground
		{
			get
			{
				return alternateItemBackground;
			}
			set
			{
				alternateItemBackground = value;
				OnPropertyChanged("AlternateItemBackground");
			}
		}

		private ReportCellOutput[] cells;
		public ReportCellOutput[] Cells
		{
			get
			{
				return cells;
			}
			set
			{
				cells = value;
				OnPropertyChanged("Cells");
			}
		}

		private bool showLayoutDebug;
		public bool ShowLayoutDebug
		{
			get
			{
				return showLayoutDebug;
			}
			set
			{
				showLayoutDebug = value;
				OnPropertyChanged("ShowLayoutDebug");
			}
		}

		/// <summary>
		/// When the source or its template is null, the style properties keep their previous values
		/// and cellsList keeps its old ItemsSource. Cells is still reassigned, so it becomes null
		/// if the source itself is null.
		/// </summary>
		private void OnPreviewSourceChanged()
		{
			var template = previewSource?.Template;

			if (template != null)
			{
				Columns = template.Style.Columns;
				UseAlternatedBackground = template.Style.UseCellsAlternatedBackground;
				NormalItemBackground = template.Style.CellsNormalBackground;
				AlternateItemBackground = template.Style.CellsAlternateBackground;
				cellsList.ItemsSource = previewSource.Cells;
			}
			Cells = previewSource?.Cells;
			OnPropertyChanged("PreviewSource");
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Returning the control itself lets provider lookups reach the explicit Template and
		/// SummaryTemplate members below.
		/// </summary>
		ITableTemplateProvider IProvider<ITableTemplateProvider>.GetProvidedStuff()
		{
			return this;
		}

		TableTemplate ITableTemplateProvider.Template => previewSource?.Template;

		/// <summary>
		/// Always null, because this control supplies no summary template.
		/// </summary>
		TableTemplate ITableTemplateProvider.SummaryTemplate => null;
	}
}
