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
    /// as template folder is rooted at the Forms folder, and the editor attributes of the form
    /// components' properties (as on SilverDateTimePicker, DataContentBase, SilverRichTextBox,
    /// SilverDynamicDataGrid, SilverVideo, SilverFileDownload, whose WPF classes Mono can't load)
    /// name a client editor and hand it what it reads.
    /// </summary>
    public class PropertyEditorsTests
    {
        private class ComponentProperties
        {
            [DateTimeEditor, PropertyClassification(0, "Default Value", "Data")]
            public DateTime DefaultValue { get; set; }

            [StringList("OutcomePaths", "no outcome paths"), PropertyClassification(1, "Required Outcome Scenarios", "Data")]
            public string[] RequiredOnOutputs { get; set; }

            public string[] OutcomePaths { get { return new[] { "Done", "Failed" }; } }

            [RichTextInputEditor(true), PropertyClassification(2, "RichText", "Data")]
            public string XmlText { get; set; }

            [DecisionsTypePickerEditor(true), PropertyClassification(3, "Type", "Data")]
            public DecisionsType Type { get; set; }

            [FileContentPickerEditor(FileType.Binary), PropertyClassification(4, "Video File", "Data")]
            public byte[] VideoData { get; set; }

            [FilePickerEditor(FileType.File), PropertyClassification(5, "File", "Data")]
            public FileData FileContent { get; set; }
        }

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

        [Fact]
        public void ComponentPropertiesNameTheirClientEditorsAndHandOnTheirSettings()
        {
            var provider = new ReflectionContextProvider(new ComponentProperties());
            Func<string, string, object> setting = (name, key) => provider.GetEditorConfigurationValue(new[] { "Data", name }, key);

            Assert.StartsWith("Welnotec.Editors.DateAndTimeEditor,", Editor(provider, "Data", "DefaultValue"));
            Assert.Equal("default:checklist", Editor(provider, "Data", "RequiredOnOutputs"));
            Assert.Equal(new[] { "Done", "Failed" }, (string[])setting("RequiredOnOutputs", "values"));
            Assert.Equal(true, setting("XmlText", "UseDialog"));
            Assert.True((int)setting("XmlText", "Height") > 0);
            Assert.NotEmpty((string[])setting("Type", "types"));
            Assert.NotEmpty((Dictionary<EntityTypeInfo, string>)setting("Type", "userDefinedTypeFolders"));
            Assert.StartsWith("Welnotec.Editors.FilePickerEditor,", Editor(provider, "Data", "VideoData"));
            Assert.Equal(true, setting("VideoData", "contentOnly"));
            Assert.StartsWith("Welnotec.Editors.FilePickerEditor,", Editor(provider, "Data", "FileContent"));
            Assert.Equal(false, setting("FileContent", "contentOnly"));
        }
    }
}
