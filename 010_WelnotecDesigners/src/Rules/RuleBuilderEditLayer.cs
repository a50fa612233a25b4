/*
 * A popup layer that shows edit content for a rule builder element. The content is wrapped in
 * RuleBuilderLayerContent, and the layer is placed next to the target by
 * RuleBuilderEditLayerLayoutStrategy.
 */
using NorbeTix.UI.Controls.Layers;
using System.Windows;
using System;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;

namespace Welnotec.Designers.Rules
{
	public class RuleBuilderEditLayer : SilverLayer
	{
		public RuleBuilderEditLayer(ISilverContext context, UIElement target, UIElement content, bool wizardMode, string customButton = null)
		{
			var container = new RuleBuilderLayerContent(context, wizardMode, customButton) { Content = content };
			// The Next click reaches WizardNextClick only in wizard mode or when a custom button
			// label is given. In other cases nothing is connected to it.
			if (wizardMode || !string.IsNullOrWhiteSpace(customButton))
			{
				container.NextButtonClick += () =>
				{
					if (this.WizardNextClick != null)
						this.WizardNextClick();
				};
			}
			container.CloseButtonClick += () =>
			{
				this.Close();
			};
			this.Content = container;
			
            this.LayoutStrategy = new RuleBuilderEditLayerLayoutStrategy(new GlobalRectangle(target));
            this.AutoClose = true;
            this.ShowOverlay = false;
		}

		public event Action WizardNextClick;
	}
}
