using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.ServiceLayer.Services.Image;
using Welnotec.Components.Page.Components;
using System;

namespace Welnotec.Designers.Forms.QuickAdd
{
    /// <summary>
	/// Updates a <see cref="ConfigurableButton"/> with an image from the image picker
	/// </summary>
	internal sealed class ConfigurableButtonImageUpdater : IImageUpdater
	{
		/// <summary>
		/// Holds the one button that will receive the picked image and be added.
		/// </summary>
		public ConfigurableButtonImageUpdater(ConfigurableButton button)
		{
			if (button == null)
				throw new ArgumentNullException("button");
			this.button = button;
		}

		/// <summary>
		/// Updates the image in the button
		/// </summary>
		/// <param name="source"></param>
		/// <param name="context"></param>
		public void UpdateImage(ImageInfo source, FormQuickAddContext context)
		{
			// Sets the type again so the button shows as an image button even if it was changed
			// after the picker opened.
			this.button.SelectedButtonType = ButtonType.Image;
			this.button.Image = source;
			// Without an add action the button is updated but never added to the design.
			if (context != null && context.AddComponentAction != null)
				context.AddComponentAction(this.button);
		}

		private ConfigurableButton button = null;
	}
}
