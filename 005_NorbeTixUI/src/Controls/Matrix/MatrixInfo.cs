using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DecisionsFramework.Design.Report.Matrix;

namespace NorbeTix.UI.Controls.Matrix
{
	/// <summary>
	/// The model of a matrix view: the trees of row and column headers and the cells at their
	/// leaf intersections.
	/// </summary>
	public class MatrixInfo
	{
		private int nextHeaderId;

		public MatrixInfo()
		{
			this.Rows = new List<HeaderInfo>();
			this.Columns = new List<HeaderInfo>();
			this.Cells = new List<CellInfo>();
			this.CellBorderBrush = new SolidColorBrush(Colors.LightGray);
		}

		public MatrixView MatrixView { get; set; }

		/// <summary>
		/// The top level row headers.
		/// </summary>
		public List<HeaderInfo> Rows { get; private set; }

		/// <summary>
		/// The top level column headers.
		/// </summary>
		public List<HeaderInfo> Columns { get; private set; }

		public List<CellInfo> Cells { get; private set; }

		public Brush CellBorderBrush { get; set; }

		public void Clear()
		{
			this.Rows.Clear();
			this.Columns.Clear();
			this.Cells.Clear();
			this.nextHeaderId = 0;
		}

		public ColumnHeaderInfo BuildColumn(string caption, DataDimension dimension)
		{
			return new ColumnHeaderInfo { Caption = caption, Dimension = dimension, Owner = this, Id = this.nextHeaderId++ };
		}

		public RowHeaderInfo BuildRow(string caption, DataDimension dimension)
		{
			return new RowHeaderInfo { Caption = caption, Dimension = dimension, Owner = this, Id = this.nextHeaderId++ };
		}

		public void AddRow(RowHeaderInfo row)
		{
			AddTopLevel(this.Rows, row);
		}

		public void AddColumn(ColumnHeaderInfo column)
		{
			AddTopLevel(this.Columns, column);
		}

		private static void AddTopLevel(List<HeaderInfo> headers, HeaderInfo header)
		{
			header.Index = headers.Count;
			if (headers.Count > 0)
			{
				header.Previous = headers[headers.Count - 1];
				headers[headers.Count - 1].Next = header;
			}
			headers.Add(header);
		}

		/// <summary>
		/// Adds the cell, and lists it with its row and its column.
		/// </summary>
		public void AddCell(CellInfo cell)
		{
			this.Cells.Add(cell);
			if (cell.OwningRow != null)
				cell.OwningRow.Cells.Add(cell);
			if (cell.OwningColumn != null)
				cell.OwningColumn.Cells.Add(cell);
		}

		/// <summary>
		/// Every column header at any level; maxDepth is the deepest level.
		/// </summary>
		public List<HeaderInfo> GetAllColumns(out int maxDepth)
		{
			return Flatten(this.Columns, out maxDepth);
		}

		public List<HeaderInfo> GetAllRows(out int maxDepth)
		{
			return Flatten(this.Rows, out maxDepth);
		}

		private static List<HeaderInfo> Flatten(IEnumerable<HeaderInfo> headers, out int maxDepth)
		{
			List<HeaderInfo> all = new List<HeaderInfo>();
			Stack<HeaderInfo> pending = new Stack<HeaderInfo>(headers.Reverse());
			maxDepth = 0;
			while (pending.Count > 0)
			{
				HeaderInfo header = pending.Pop();
				all.Add(header);
				maxDepth = Math.Max(maxDepth, header.Level);
				for (int i = header.Children.Count - 1; i >= 0; i--)
					pending.Push(header.Children[i]);
			}
			return all;
		}

		/// <summary>
		/// The leaf column headers, left to right.
		/// </summary>
		public List<HeaderInfo> GetFinalColumns()
		{
			int depth;
			return Flatten(this.Columns, out depth).Where(h => !h.HasChildren).ToList();
		}

		public List<HeaderInfo> GetFinalRows()
		{
			int depth;
			return Flatten(this.Rows, out depth).Where(h => !h.HasChildren).ToList();
		}

		/// <summary>
		/// The cells whose row is the row header or below it, and whose column is the column
		/// header or below it.
		/// </summary>
		public IEnumerable<CellInfo> GetAllCells(HeaderInfo row, HeaderInfo column)
		{
			return this.Cells.Where(c => IsAtOrBelow(c.OwningRow, row) && IsAtOrBelow(c.OwningColumn, column));
		}

		private static bool IsAtOrBelow(HeaderInfo header, HeaderInfo ancestor)
		{
			for (HeaderInfo current = header; current != null; current = current.Parent)
				if (current == ancestor)
					return true;
			return false;
		}
	}
}
