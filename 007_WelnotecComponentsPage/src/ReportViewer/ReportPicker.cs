/*
 * Hosts a HybridReportLookup inside a property-grid editor and keeps it in step with the edited
 * string property. Initialize builds and styles the lookup and wires its ReportSelected event to
 * SetValue; ReadValue pushes the stored id back into it. Initialize must run before ReadValue,
 * because ReadValue dereferences the selector field that only Initialize assigns.
 */
using System.Windows;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Components.Page.ReportViewer {
    public class ReportPicker : EditorBase {
		protected HybridReportLookup selector;

        public ReportPicker() : base() { }

        public override NorbeTix.UI.Core.PropertyEditorLabelPlacement LabelPlacement
        {
            get
            {
                return NorbeTix.UI.Core.PropertyEditorLabelPlacement.OnLeft;
            }
        }

        public override void ReadValue()
        {
            // firstTime is captured before the id is assigned, so the lookup's own
            // Initialize(false) runs only while no id has been set yet. If the stored value is
            // itself null, the next read counts as a first time again.
            bool firstTime = this.selector.SelectedReportId == null;
            this.selector.SelectedReportId = GetValue<string>();
            if(firstTime) this.selector.Initialize(false);
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
		{
			selector = new HybridReportLookup() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, ShowCurrentFolder = true, ShowRootFolder=true };
			selector.MakeSameWidth = false; 
			selector.DialogWidth = 310;
            // A report picked in the lookup is written straight back to the edited property as its
            // id.
            selector.ReportSelected += (sender, e) =>
            {
                this.SetValue(e.ReportId);
            };
			NorbeTix.UI.Themes.ThemeManager.SetStyleKey(selector, "HybridReportLookupStyle");

			this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			this.Content = selector;
			base.Initialize(provider, context);
		}
	}

	public class FolderReportPicker : ReportPicker {
		public FolderReportPicker() : base() { }
	}
}
