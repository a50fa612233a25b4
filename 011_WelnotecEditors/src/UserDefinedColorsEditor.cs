/*
 * Edits a DataPair array property through one reused view model and its control. ReadValue loads
 * the stored array into the view model and builds the control; each later IsDirty change on the
 * model writes the whole color list back with SetValue.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Charting;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using Welnotec.Editors.Controls;

namespace Welnotec.Editors
{
    public class UserDefinedColorsEditor : EditorBase
    {
        #region Variables

        private DataPair[] userDefinedColors;
        private readonly UserDefinedColorsViewModel viewModel = new UserDefinedColorsViewModel(new DataPair[0]);

        #endregion

        #region Editor Base Properties

        public override PropertyEditorLabelPlacement LabelPlacement
        {
            get { return PropertyEditorLabelPlacement.Hidden; }
        }

        #endregion

        #region Editor Base Methods

        public override void ReadValue()
        {
            userDefinedColors = GetValue<DataPair[]>();

            // A null or empty value becomes a single default DataPair, so the view model always
            // gets at least one entry.
            if (userDefinedColors == null || userDefinedColors.Length == 0)
                userDefinedColors = new[] {new DataPair()};

            // Detaching first keeps repeated ReadValue calls from stacking handlers, and keeps
            // events raised while loading from reaching OnModelPropertyChanged.
            viewModel.Model.PropertyChanged -= OnModelPropertyChanged;
            viewModel.UpdateUserDefinedColors(userDefinedColors);
            viewModel.Model.PropertyChanged += OnModelPropertyChanged;

            Content = new UserDefinedColorsEditorControl(viewModel);
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Top;
        }

        #endregion

        #region UI Events

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsDirty triggers a write-back, which copies the full Colors sequence into a new
            // array.
            if (e.PropertyName == "IsDirty")
                SetValue(viewModel.Colors.ToArray());
        }

        #endregion
    }
}
