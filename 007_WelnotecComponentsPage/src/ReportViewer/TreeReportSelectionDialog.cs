/*
 * Runs a template-based report picker. When its template supplies a PART_Tree control, it builds a
 * root node model from the Owner's settings, attaches that model to the tree, and listens for
 * selection changes, clicks and the Escape key. The tree's Loaded event and the model's
 * Initialized event can arrive in either order, so the treeLoaded flag and chained handlers defer
 * selection until both have occurred. Selecting a report or snapshot node copies its id, cleaned
 * name and snapshot flag into the dialog and pushes the name back to the Owner. Clicking such a
 * node closes a closable Owner, and so does pressing Escape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Tree;
using Welnotec.Components.Page.ReportViewer.Controls;

namespace Welnotec.Components.Page.ReportViewer
{
  public class TreeReportSelectionDialog : ContentControl
  {
    private SilverTree tree;

    private bool treeLoaded;

    private IReportSelector owner;
    public IReportSelector Owner
    {
      get { return owner; }
      set { owner = value; }
    }
    private string selectedReportId;
    public string SelectedReportId
    {
      get { return selectedReportId; }
      protected set { selectedReportId = value; }
    }
    private string selectedReportName;
    public string SelectedReportName
    {
      get { return selectedReportName; }
      protected set { selectedReportName = value; }
    }
    private bool isSnapshotSelected;
    public bool IsSnapshotSelected
    {
      get { return isSnapshotSelected; }
      protected set { isSnapshotSelected = value; }
    }

    private ReportRootNodeModel rootNodeModel;
    internal ReportRootNodeModel RootNodeModel
    {
      get { return rootNodeModel; }
      private set { rootNodeModel = value; }
    }


    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // When a template is re-applied, handlers and the root model are first detached from the
      // previous tree part.
      if (tree != null)
        ResetTree();

      tree = (SilverTree)GetTemplateChild("PART_Tree");
      if (tree != null)
        InitializeTree();
    }

    internal void InitializeTree()
    {
      // Without an Owner there is nothing to configure, so the tree is left without a model.
      if (Owner == null)
        return;

      if (tree == null)
        return;

      // create the root tree model
      EnsureModel();

      // initialize the tree model
      if (RootNodeModel.Model.IsInitialized)
        tree.Loaded += OnTreeLoaded;
      else
      {
        // The data is not ready yet, so this only records that the tree has loaded and lets
        // OnRootTreeModelInitialized decide when to select.
        tree.Loaded += MarkTreeLoaded;
        RootNodeModel.Model.Initialized += OnRootTreeModelInitialized;
      }

      tree.RootModelNode = RootNodeModel;

      // These three subscriptions are the ones ResetTree removes.
      tree.SelectedNodeChanged += OnTreeSelectionChanged;
      tree.NodeClicked += OnTreeNodeClicked;
      tree.KeyUp += OnTreeKeyUp;
    }

    /// <summary>
    /// Builds the root model only once, from the Owner's values at that moment, so later Owner
    /// changes are not picked up while RootNodeModel exists. Folder ids are passed only when the
    /// matching Show flag is set, and a null AllFoldersNodeLabel falls back to "All Folders".
    /// </summary>
    internal void EnsureModel()
    {
      if (RootNodeModel == null && Owner != null)
      {
        RootNodeModel = new ReportRootNodeModel(
          new ConfigurationData
          {
            DefaultFolderId = Owner.ShowDefaultFolder ? Owner.DefaultFolderId : null,
            CurrentFolderId = Owner.ShowCurrentFolder ? Owner.FolderId : null,
            DefaultReportId = Owner.DefaultReportId,
            IncludeFolderDefaultReports = Owner.ShowDefaultReportList,
            IncludeFavorites = Owner.ShowFavorites,
            IncludeSnapshots = Owner.ShowSnapshots,
            ShowAllFolderNode = Owner.ShowRootFolder,
            From = Owner.From,
            To = Owner.To,
            ReportType = Owner.ReportType,
            ShowIcons = Owner.ShowIcons,
            AllFoldersNodeLabel = Owner.AllFoldersNodeLabel ?? "All Folders",
          });
      }
    }

    /// <summary>
    /// Runs when node data arrives after InitializeTree. If the tree has not loaded yet, selection
    /// waits for OnTreeLoaded.
    /// </summary>
    private void OnRootTreeModelInitialized(object sender, EventArgs e)
    {
      if (!treeLoaded)
      {
        tree.Loaded += OnTreeLoaded;
      }
      else
      {
        UpdateSelection();
      }
    }

    private void OnTreeLoaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribes so that later Loaded events do not force the selection again.
      tree.Loaded -= OnTreeLoaded;
      treeLoaded = true;
      UpdateSelection();
    }

    private void MarkTreeLoaded(object sender, RoutedEventArgs e)
    {
      ((SilverTree)sender).Loaded -= MarkTreeLoaded;
      treeLoaded = true;
    }

    internal void UpdateSelection()
    {
      // Before the drop-down first opens there is no tree yet; OnTreeLoaded selects then.
      if (tree == null)
        return;
      // Example: with DefaultFolderId "F1" and current report "R7", folder F1 is expanded and R7
      // is selected. If no R7 node is found, the folder itself is selected.
      var folderNode = tree.FindNode(IsCurrentFolder);
      var node = tree.FindNode(IsCurrentNode);

      if (folderNode != null)
        folderNode.Expanded = true;

      tree.SelectedNode = node ?? folderNode;

      if (tree.SelectedNode != null)
        tree.ScrollNodeIntoView(tree.SelectedNode);
    }

    string CurrentReportId
    {
      get
      {
        // The Owner's selected report takes priority, and the configured default report is the
        // fallback. This requires RootNodeModel to exist.
        return Owner.SelectedReportId ?? RootNodeModel.Model.Configuration.DefaultReportId;
      }
    }

    bool IsCurrentNode(ISilverNodeModel node)
    {
      if (string.IsNullOrEmpty(CurrentReportId))
        return false;
      // Nodes whose parent is labelled "Favorites" never count as the current report.
      if (node.ParentNode != null && node.ParentNode.Label == "Favorites")
        return false;
      if (node.Label == null)
        return false;
      if (!(node is ReportNodeModel))
        return false;

      return ((ReportNodeModel)node).Id.Equals(CurrentReportId);
    }

    bool IsCurrentFolder(ISilverNodeModel node)
    {
      // Checks the Owner's DefaultFolderId directly, not the configuration value, which is null
      // when ShowDefaultFolder is false.
      if (string.IsNullOrEmpty(Owner.DefaultFolderId))
        return false;

      var nodeModel = node as ReportNodeModel;
      return nodeModel != null && (nodeModel.Id == Owner.DefaultFolderId);
    }

    /// <summary>
    /// Re-syncs the tree with the Owner, but only once data is loaded and a tree part exists. An
    /// empty or whitespace name targets the default folder, otherwise the current report, and the
    /// result of FindNode is assigned as is.
    /// </summary>
    internal void EnsureSelection()
    {
      if (this.RootNodeModel == null)
        return;

      // can't do anythign if data is not laoded
      if (!this.RootNodeModel.Model.IsInitialized)
        return;

      if (tree == null)
        return;

      // re-initialize the selected node based on the currently selected Id or Name
      if (String.IsNullOrWhiteSpace(Owner.SelectedReportName))
        tree.SelectedNode = tree.FindNode(IsCurrentFolder);
      else
        tree.SelectedNode = tree.FindNode(IsCurrentNode);
    }

    /// <summary>
    /// Detaches the tree handlers attached in InitializeTree and clears the tree's root, so the old
    /// tree part stops driving this dialog.
    /// </summary>
    private void ResetTree()
    {
      tree.NodeClicked -= OnTreeNodeClicked;
      tree.KeyUp -= OnTreeKeyUp;
      tree.SelectedNodeChanged -= OnTreeSelectionChanged;
      tree.RootModelNode = null;
    }

    private void OnTreeSelectionChanged(object sender, SilverTreeNodeEventArgs args)
    {
      // For folders, unloaded nodes and non-report data, nothing is copied and the previous
      // selection values remain.
      if (!IsAValidNodeSelected(tree))
        return;
      if (args.NodeModel == null)
        return;

      var reportNodeModel = (ReportNodeModel)args.NodeModel;
      SelectedReportId = reportNodeModel.ReportId;
      // Example: the label "Sales [Default] (User View)" becomes "Sales", and a null label stays
      // null.
      SelectedReportName = reportNodeModel.Label != null
        ? reportNodeModel.Label.Replace(" [Default]", string.Empty).Replace(" (User View)", string.Empty)
        : reportNodeModel.Label;
      IsSnapshotSelected = reportNodeModel.Data.IsSnapshot;

      // Only the name is pushed to the Owner; the id and snapshot flag stay on this dialog for
      // callers to read.
      Owner.SelectedReportName = SelectedReportName;
    }

    private void OnTreeKeyUp(object sender, KeyEventArgs e)
    {
      // Keys already handled elsewhere are ignored, and only Escape closes the Owner.
      if (e.Handled)
        return;

      if (e.Key != Key.Escape)
        return;

      // close the dialog
      var closable = (IClosable)Owner;
      if (closable != null)
        closable.Close();
    }

    private void OnTreeNodeClicked(object sender, SilverTreeNodeEventArgs args)
    {
      // A click on a folder or a node whose children are still loading leaves the dialog open.
      if (!IsAValidNodeSelected(tree))
        return;

      // close the dialog
      if (Owner is IClosable)
        ((IClosable)Owner).Close();
    }


    /// <summary>
    /// A node is valid only if its NodeData is a ReportNodeModel, its child list (when that list is
    /// an async model) has finished loading, and its Data marks it as a report or a snapshot.
    /// </summary>
    private bool IsAValidNodeSelected(SilverTree tree)
    {
      if (tree.SelectedNode == null)
        return false;
      if (tree.SelectedNode.NodeData == null)
        return false;

      var treeNode = (ISilverNodeModel)tree.SelectedNode.NodeData;
      if (treeNode == null)
        return false;
      if (!(treeNode is ReportNodeModel))
        return false;

      var reportNode = (ReportNodeModel)treeNode;
      // if the node has been expanded and not loaded don't allow it to be selected
      if (reportNode.Children != null)
      {
        var reportNodeAsyncModel = reportNode.Children as ISilverTreeAsyncModel;
        if (reportNodeAsyncModel != null)
        {
          if (!reportNodeAsyncModel.IsInitialized)
            return false;
        }
      }

      // this valid selection is based upon the node data
      if (reportNode.Data == null)
        return false;
      // Example: a folder node whose Data has both IsReport and IsSnapshot false is rejected.
      if (!reportNode.Data.IsReport && !reportNode.Data.IsSnapshot)
        return false;

      return true;
    }
  }
}
