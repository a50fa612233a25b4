using System;
using System.Collections.Generic;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Designers.Forms.Editors;
using Xunit;

namespace Welnotec.Designer.Tests
{
    /// <summary>
    /// The editor the property grid picks for a property, and the settings handed to it: the save
    /// as template folder is rooted at the Forms folder.
    /// </summary>
    public class PropertyEditorsTests
    {
        private static string Editor(IContextProvider provider, string category, string name)
        {
            foreach (ContextNode node in provider.GetChildrenNodes(new[] { category }))
                if (node.Name == name)
                    return ((ContextPropertyNode)node).EditorClassName;
            return null;
        }

        [Fact]
        public void TemplateFolderPickerIsRootedAtTheFormsFolder()
        {
            var provider = new ReflectionContextProvider(new CreateElementTemplateHelper(null));
            Assert.StartsWith("Welnotec.Editors.FolderPickerEditor,", Editor(provider, "Folder Information", "FolderId"));
            Assert.Equal(SystemFolder.Forms, provider.GetEditorConfigurationValue(new[] { "Folder Information", "FolderId" }, "rootSystemFolder"));
        }
    }
}
