/*
 * Page part that shows a folder tree (navTree) and a navigate button (btnNavigate), and opens the
 * chosen folder through the local navigation service. Designers set the stored properties, and the
 * part reacts to change notifications named after them. A mode change shows or hides the button. A
 * root-folder change pushes the effective root into the tree. Outside design mode, InitializePart
 * hooks the tree's click and selection events. In OnSelect mode a click on a node opens its
 * folder, while in OnClick mode the selected node is opened only when the button is pressed.
 * Either way, only folder nodes with a non-blank ID lead anywhere.
 */
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Controls.Timber;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Components.Navigation
{
  public partial class NavigationTreePart : SilverPart
  {
    public NavigationTreePart()
    {
      InitializeComponent();
      RequestedWidth = 150.0;
      RequestedHeight = 200.0;
    }

    [WritableValue]
    [PropertyClassification (0, "Data Name", new[] { "Settings" })]
    public string DataName
    {
      get { return dataName; }
      set
      {
        dataName = value;
        OnPropertyChanged ("DataName");
      }
    }

    [WritableValue]
    [PropertyClassification (10, "Specify root folder", new[] { "Navigation Tree" })]
    public bool SpecifyRootFolder
    {
      get { return specifyRootFolder; }
      set
      {
        // The equality guard stops repeated assignments from raising change notifications that
        // would rebuild the tree root for no reason.
        if ( specifyRootFolder == value )
          return;
        specifyRootFolder = value;
        OnPropertyChanged ("SpecifyRootFolder");
      }
    }

    [WritableValue]
    [PropertyClassification (20, "Root folder", new[] { "Navigation Tree" })]
    [PropertyHiddenByValue ("SpecifyRootFolder", true, false)]
    [FolderPickerEditor]
    public string RootFolderId
    {
      get { return rootFolderId; }
      set
      {
        if ( rootFolderId == value )
          return;
        rootFolderId = value;
        OnPropertyChanged ("RootFolderId");
      }
    }

    [WritableValue]
    [PropertyClassification (30, "Navigation mode", new[] { "Navigation Tree" })]
    public NavigationTreeMode NavigationMode
    {
      get { return navigationMode; }
      set
      {
        if ( navigationMode == value )
          return;
        navigationMode = value;
        OnPropertyChanged ("NavigationMode");
      }
    }

    [WritableValue]
    [PropertyClassification (40, "Navigate in window", new[] { "Navigation Tree" })]
    public bool NavigateInWindow
    {
      get { return navigateInWindow; }
      set
      {
        if ( navigateInWindow == value )
          return;
        navigateInWindow = value;
        OnPropertyChanged ("NavigateInWindow");
      }
    }

    [WritableValue]
    [PropertyClassification (-5, "Css Class", new string[] { "View" })]
    [SelectStringEditor ("CssClassList")]
    public string CssClass
    {
      get => cssClass;
      set
      {
        cssClass = value;
        OnPropertyChanged ("CssClass");
      }
    }
    private string cssClass;
    private bool specifyRootFolder = false;
    private string rootFolderId = string.Empty;
    /// <summary>
    /// Starts in OnSelect, and btnNavigate's visibility is only adjusted when a NavigationMode
    /// change notification arrives.
    /// </summary>
    private NavigationTreeMode navigationMode = NavigationTreeMode.OnSelect;
    private bool navigateInWindow = false;
    private string dataName;

    protected override void OnPropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      base.OnPropertyChanged (sender, e);

      if ( e.PropertyName == "NavigationMode" )
      {
        // For example, switching to OnClick makes the button Visible, and any other mode collapses
        // it. The control is written only when its visibility actually differs.
        var modeVisibility = navigationMode == NavigationTreeMode.OnClick ? Visibility.Visible : Visibility.Collapsed;

        if ( modeVisibility != btnNavigate.Visibility )
          btnNavigate.Visibility = modeVisibility;
      }

      // Both properties decide the tree root, so a change to either one recomputes it.
      if ( e.PropertyName == "RootFolderId" || e.PropertyName == "SpecifyRootFolder" )
      {
        UpdateRootFolder ();
      }
    }

    public override void InitializePart (PageContext context)
    {
      base.InitializePart (context);

      // In the designer the tree is made hit-test invisible, so clicks select the part instead of
      // tree nodes, and no navigation handlers are attached.
      if ( IsInDesignMode )
        LayoutRoot.IsHitTestVisible = false;
      else
      {
        // Removing each handler before adding it keeps a single subscription even if
        // InitializePart runs more than once.
        navTree.NodeClicked -= OnNavigationTreeNodeClicked;
        navTree.NodeClicked += OnNavigationTreeNodeClicked;

        navTree.SelectedNodeChanged -= OnNavigationTreeNodeChanged;
        navTree.SelectedNodeChanged += OnNavigationTreeNodeChanged;

        // Raises a selection change with no node, so the button starts disabled until a folder
        // node is selected.
        OnNavigationTreeNodeChanged (navTree, new SilverTreeNodeEventArgs {Node = null, Tree = navTree});
      }
    }

    private void OnNavigationTreeNodeChanged (object sender, SilverTreeNodeEventArgs args)
    {
      // The button is enabled only for folder nodes, so the root node and an empty selection leave
      // it disabled.
      btnNavigate.IsEnabled = args.Node != null && args.NodeModel is NavigationNodeModel;
    }

    private void OnNavigationTreeNodeClicked (object sender, SilverTreeNodeEventArgs e)
    {
      // In OnClick mode a node click only selects the node, and navigation waits for the button.
      if ( NavigationMode != NavigationTreeMode.OnSelect )
        return;

      Navigate (e.Node);
    }

    private void OnNavigateButtonClick (object sender, RoutedEventArgs e)
    {
      if ( NavigationMode != NavigationTreeMode.OnClick )
        return;

      if ( navTree.SelectedNode == null )
        return;

      Navigate (navTree.SelectedNode);
    }

    /// <summary>
    /// Shared by both modes. The cast filters out the root node and any other node type, and a
    /// blank FolderId also ends the call without navigating.
    /// </summary>
    private void Navigate (SilverNode node)
    {
      var nodeModel = node.NodeData as NavigationNodeModel;
      if ( nodeModel == null || string.IsNullOrWhiteSpace (nodeModel.FolderId) )
        return;

      // NavigateInWindow chooses a separate window over opening the folder in place.
      if ( NavigateInWindow )
        LocalServicesHelper.NavigationService.OpenFolderInWindow (nodeModel.FolderId, false);
      else
        LocalServicesHelper.NavigationService.OpenFolder (nodeModel.FolderId);
    }

    private void UpdateRootFolder()
    {
      // For example, with SpecifyRootFolder false the tree gets an empty root even if RootFolderId
      // holds a value, and that stored value returns once the flag is set again.
      navTree.RootFolderId = specifyRootFolder ? rootFolderId : string.Empty;
    }
  }
}
