using System.IO;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Data.DataTypes;

namespace Welnotec.Host.Actions.UI
{
    /// <summary>
    /// Shows two files side by side, each under its header text, each in an InternalViewer chosen
    /// by the extension of its file name.
    /// </summary>
    public class TwoFilesInternalViewer : UserControl
    {
        public TwoFilesInternalViewer(FileData leftFile, FileData rightFile, string leftHeaderText, string rightHeaderText)
        {
            Grid layoutRoot = new Grid();
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layoutRoot.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layoutRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            AddSide(layoutRoot, 0, leftFile, leftHeaderText);
            AddSide(layoutRoot, 1, rightFile, rightHeaderText);
            this.Content = layoutRoot;
        }

        private static void AddSide(Grid layoutRoot, int column, FileData file, string headerText)
        {
            TextBlock header = new TextBlock { Text = headerText ?? (file != null ? file.FileName : string.Empty), Margin = new Thickness(4), FontWeight = FontWeights.Bold };
            Grid.SetColumn(header, column);
            layoutRoot.Children.Add(header);

            // A missing file leaves its side empty, as InternalViewer does for null data.
            InternalViewer viewer = file == null
                ? new InternalViewer()
                : new InternalViewer(file.Contents, GetExtension(file.FileName));
            viewer.Margin = new Thickness(4);
            Grid.SetColumn(viewer, column);
            Grid.SetRow(viewer, 1);
            layoutRoot.Children.Add(viewer);
        }

        private static string GetExtension(string fileName)
        {
            // InternalViewer matches extensions in lower case and without the leading dot.
            if (string.IsNullOrEmpty(fileName)) return string.Empty;
            return Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant();
        }
    }
}
