using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Base of the controls that open a drop-down: ContentElement is shown in a layer attached to
	/// RootElement, placed by the offsets and alignments that InitializeContent sets (see
	/// AttachedLayoutStrategy); by default it opens below the control's left corner. A click
	/// outside closes it unless autoClose is turned off. Content inside may close it through
	/// IClosable.
	/// </summary>
	public abstract class SilverDropDown : Control, IClosable
	{
		/// <summary>
		/// Whether a click outside the open drop-down closes it.
		/// </summary>
		protected bool autoClose = true;
		protected double offsetLeft, offsetTop, offsetRight, offsetBottom;
		protected HorizontalAlignment horizontalAlignment;
		protected VerticalAlignment verticalAlignment;
		protected bool makeSameWidth, makeSameHeight;

		/// <summary>
		/// True while the drop-down is open.
		/// </summary>
		protected bool shown;
		private SilverDropDownLayer layer;

		protected SilverDropDown()
		{
			this.InitializeContent();
		}

		/// <summary>
		/// Sets the placement of the drop-down.
		/// </summary>
		protected virtual void InitializeContent()
		{
			this.offsetLeft = 0;
			this.offsetTop = double.NaN;
			this.offsetRight = double.NaN;
			this.offsetBottom = 0;
			this.horizontalAlignment = HorizontalAlignment.Left;
			this.verticalAlignment = VerticalAlignment.Top;
			this.makeSameWidth = false;
			this.makeSameHeight = false;
		}

		/// <summary>
		/// What the drop-down shows.
		/// </summary>
		protected abstract FrameworkElement ContentElement { get; }

		/// <summary>
		/// What the drop-down is attached to.
		/// </summary>
		protected virtual FrameworkElement RootElement
		{
			get { return this; }
		}

		public bool IsDropDownOpen
		{
			get { return this.layer != null && this.layer.IsShown; }
		}

		public event EventHandler DropDownOpened;

		public event EventHandler DropDownClosed;

		protected void OpenDropDown()
		{
			if (this.IsDropDownOpen || this.ContentElement == null)
				return;
			this.layer = new SilverDropDownLayer { AutoClose = this.autoClose, Content = this.ContentElement };
			this.layer.AfterShow += (s, a) =>
			{
				this.shown = true;
				this.OnDropDownOpened();
			};
			this.layer.AfterClose += this.OnLayerClosed;
			this.layer.Show(this.RootElement, this.offsetLeft, this.offsetTop, this.offsetRight, this.offsetBottom, this.makeSameWidth, this.makeSameHeight, this.horizontalAlignment, this.verticalAlignment);
		}

		protected void CloseDropDown()
		{
			if (this.IsDropDownOpen)
				this.layer.Close();
		}

		/// <summary>
		/// Closes the drop-down (for content that only knows its owner as IClosable).
		/// </summary>
		public void Close()
		{
			this.CloseDropDown();
		}

		private void OnLayerClosed(object sender, SilverLayerEventArgs args)
		{
			SilverDropDownLayer closed = (SilverDropDownLayer)sender;
			closed.Content = null;
			if (closed == this.layer)
			{
				this.layer = null;
				this.shown = false;
			}
			this.OnDropDownClosed();
		}

		protected virtual void OnDropDownOpened()
		{
			if (this.DropDownOpened != null)
				this.DropDownOpened(this, EventArgs.Empty);
		}

		protected virtual void OnDropDownClosed()
		{
			if (this.DropDownClosed != null)
				this.DropDownClosed(this, EventArgs.Empty);
		}
	}
}
