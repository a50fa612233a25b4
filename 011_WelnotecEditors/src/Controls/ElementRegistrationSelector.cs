using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using Welnotec.Controls;

namespace Welnotec.Editors.Controls
{
    /// <summary>
    /// Picks one element registration: a box with the element's name and a drop-down button that
    /// opens the element tree (ElementSelectorDialog) of the current folder, or of all folders.
    /// A click on an element selects it and raises SelectedElementChanged. With CanViewCreateLink
    /// a Create link makes a new element in FolderToCreateElementRegistration (or the current
    /// folder) and selects it.
    /// </summary>
    public class ElementRegistrationSelector : UserControl, IClosable
    {
        private const string DialogTemplate =
            "<ControlTemplate TargetType=\"ContentControl\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
            "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:c=\"clr-namespace:Welnotec.Editors.Controls;assembly=Welnotec.Editors\">" +
            "<Border BorderThickness=\"1\" BorderBrush=\"Gray\" Background=\"White\"><c:ElementRegistrationTree x:Name=\"PART_Tree\" MinHeight=\"200\" MaxHeight=\"400\" /></Border>" +
            "</ControlTemplate>";

        private readonly TextBox nameBox;
        private readonly ToggleButton dropDownButton;
        private readonly Button createLink;
        private readonly Popup popup;
        private ElementSelectorDialog dialog;
        private ElementForTree selectedNode;
        private string elementId;

        public event EventHandler<ElementSelectedArgs> SelectedElementChanged;

        public ElementRegistrationSelector()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            nameBox = new TextBox() { IsReadOnly = true };
            grid.Children.Add(nameBox);

            dropDownButton = new ToggleButton() { Content = "v", MinWidth = 20 };
            dropDownButton.Click += OnDropDownButtonClick;
            Grid.SetColumn(dropDownButton, 1);
            grid.Children.Add(dropDownButton);

            createLink = new Button() { Content = "Create", Margin = new Thickness(4, 0, 0, 0), Visibility = Visibility.Collapsed };
            createLink.Click += OnCreateClick;
            Grid.SetColumn(createLink, 2);
            grid.Children.Add(createLink);

            popup = new Popup() { PlacementTarget = nameBox, Placement = PlacementMode.Bottom, StaysOpen = false };
            popup.Closed += (s, e) => dropDownButton.IsChecked = false;
            grid.Children.Add(popup);

            Content = grid;
        }

        public string ElementId
        {
            get { return elementId; }
            set { elementId = value; }
        }

        public string ElementName { get; private set; }

        public string CurrentFolderId { get; set; }

        public ElementType[] ElementRegistrationTypes { get; set; }

        public GetElementRegistrationFrom FolderFrom { get; set; }

        public BaseElementRegistrationFilter Query { get; set; }

        /// <summary>
        /// Whether the drop-down takes the selector's width; otherwise it is DialogWidth wide.
        /// </summary>
        public bool MakeSameWidth { get; set; }

        public double DialogWidth { get; set; }

        public bool CanViewCreateLink
        {
            get { return createLink.Visibility == Visibility.Visible; }
            set { createLink.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string ElementRegistrationBehavior { get; set; }

        public string FolderToCreateElementRegistration { get; set; }

        /// <summary>The folder the picker's settings root the tree at; when empty, the current folder.</summary>
        public string RootFolderId { get; set; }

        /// <summary>The shared folder, shown beside the root when the picker's settings ask for it.</summary>
        public string SharedFolderId { get; set; }

        /// <summary>
        /// Folders the tree starts from: the root folder (or the current folder) when one is known,
        /// with the shared folder beside it when set; else all folders.
        /// </summary>
        public string[] FoldersToLookup
        {
            get
            {
                string root = string.IsNullOrWhiteSpace(RootFolderId) ? CurrentFolderId : RootFolderId;
                if (string.IsNullOrWhiteSpace(root)) return null;
                return string.IsNullOrWhiteSpace(SharedFolderId) || SharedFolderId == root ? new string[] { root } : new string[] { root, SharedFolderId };
            }
        }

        /// <summary>
        /// The element picked in the tree; set by the drop-down, it also names the box.
        /// </summary>
        public ElementForTree SelectedNode
        {
            get { return selectedNode; }
            set
            {
                selectedNode = value;
                elementId = value == null ? null : value.Id;
                ShowName(value == null ? null : value.Name);
            }
        }

        /// <summary>
        /// Shows the name of the element ElementId holds; the name is looked up off the UI thread.
        /// </summary>
        public void Initialize()
        {
            string id = elementId;
            if (string.IsNullOrWhiteSpace(id))
            {
                ShowName(null);
                return;
            }
            SilverDispatcher.StartThread(() =>
            {
                string name;
                try
                {
                    ElementRegistration registration = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, id);
                    name = registration == null ? "[not found]" : registration.EntityName;
                }
                catch (Exception ex)
                {
                    name = ex.Message;
                }
                SilverDispatcher.Send(() => { if (elementId == id) ShowName(name); });
            });
        }

        private void ShowName(string name)
        {
            ElementName = name;
            nameBox.Text = name ?? string.Empty;
        }

        internal void RaiseSelectionChanged()
        {
            if (SelectedElementChanged != null)
                SelectedElementChanged(this, new ElementSelectedArgs() { ElementRegistrationId = ElementId, ElementName = ElementName });
        }

        public void Close()
        {
            popup.IsOpen = false;
        }

        private void OnDropDownButtonClick(object sender, RoutedEventArgs e)
        {
            if (popup.IsOpen)
            {
                Close();
                return;
            }
            if (dialog == null)
            {
                dialog = new ElementSelectorDialog() { Owner = this };
                dialog.Template = (ControlTemplate)XamlReader.Parse(DialogTemplate);
                popup.Child = dialog;
            }
            dialog.Width = MakeSameWidth && ActualWidth >= DialogWidth ? ActualWidth : (DialogWidth > 0 ? DialogWidth : ActualWidth);
            popup.IsOpen = true;
            dialog.EnsureSelection();
        }

        /// <summary>
        /// Creates an element of the first type in the chosen folder and selects it.
        /// </summary>
        private void OnCreateClick(object sender, RoutedEventArgs e)
        {
            string folderId = string.IsNullOrWhiteSpace(FolderToCreateElementRegistration) ? CurrentFolderId : FolderToCreateElementRegistration;
            if (string.IsNullOrWhiteSpace(folderId) || ElementRegistrationTypes == null || ElementRegistrationTypes.Length == 0)
                return;
            CreateElementDialog create = new CreateElementDialog(folderId, ElementRegistrationTypes[0], contextId =>
            {
                string newId;
                try
                {
                    newId = SilverServices.ConfigSerivce.CreateElementRegistrationFromContext(SilverServices.Context, contextId);
                }
                catch (Exception ex)
                {
                    // As the create handlers do: the error is shown and the dialog stays open for another try.
                    SilverErrorPopup.ShowExeption("Create", ex);
                    return false;
                }
                SilverDispatcher.Send(() =>
                {
                    elementId = newId;
                    selectedNode = null;
                    Initialize();
                    RaiseSelectionChanged();
                });
                return true;
            }, null, ElementRegistrationBehavior);
            create.Show();
        }
    }
}
