using DecisionsFramework.Design;
using System.Collections.Generic;
using System.Windows;

namespace NorbeTix.UI.Tree
{
    /// <summary>
    /// Lets a node take part once its template children are loaded.
    /// </summary>
    public interface ISilverNodeModelWithProcessOfTemplate
    {

        /// <summary>
        /// Names of template parts this node wants to receive.
        /// </summary>
        string[] TemplateChildren
        {
            get;
        }

        /// <summary>
        /// This gives the container node an opportunity to tie in it's own logic with
        /// the loaded child nodes.
        /// </summary>
        /// <param name="templateChildren">List of template child nodes.</param>
        void ProcessTemplate(IDictionary<string, DependencyObject> templateChildren);

    }
}
