using System.Linq;

using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Common
{
	/// <summary>
	/// Provides a data model to be saved along with the designer being edited, as a "MetaConfiguration". The data model will
	/// servalize the properities of a designer (such as whether a decorator is minimized) so that the UI can be restored to
	/// its exact state when it was last closed.
	/// </summary>
	[DecisionsFramework.Design.ConfigurationStorage.Attributes.Writable]
	public sealed class DesignerLayout
	{
		#region Properties

		#region BottomLeftDecoratorMinimized

		private bool bottomLeftDecoratorMinimized;


		/// <summary>
		/// Gets or sets whether the bottom-left decorator is minimized.
		/// </summary>
		[DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
		public bool BottomLeftDecoratorMinimized
		{
			get { return bottomLeftDecoratorMinimized; }
			set { bottomLeftDecoratorMinimized = value; }
		}

		#endregion


		#region BottomLeftDecoratorHeight

		private double bottomLeftDecoratorHeight;


		/// <summary>
		/// Gets or sets the height of the bottom-left decorator (zero if minimized).
		/// </summary>
		[DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
		public double BottomLeftDecoratorHeight
		{
			get { return bottomLeftDecoratorHeight; }
			set { bottomLeftDecoratorHeight = value; }
		}

		#endregion


		#region BottomRightDecoratorMinimized

		private bool bottomRightDecoratorMinimized;


		/// <summary>
		/// Gets or sets whether the bottom-right decorator is minimized.
		/// </summary>
		[DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
		public bool BottomRightDecoratorMinimized
		{
			get { return bottomRightDecoratorMinimized; }
			set { bottomRightDecoratorMinimized = value; }
		}

		#endregion


		#region BottomRightDecoratorHeight

		private double bottomRightDecoratorHeight;


		/// <summary>
		/// Gets or sets the height of the bottom-right decorator (zero if minimized).
		/// </summary>
		[DecisionsFramework.Design.ConfigurationStorage.Attributes.WritableValue]
		public double BottomRightDecoratorHeight
		{
			get { return bottomRightDecoratorHeight; }
			set { bottomRightDecoratorHeight = value; }
		}

		#endregion

		#endregion
		#region Constructors

		/// <summary>
		/// Instanties a new <see cref="DesignerLayout"/>. This constructor is to satisfy the DecisionsProject serializer.
		/// </summary>
		public DesignerLayout()
		{
		}

		/// <summary>
		/// Instantiates a new <see cref="DesignerLayout"/> using the layout defined in the
		/// supplied grids, which are taken from the SilverDesignerHost.
		/// </summary>
		/// <param name="left">The left-side grid for the SilverDesignerHost.</param>
		/// <param name="right">The right-side grid for the SilverDesignerHost.</param>
		public DesignerLayout(Grid left, Grid right)
		{

			// Only the decorator placed in grid row 2 is captured; a grid with no decorator in
			// that row leaves the left values at their defaults (false and zero).
			if (left != null)
			{
				SilverDecorator leftDecorator = left.Children.OfType<SilverDecorator>().FirstOrDefault(ui => Grid.GetRow(ui) == 2);
				if (leftDecorator != null)
				{
					this.BottomLeftDecoratorMinimized = leftDecorator.IsMinimized;
					// A minimized decorator's row height no longer reflects its expanded size, so
					// the height to restore later is read from the stored default instead of the
					// row.
					if (this.BottomLeftDecoratorMinimized)
						this.BottomLeftDecoratorHeight = DesignerContext.GetDefaultDecoratorHeight(leftDecorator);
					else
						this.BottomLeftDecoratorHeight = left.RowDefinitions[2].ActualHeight;
				}
			}
			// Same capture as the left side; either grid may be null and the other is still
			// recorded.
			if (right != null)
			{
				SilverDecorator rightDecorator = right.Children.OfType<SilverDecorator>().FirstOrDefault(ui => Grid.GetRow(ui) == 2);
				if (rightDecorator != null)
				{
					this.BottomRightDecoratorMinimized = rightDecorator.IsMinimized;
					if (this.BottomRightDecoratorMinimized)
						this.BottomRightDecoratorHeight = DesignerContext.GetDefaultDecoratorHeight(rightDecorator);
					else
						this.BottomRightDecoratorHeight = right.RowDefinitions[2].ActualHeight;
				}
			}

		}

		#endregion
		#region Methods

		/// <summary>
		/// Defines the layout of the supplied Grid instances, which are taken from the SilverDesignerHost.
		/// </summary>
		/// <param name="left">The left-side grid for the SilverDesignerHost.</param>
		/// <param name="right">The right-side grid for the SilverDesignerHost.</param>
		public void SetupGrids(Grid left, Grid right)
		{
			// Mirrors the capturing constructor: the row 2 decorator is looked up the same way, so
			// layouts round-trip only between grids built with that row arrangement.
			if (left != null)
			{
				SilverDecorator leftDecorator = left.Children.OfType<SilverDecorator>().FirstOrDefault(ui => Grid.GetRow(ui) == 2);
				if (leftDecorator != null)
				{
					// IsMinimized is set before the height so the branch below reads the restored
					// state, not the decorator's previous one.
					leftDecorator.IsMinimized = this.BottomLeftDecoratorMinimized;
					// While minimized, the saved height is stored as the decorator's default
					// rather than applied to the row, so expanding it later returns to that size.
					if (leftDecorator.IsMinimized)
						DesignerContext.SetDefaultDecoratorHeight(leftDecorator, this.BottomLeftDecoratorHeight);
					else
						left.RowDefinitions[2].Height = new GridLength(this.BottomLeftDecoratorHeight);
				}
			}
			// Same restore as the left side; a null grid or missing decorator leaves that side
			// untouched.
			if (right != null)
			{
				SilverDecorator rightDecorator = right.Children.OfType<SilverDecorator>().FirstOrDefault(ui => Grid.GetRow(ui) == 2);
				if (rightDecorator != null)
				{
					rightDecorator.IsMinimized = this.BottomRightDecoratorMinimized;
					if (rightDecorator.IsMinimized)
						DesignerContext.SetDefaultDecoratorHeight(rightDecorator, this.BottomRightDecoratorHeight);
					else
						right.RowDefinitions[2].Height = new GridLength(this.BottomRightDecoratorHeight);
				}
			}
		}

		#endregion

	}
}
