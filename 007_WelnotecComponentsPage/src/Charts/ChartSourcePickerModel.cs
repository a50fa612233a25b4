/*
 * Gives a picker a folder tree and a text search over reports that can act as chart data sources,
 * and turns a picked series into a ChartDataSource. ChartSourcePickerModel is the entry point: its
 * root node wraps a ChartSourcePickerTreeModel, and its Search returns ChartSourcePickerNodeModel
 * report nodes. The tree model lists subfolders that hold matching reports and adds report nodes
 * for the folder it shows. Each report node asks the report view service for its series when its
 * items load. A report qualifies in Matrix mode only when it has a matrix, and in any other mode
 * only when it has subtotals or groupings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Welnotec.Editors.Pickers;
using Welnotec.Controls;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.UI;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI;
using DecisionsFramework.Design.Report.Service;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.ConfigurationStorage;

namespace Welnotec.Components.Page.Charts
{
    /// <summary>
    /// Search and navigation model for report data sources.
    /// </summary>
    public sealed class ChartSourcePickerModel : IPickerSearchModel,  IPickerTreeModel
    {
        /// <summary>
        /// Built on the first read of RootNavigationNode and cached, so the later calls share one
        /// tree.
        /// </summary>
        private ISilverNodeModel rootNavigationNode;
        private string rootFolderId, currentFolderId;
        private ChartDataSourceMode sourceMode;

        /// <summary>
        /// currentFolderId is optional; it is passed to the root tree model and to the folder
        /// criteria of Search.
        /// </summary>
        public ChartSourcePickerModel(string rootFolderId, ChartDataSourceMode sourceMode, string currentFolderId = null)
        {
            this.rootFolderId = rootFolderId;
            this.currentFolderId = currentFolderId;
            this.sourceMode = sourceMode;
        }
        internal ChartDataSourceMode SourceMode { get { return this.sourceMode;  } }

        public ISilverNodeModel RootNavigationNode
        {
            get
            {
                if (this.rootNavigationNode == null)
                {
                    // Only this root tree model is built with the current folder and
                    // showSharedFolder set to true; child folders use the shorter constructor.
                    rootNavigationNode = new GenericFolderNodeModel<ChartSourcePickerTreeModel>(string.Empty, new ChartSourcePickerTreeModel(this.rootFolderId, this.sourceMode, this.currentFolderId, true));
                }
                return this.rootNavigationNode;
            }
        }

        public IPickerSearchModel SearchModel
        {
            get
            {
                // The model is its own search model, so picker text searches reach the public
                // Search(string) below.
                return this;
            }
        }

        /// <summary>
        /// Null gives "[no source]". A ChartDataSource with a blank ReportId, or one whose
        /// registration is not found, gives "[select source]". Otherwise the label is the
        /// registration's entity name. Any other type gives "[unknown source]".
        /// </summary>
        public string GetLabelFromValue(object propertyValue)
        {
            if (propertyValue == null)
                return "[no source]";

            if (propertyValue is ChartDataSource)
            {
                ChartDataSource mapping = (ChartDataSource)propertyValue;
                
                if (String.IsNullOrWhiteSpace(mapping.ReportId))
                    return "[select source]";

                // The report is looked up by ID on every call; a null result is shown as an
                // unselected source rather than raising an error.
                ElementRegistration er = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, mapping.ReportId);
                if (er == null)
                    return "[select source]";
                else
                    return er.EntityName;
            }

            return "[unknown source]";
        }

        /// <summary>
        /// Items whose Data is not a ChartSourceForTree give null. Mode follows source.UseMatrix
        /// and not this model's sourceMode. DefaultSeries is the item label, which
        /// LoadItemsInternal sets to the series OutputName.
        /// </summary>
        public object GetValueFromPickedItem(PickerItem item)
        {
            ChartSourceForTree source = item.Data as ChartSourceForTree;

            if (source == null)
                return null;

            return new ChartDataSource()
            {
                Mode = source.UseMatrix ? ChartDataSourceMode.Matrix : ChartDataSourceMode.Report,
                ReportId = source.Id,
                Series = source.Series,
                DefaultSeries = item.Label
            };
        }

        /// <summary>
        /// The tree-model search is given an explicit empty result; text searches are served by the
        /// public Search method.
        /// </summary>
        PickerItem[] IPickerTreeModel.Search(string searchText)
        {
            return new PickerItem[0];
        }

        /// <summary>
        /// Filters are intersected, so results must be reports, within the root/current folder
        /// scope, matching the text, and having a matrix in Matrix mode or subtotals/groupings
        /// otherwise.
        /// </summary>
        public ISilverNodeModel[] Search(string filter)
        {
            List<BaseElementRegistrationFilter> filters = new List<BaseElementRegistrationFilter>();
            // Folder criteria built from the root and current folder IDs are added first, then
            // intersected with the type, text and mode filters.
            ElementRegistrationPickerModel.AddFolderSearchCriterias(filters, this.rootFolderId, this.currentFolderId);

            filters.Add(new ElementTypeFilter() { Attributes = new ElementType[] { ElementType.Report } });
            filters.Add(new TextFilter() { TextToSearch = filter });

            if (sourceMode == ChartDataSourceMode.Matrix)
                filters.Add(new HasMatrixFilter());
            else
                filters.Add(new HasSubtotalsOrGroupingsFilter());

            IntersectFilter intersectFilter = new IntersectFilter() { FilterList = filters.ToArray() };

            // Search data source elements that meet filter criteria.
            ElementRegistration[] results = SilverServices.ConfigSerivce.SearchConfigurationsByQuery(SilverServices.Context, intersectFilter);

            // A null result array and null entries are skipped; each registration becomes a node
            // that loads its series only when expanded.
            return (from r in (results ?? new ElementRegistration[0])
                    where r != null
                    select new ChartSourcePickerNodeModel(this.sourceMode, r)
                    ).ToArray();
        }
    }

    /// <summary>
    /// Node Model for a specific report data source. Gets report child items from the server.
    /// </summary>
    public class ChartSourcePickerNodeModel : GenericFolderItemsNodeModel<DummyTreeModel>
    {
        private ElementRegistration registration;
        private ChartDataSourceMode sourceMode;

        /// <summary>
        /// The node name comes from registration.Name in the base call, so a null registration
        /// throws a NullReferenceException there.
        /// </summary>
        public ChartSourcePickerNodeModel(ChartDataSourceMode sourceMode, ElementRegistration registration)
            : base(registration.Name, new DummyTreeModel())
        {
            this.registration = registration;
            this.sourceMode = sourceMode;
        }

        /// <summary>
        /// The server builds chart sources from the report's component registration ID, with true
        /// in Matrix mode. Only the first non-null source is used: each of its series becomes one
        /// item labelled by OutputName, and every item carries that same source as Data. A source
        /// with three series gives three items.
        /// </summary>
        protected override PickerItem[] LoadItemsInternal()
        {
            ReportViewServiceClient serv = new ReportViewServiceClient();
            ChartSourceForTree[] results = serv.BuildChartsSourcesFromReport(SilverServices.Context, this.registration.ComponentRegistrationId, sourceMode == ChartDataSourceMode.Matrix);

            var source = (from er in (results ?? new ChartSourceForTree[0])
                          where er != null
                          select er).FirstOrDefault();

            // An empty array stands for no source or no series, so the node shows no children.
            if (source == null || source.Series == null || source.Series.Length == 0)
                return new PickerItem[0];
            else
                return source.Series.Select(s => new PickerItem(s.OutputName, source)).ToArray();
        }
    }

    /// <summary>
    /// Tree model for navigation of report data sources.
    /// </summary>
    public sealed class ChartSourcePickerTreeModel : GenericFolderTreeModel
    {
        private string folderId;
        private ChartDataSourceMode sourceMode;

        /// <summary>
        /// Used for the root node, where the current folder and the shared-folder flag matter.
        /// </summary>
        public ChartSourcePickerTreeModel(string folderId, ChartDataSourceMode sourceMode, string currentFolderId, bool showSharedFolder)
            : base(folderId, currentFolderId, showSharedFolder)
        {
            this.folderId = folderId;
            this.sourceMode = sourceMode;
        }
        /// <summary>
        /// Used by CreateFolderNode for each child folder.
        /// </summary>
        public ChartSourcePickerTreeModel(string folderId, ChartDataSourceMode sourceMode)
            : base(folderId)
        {
            this.folderId = folderId;
            this.sourceMode = sourceMode;
        }

        /// <summary>
        /// Returns only folders that contain reports passing the same type and mode filters as the
        /// report nodes, so folders without usable reports are hidden.
        /// </summary>
        protected override Folder[] GetSubFolders(string folderId)
        {
            List<BaseElementRegistrationFilter> filters = new List<BaseElementRegistrationFilter>();
            filters.Add(new ElementTypeFilter() { Attributes = new ElementType[] { ElementType.Report } });

            // The mode test here is inverted from Search but equivalent: anything other than
            // Report uses the matrix filter.
            if (sourceMode == ChartDataSourceMode.Report)
                filters.Add(new HasSubtotalsOrGroupingsFilter());
            else
                filters.Add(new HasMatrixFilter());

            IntersectFilter filter = new IntersectFilter() { FilterList = filters.ToArray() };
            ConfigurationStorageServiceClient serv = new ConfigurationStorageServiceClient();

            // A blank folder ID asks for root folders; any other ID asks for the subfolders of
            // this model's folder.
            return
                string.IsNullOrWhiteSpace(this.folderId) ?
                serv.FindRootFoldersWithConfigurationsByQuery(SilverServices.Context, filter) :
                serv.FindSubFoldersWithConfigurationsByQuery(SilverServices.Context, this.folderId, filter);
        }

        protected override ISilverNodeModel CreateFolderNode(Folder folder, string overrideName = null)
        {
            // A non-blank overrideName wins. Otherwise a null folder is named "[All Folders]" and
            // gets an empty folder ID, which makes its child tree query root folders.
            return new GenericFolderNodeModel<ChartSourcePickerTreeModel>(string.IsNullOrWhiteSpace(overrideName) ? (folder == null ? "[All Folders]" : folder.EntityName) : overrideName, new ChartSourcePickerTreeModel(folder == null ? String.Empty : folder.FolderID, this.sourceMode));
        }
        /// <summary>
        /// Adds a report node for each matching report stored directly in this folder, since
        /// FolderSearchType.Current is used.
        /// </summary>
        protected override ISilverNodeModel[] CreateAdditionalNodes()
        {
            List<BaseElementRegistrationFilter> filters = new List<BaseElementRegistrationFilter>();
            filters.Add(new ParentFolderFilter() { ParentFolderId = this.folderId, TypeOfSearch = FolderSearchType.Current });
            filters.Add(new ElementTypeFilter() { Attributes = new ElementType[] { ElementType.Report } });
            if (sourceMode == ChartDataSourceMode.Report)
                filters.Add(new HasSubtotalsOrGroupingsFilter());
            else
                filters.Add(new HasMatrixFilter());

            IntersectFilter filter = new IntersectFilter() { FilterList = filters.ToArray() };
            ConfigurationStorageServiceClient serv = new ConfigurationStorageServiceClient();

            ElementRegistration[] results = serv.SearchConfigurationsByQuery(SilverServices.Context, filter);

            // Null results and null entries are skipped here, as in Search.
            return (from r in (results ?? new ElementRegistration[0])
                    where r != null
                    select new ChartSourcePickerNodeModel(this.sourceMode, r)).ToArray();
        }
    }
}
