/*
 * Copies the description, editor class name, editor type and name from an existing
 * EditorInformation and attaches one form component. ComponentEditor then edits that component
 * instead of the designer's current selection.
 */
using System;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Designers.Forms.Editors
{
    public sealed class SilverFormEditorInformation : EditorInformation
    {
        #region Properties

        public ISilverFormComponent Component { get; private set; }

        #endregion
        #region Constructor

        public SilverFormEditorInformation(EditorInformation original, ISilverFormComponent component)
        {
            // A null component throws ArgumentNullException, so every instance carries a
            // component.
            if (component == null) throw new ArgumentNullException("component");

            this.Description = original.Description;
            this.EditorClassName = original.EditorClassName;
            this.EditorType = original.EditorType;
            this.Name = original.Name;
            this.Component = component;
        }

        #endregion
    }
}
