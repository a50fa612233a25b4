/*
 * Holds the input for creating a template from one form component. The component is fixed at
 * construction and hidden from the property grid, while a folder id and a template name are left
 * for a property editor to fill in. The classification attributes group the two editable fields
 * under Folder Information and Template Information. The template name is marked required, with
 * its own validation message.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Designers.Forms.Editors
{
    [CategoryClassification(10, "Template Information")]
    [CategoryClassification(20, "Folder Information")]
    [ValidationRules] public sealed class CreateElementTemplateHelper
    {
        #region State

        private ISilverFormComponent _component;
        private string _folderId;
        private string _templateName;

        #endregion

        #region Properties

        [PropertyHidden] public ISilverFormComponent Component { get { return _component; } private set { _component = value; } }
        [PropertyClassification(10, "Create in Folder", "Folder Information")]
        [FolderPickerEditor(SystemFolder.Forms)] public string FolderId { get { return _folderId; } set { _folderId = value; } }
        [RequiredProperty("Template name not specified.")]
        [PropertyClassification(10, "Template Name", "Template Information")]
        public string TemplateName { get { return _templateName; } set { _templateName = value; } }

        #endregion

        #region Constructor

        public CreateElementTemplateHelper(ISilverFormComponent component)
        {
            this.Component = component;
        }

        #endregion
    }
}
