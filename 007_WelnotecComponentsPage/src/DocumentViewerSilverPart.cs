/*
 * Page part for a document viewer that holds a configured document id and renders only placeholder
 * text. In the designer it shows a bracketed label, and in runtime or preview mode it shows a
 * notice pointing to the HTML portal. Validation adds a fatal issue when the id is missing, on top
 * of what the base part reports.
 */
namespace Welnotec.Components.Page {

    using NorbeTix.UI.Forms;
    using NorbeTix.UI.Controls;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using System.Windows;
    using System.Linq;
    using DecisionsFramework;
    using NorbeTix.UI.Core.FormDesignerModel;
    using DecisionsFramework.Design.ConfigurationStorage.Attributes;
    using DecisionsFramework.Design.Properties;
    using DecisionsFramework.ServiceLayer;
    using DecisionsFramework.ServiceLayer.Utilities;
    public class DocumentViewerSilverPart : SilverPart, IValidationSource {

        private string documentId;

        /// <summary>
        /// The setter raises a change notification under the property's name, the same name
        /// GetValidationIssues uses to attach its issue to this field.
        /// </summary>
        [WritableValue]
        [PropertyClassification(11, "Document Id", new string[] { "Common Properties" })]
        public string DocumentId
        {
            get
            {
                return documentId;
            }

            set
            {
                documentId = value;
                OnPropertyChanged("DocumentId");
            }
        }

        public DocumentViewerSilverPart()
        {
            // Default size of 200 by 200 for the part.
            this.RequestedHeight = 200;
            this.RequestedWidth = 200;
        }


        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            Border border = new Border();
            TextBlock textBlock = new TextBlock();
            textBlock.Text = "[Document Viewer]";
            textBlock.TextWrapping = TextWrapping.Wrap;
            border.Child = textBlock;
            this.Content = border;

            // The label is set before this check, so design mode keeps it; only runtime and
            // preview swap it for the notice.
            if (this.IsInRuntimeMode || this.IsInPreviewMode)
                textBlock.Text = "Document Viewer View is only available in HTML portal";
        }



        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Base issues come first, and the id check only appends to them.
            issues.AddRange(base.GetValidationIssues());

            // Null and empty both count as missing, but a string of spaces passes.
            if (string.IsNullOrEmpty(DocumentId))
                issues.Add(new ValidationIssue(this, "Document Id must be supplied", null, BreakLevel.Fatal, "DocumentId"));

            return issues.ToArray();
        }
    }
}
