/*
 * Supplies the editing UI for property-editor contexts through one shared instance:
 * EditEntityDialog windows built from either a context id or a ContextBuilder, and an
 * EditEntityPanel built from a context id.
 */
using System;
using DecisionsFramework.ServiceLayer.Actions.Common;
using Welnotec.Host.Actions.UI;
using NorbeTix.UI.Controls.PropertyGrid;
using System.Windows;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;

namespace Welnotec.Host.LocalServices
{
	sealed class EditObjectService : IEditObjectService
	{
        public static readonly EditObjectService Instance;

		private EditObjectService() { }

        /// <summary>
        /// The static constructor creates the single instance before first use; the private
        /// constructor blocks any others.
        /// </summary>
        static EditObjectService()
        {
            Instance = new EditObjectService();
        }

        public SilverChildWindow GetEditObjectDialog(string contextId, PropertyEditorType editorType, string title, Size defaultSize)
		{
			// Both dialog overloads pass the same empty first argument and differ only in how the
			// context is supplied.
			return new EditEntityDialog(String.Empty, contextId, editorType, title, defaultSize);
		}

        public SilverChildWindow GetEditObjectDialog(ContextBuilder contextBuilder, PropertyEditorType editorType, string title, Size defaultSize)
		{
			return new EditEntityDialog(String.Empty, contextBuilder, editorType, title, defaultSize);
		}

		public EditEntityPanel GetEditObjectPanel(string contextId)
		{
			return new EditEntityPanel(contextId);
		}
	}
}
