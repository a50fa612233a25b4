using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Report.Matrix;

namespace NorbeTix.UI.Controls.Matrix
{
	/// <summary>
	/// One cell of a matrix: the intersection of a row and a column header, with the value it
	/// shows (as Caption), and for rich cells the display items laid out ItemsPerRow across.
	/// </summary>
	public class CellInfo
	{
		public CellInfo()
		{
			this.CellDisplayData = new List<IntersectionDisplayData>();
			this.ItemWidth = double.NaN;
			this.ItemHeight = double.NaN;
			this.ItemsPerRow = 1;
		}

		/// <summary>
		/// The cell of an intersection, its value shown with the format.
		/// </summary>
		public CellInfo(IntersectionData intersection, string format)
			: this()
		{
			this.Intersection = intersection;
			this.Format = format;
			if (intersection == null)
				return;
			this.Row = intersection.Row;
			this.Column = intersection.Column;
			this.ComputedValue = intersection.ComputedValue;
			this.DataRowCount = intersection.DataRowCount;
			if (intersection.DisplayData != null)
				this.CellDisplayData.AddRange(intersection.DisplayData);
			this.Caption = this.ComputedValue.HasValue
				? (string.IsNullOrEmpty(format) ? this.ComputedValue.Value.ToString() : this.ComputedValue.Value.ToString(format))
				: string.Empty;
		}

		public IntersectionData Intersection { get; private set; }
		public DataDimension Row { get; private set; }
		public DataDimension Column { get; private set; }
		public double? ComputedValue { get; private set; }
		public int DataRowCount { get; private set; }
		public string Format { get; private set; }

		/// <summary>
		/// The value the cell stands for.
		/// </summary>
		public double? Value
		{
			get { return this.ComputedValue; }
		}

		public string Caption { get; set; }

		public DataDimensionType DimensionType { get; set; }

		public HeaderInfo OwningRow { get; set; }

		public HeaderInfo OwningColumn { get; set; }

		public bool IsCollapsed { get; set; }

		public double Width { get; set; }

		public double Height { get; set; }

		public List<IntersectionDisplayData> CellDisplayData { get; private set; }

		public MatrixCellSizeMode ItemSizeMode { get; set; }

		public double ItemWidth { get; set; }

		public double ItemHeight { get; set; }

		public int ItemsPerRow { get; set; }

		/// <summary>
		/// Where the cell sits: across its column and down its row.
		/// </summary>
		public Rect Bound
		{
			get
			{
				Rect column = this.OwningColumn == null ? Rect.Empty : this.OwningColumn.Bound;
				Rect row = this.OwningRow == null ? Rect.Empty : this.OwningRow.Bound;
				double x = column.IsEmpty ? 0 : column.X;
				double y = row.IsEmpty ? 0 : row.Y;
				double width = column.IsEmpty ? this.Width : column.Width;
				double height = row.IsEmpty ? this.Height : row.Height;
				return new Rect(x, y, width, height);
			}
		}

		/// <summary>
		/// The view of the cell, sized and placed on the canvas from Bound: a rich view when the
		/// cell has display items, a text view otherwise.
		/// </summary>
		public FrameworkElement BuildVisual()
		{
			Control view = this.CellDisplayData.Count > 0 ? (Control)new CellInfoRichView(this) : new CellInfoView(this);
			Rect rect = this.Bound;
			view.Width = rect.Width;
			view.Height = rect.Height;
			Canvas.SetLeft(view, rect.Left);
			Canvas.SetTop(view, rect.Top);
			return view;
		}
	}

	/// <summary>
	/// Shows a cell's caption.
	/// </summary>
	public class CellInfoView : ContentControl
	{
		public CellInfoView(CellInfo cellInfo)
		{
			this.CellInfo = cellInfo;
			this.DataContext = cellInfo;
			this.Content = new TextBlock { Text = cellInfo.Caption, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
		}

		public CellInfo CellInfo { get; private set; }
	}

	/// <summary>
	/// Shows a cell's display items (RichCellItem views) in a MatrixFlexPanel.
	/// </summary>
	public class CellInfoRichView : ContentControl
	{
		private readonly MatrixFlexPanel items = new MatrixFlexPanel();

		public CellInfoRichView()
		{
			this.Content = this.items;
		}

		public CellInfoRichView(CellInfo cellInfo)
			: this()
		{
			this.DataContext = cellInfo;
			this.SetData();
		}

		/// <summary>
		/// The cell shown (the DataContext).
		/// </summary>
		public CellInfo CellInfo
		{
			get { return this.DataContext as CellInfo; }
		}

		/// <summary>
		/// Builds the item views of the cell in the DataContext.
		/// </summary>
		protected void SetData()
		{
			this.items.Children.Clear();
			CellInfo cell = this.CellInfo;
			if (cell == null)
				return;
			this.items.ItemsPerRow = cell.ItemsPerRow;
			this.items.ItemWidth = cell.ItemWidth;
			this.items.ItemHeight = cell.ItemHeight;
			foreach (IntersectionDisplayData data in cell.CellDisplayData)
				this.items.Children.Add(new RichCellItem { DataContext = data });
		}
	}
}
