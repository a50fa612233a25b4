using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls.Matrix
{
	/// <summary>
	/// Base of the commands of a matrix header; they act through the header's matrix view.
	/// </summary>
	public abstract class HeaderCommand : ICommand
	{
		protected HeaderCommand(HeaderInfo header)
		{
			this.Header = header;
		}

		protected HeaderInfo Header { get; private set; }

		protected MatrixView View
		{
			get { return this.Header == null || this.Header.Owner == null ? null : this.Header.Owner.MatrixView; }
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter)
		{
			return this.View != null;
		}

		public void Execute(object parameter)
		{
			if (this.View != null)
				this.Execute(this.View);
		}

		protected abstract void Execute(MatrixView view);
	}

	/// <summary>
	/// Collapses an expanded header, expands a collapsed one.
	/// </summary>
	public sealed class ToggleCollapseExppandCommand : HeaderCommand
	{
		public ToggleCollapseExppandCommand(HeaderInfo header) : base(header) { }

		protected override void Execute(MatrixView view)
		{
			if (this.Header is ColumnHeaderInfo)
				view.ToggleColumnHeader(this.Header);
			else
				view.ToggleRowHeader(this.Header);
		}
	}

	/// <summary>
	/// Hides the header's dimension from the matrix.
	/// </summary>
	public sealed class HideDimensionCommand : HeaderCommand
	{
		public HideDimensionCommand(HeaderInfo header) : base(header) { }

		protected override void Execute(MatrixView view)
		{
			if (this.Header is ColumnHeaderInfo)
				view.HideColumnDimension(this.Header.Dimension);
			else
				view.HideRowDimension(this.Header.Dimension);
		}
	}

	/// <summary>
	/// Folds or unfolds the cells of the header's row.
	/// </summary>
	public sealed class ToggleExpandCollapseCellsCommand : HeaderCommand
	{
		public ToggleExpandCollapseCellsCommand(HeaderInfo header) : base(header) { }

		protected override void Execute(MatrixView view)
		{
			view.ToggleCells(this.Header);
		}
	}
}
