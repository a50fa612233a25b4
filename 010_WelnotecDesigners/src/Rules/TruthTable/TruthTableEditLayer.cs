/*
 * Wraps a popup view in a TruthTableLayerContent and shows it as a layer anchored to the target
 * element, raising IgnoreButtonClick when the content's ignore button is clicked and closing
 * itself on its close click.
 */
using System;
using System.Windows;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI;
using Welnotec.Designers;

namespace Welnotec.Designers.Rules.TruthTable
{
	public class TruthTableEditLayer : SilverLayer
	{
		public event Action IgnoreButtonClick;

		public TruthTableEditLayer(ISilverContext context, UIElement target, UIElement content, bool showIgnoreButton)
		{
			TruthTableLayerContent contentContainer = new TruthTableLayerContent(context, showIgnoreButton);
			contentContainer.Content = content;
			
			// The content's ignore click is forwarded only when the ignore button was requested.
			if (showIgnoreButton)
				contentContainer.IgnoreButtonClick += () => { if (this.IgnoreButtonClick != null) this.IgnoreButtonClick(); };

			contentContainer.CloseButtonClick += () => this.Close();

			this.Content = contentContainer;
			this.LayoutStrategy = new TruthTableEditLayerLayoutStrategy(new GlobalRectangle(target));
			this.AutoClose = true;
			this.ShowOverlay = false;
		}
	}
}
