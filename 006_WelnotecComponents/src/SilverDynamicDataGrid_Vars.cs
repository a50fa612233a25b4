/*
 * Holds the grid's backing state. Config properties read and write most of these fields, Read and
 * Save persist three of them, and the runtime path rebuilds the row and column collections.
 * Defaults start the grid in OutputOnly with an Inline preview mode and delete action enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.DataGrid;
using NorbeTix.UI.Core.FormDesignerModel;
using static NorbeTix.UI.SilverServices;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.SubcalcFields;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Design.Flow.Mapping;
using System.Linq.Expressions;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Core;
using System.Collections.ObjectModel;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities.validation.Rules;
using DecisionsFramework.Design.Report.Service;
using Welnotec.Controls.ReportDesigner;

namespace Welnotec.Components
{
    public partial class SilverDynamicDataGrid
    {
        private DecisionsFramework.Design.Report.TextAlignment rowTextAlignment;

        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;

        private GridColumn[] columns;

        private DecisionsType type;
        private string dataName;
        private bool showActions;
        private bool showRowActions = false;
        private bool showPreview;
        private string entityIDField;

        /// <summary>
        /// Inline is only the stored default; PreviewMode reads None until ShowPreview is on.
        /// </summary>
        private PreviewDisplayMode previewMode = PreviewDisplayMode.Inline;

        private GridMode gridMode = GridMode.OutputOnly;
        private bool showDeleteAction = true;
        private bool showRowLink;
        private RowLinkType rowLink;
        private string linkUrl;
        private string linkText;
        private string addButtonName;
        private string removeButtonName;

        private string[] fields;
        private string[] fieldTypes;

        private PickTypes pickTypes;
        private string definedType;

        private string[] paths;

        private string[] outcomePaths;
        private string inputDataName;
        private bool selectDefaultItem;
        private bool selectedAll;
        private string selectedItemDataName;

        /// <summary>
        /// Per-instance lock shared by LoadFields and UpdateFieldsAndTypes for the type's property
        /// lookup.
        /// </summary>
        private object typeLock = new object();

        private string cssClass;

        private const char ZWS = '\u200B';
        /// <summary>
        /// Holds a zero width space string to remove from url text values
        /// </summary>
        private string zwsString = null;

        /// <summary>
        /// Replaced by SetupGrid on every load; AddRow and RemoveRow change it in place.
        /// </summary>
        private ObservableCollection<ReportRow> gridDataSource = new ObservableCollection<ReportRow>();
        /// <summary>
        /// Replaced by ConsumeData and filled by ConsumeDataAsync before being handed to the grid.
        /// </summary>
        private List<ReportColumnInfo> reportColumns = new List<ReportColumnInfo>();
        /// <summary>
        /// Preselection from the input, set by ConsumeData and compared against each row in
        /// ConsumeDataAsync.
        /// </summary>
        private IEnumerable SelectedRowsData = null;
        /// <summary>
        /// IDs of rows that matched the preselection, which SetupGrid selects. ConsumeDataAsync
        /// only adds to this list.
        /// </summary>
        private List<int> SelectedRowIds = new List<int>();
        #region DataGridAddButton
        private SilverDynamicDataGridAddButton dataGridAddButton;
        private string addButton;
        private List<SilverDynamicDataGridAddButton> dataGridAddButtonsList = new List<SilverDynamicDataGridAddButton>();
        #endregion
        #region DataGridRemoveButton

        private SilverDynamicDataGridRemoveButton dataGridRemoveButton;
        private string removeButton;
        private List<SilverDynamicDataGridRemoveButton> dataGridRemoveButtonsList = new List<SilverDynamicDataGridRemoveButton>();
        #endregion
    }
}
