/*
 * Supplies the text merge editor with the calculated fields as strings, building on the base
 * loader created for a session.
 */
using System;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Text;
using DecisionsFramework.Design.Text.CellMerge;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls.RichText;
using C1.Silverlight.RichTextBox.Documents;
using DecisionsFramework;

namespace Welnotec.Designers.TextMerge
{
    public class TextMergeDataLoader : BaseTextMergeDataLoader, IMergeCalculatedDataLoader
    {
		public TextMergeDataLoader(string textMergeSessionId)
			: base(textMergeSessionId)
		{
		}

		string[] IMergeCalculatedDataLoader.LoadCalculateData()
		{
			// Without a session id there is nothing to load, and null is returned.
			if (String.IsNullOrEmpty(this.textMergeSessionId))
				return null;

			// The service call is made only off the UI thread; calling this from the UI thread
			// throws.
			if (SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");

			return SilverServices.TextMergeEditService.GetCalculatedFields(SilverServices.Context);
		}
    }
}
