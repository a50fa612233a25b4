/*
 * Object editor that sends the browser page to a URL when it is executed. Initialize keeps the
 * OpenUrlEditorInformation supplied by the framework. Execute navigates the hosting window to its
 * URL, or opens it in a new window when InNewWindow is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Flow.Service.Edit;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Properties;
using System.Windows.Browser;

namespace Welnotec.Designers.Flows.Editors
{
    public class OpenURLEditor : BaseObjectEditor, IObjectEditorCustomUI
    {
        DecisionsFramework.Design.Flow.Service.Edit.OpenUrlEditorInformation editorInformation;
        public override void Initialize(ISilverContext context, DecisionsFramework.Design.Properties.IContextProvider provider, EditorInformation information)
        {
            base.Initialize(context, provider, information);
            this.editorInformation = information as OpenUrlEditorInformation;
        }

        public void Execute(ISilverContext context)
        {
            // The URL may be relative or absolute, and the "_blank" target asks for a new window.
            if (editorInformation.InNewWindow)
                HtmlPage.Window.Navigate(new Uri(editorInformation.URL, UriKind.RelativeOrAbsolute), "_blank");
            else
                HtmlPage.Window.Navigate(new Uri(editorInformation.URL, UriKind.RelativeOrAbsolute));
        }
    }
}
