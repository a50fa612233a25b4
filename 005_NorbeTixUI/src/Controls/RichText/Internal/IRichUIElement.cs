/*
 * A rich text element stored as XML through SetElement and GetElement; it offers separate runtime
 * and design-time inline views, takes a design container, and can show a context menu or run an
 * action.
 */
using System.Xml.Linq;
using C1.Silverlight.RichTextBox.Documents;
namespace NorbeTix.UI.Controls.RichText.Internal
{
	interface IRichUIElement
	{

		void SetElement(XElement element);
		XElement GetElement();

		void ShowContextMenu();

		void RunAction();

    C1Inline GetRuntimeView();

    C1Inline GetDesignTimeView();

    void SetDesignContainer(C1Inline container);
	}
}
