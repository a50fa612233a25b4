using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Welnotec.Components.Page
{
    /// <summary>
    /// Numeric values are fixed, so they may be persisted or compared as integers; renumbering
    /// would change the meaning of stored settings.
    /// </summary>
    public enum FolderButtonType
    {
        Menu = 0,
        Primary = 1,
        Secondary = 2
    }

    public enum ActionButtonOverrideType
    {
        KeepOriginal = 0,
        Primary = 1,
        Secondary = 2
    }
    
    public enum PageInput
    {
        PageName = 0,
        PageId = 1
    }

    public enum HtmlSourceEnum
    {
        URL = 0,
        /// <summary>
        /// The Description text is shown in lists instead of the member name; URL and
        /// FromUrlParameter have none and fall back to their names.
        /// </summary>
        [Description("From Flow")]
        Flow = 1,
        [Description("Specify")]
        Static = 2,
        FromUrlParameter = 3,
    }
    
    // SETTINGS ENUM DEFINITIONS
    /// <summary>
    /// Image type enumeration
    /// </summary>
    [Obsolete("The new ImageInfo object should be used for storing images.")]
    public enum ImageSource
    {
        Url = 0,
        Image,
        ImageDocument
    }

    /// <summary>
    /// Determines what type of comments popup we should show to user
    /// </summary>
    public enum ShowCommentsOptions
    {
        /// <summary>
        /// Show default comments view
        /// </summary>
        DefaultComment = 0,
        /// <summary>
        /// Show quick comments view
        /// </summary>
        QuickComment,
        /// <summary>
        /// Allow to add document
        /// </summary>
        AllowAddDoc
    }

    #region Chart enums

    namespace Charts
    {
        /// <summary>
        /// Chart datasource modes
        /// </summary>
        public enum ChartDataSourceMode
        {
            /// <summary>
            /// Report is 0, so an unset ChartDataSourceMode means report subtotals.
            /// </summary>
            [Description("Use report subtotals")]
            Report = 0,
            [Description("Use matrix")]
            Matrix
        }
    }

#endregion

    namespace Components
    {
        /// <summary>
        /// Component type
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
            /// Link is 0 and is the default for an unset ButtonType; the other members follow in
            /// declaration order.
            /// </summary>
            [Description("Link")]
            Link = 0,
            [Description("Button")]
            Button,
            [Description("Image Button")]
            Image,
            [Description("Action Button : Primary")]
            PrimaryActionButton,
            [Description("Action Button : Secondary")]
            SecondaryActionButton
        }
    }

#region Report viewer enums
    namespace ReportViewer
    {
        /// <summary>
        /// Mode in which client view report
        /// </summary>
        [Flags]
        public enum Views
        {
            /// <summary>
            /// Zero flag, hidden from pickers by Browsable(false); a Views value of 0 means no view
            /// is selected.
            /// </summary>
            [Browsable(false)]
            None = 0,
            /// <summary>
            /// Bits start at 1 &lt;&lt; 1, so bit 0 is never used by any view; Data is 2, not 1.
            /// </summary>
            [Description("Data")]
            Data = 1 << 1,
            [Description("Matrix")]
            Matrix = 1 << 2,
            [Description("Charts")]
            Charts = 1 << 3,
            [Description("Tiles")]
            Tiles = 1 << 4,
            [Description("Rich Text")]
            Blurb = 1 << 5,
            [Description("Text List")]
            Text = 1 << 6,
            [Description("Calendar")]
            Calendar = 1 << 7,
            /// <summary>
            /// Cells is not part of ReportViewMode.All, so All does not cover layout based views.
            /// </summary>
            [Description("Layout Based View")]
            Cells = 1 << 8,
        }

        /// <summary>
        /// Bit values are not in declaration order: Current is 2, Default is 4, Root is 8.
        /// </summary>
        [Flags]
        public enum PickReportSource
        {
            [Browsable(false)]
            None = 0,
            [Description("Root")]
            RootFolder = 1 << 3,
            [Description("Current")]
            CurrentFolder = 1 << 1,
            [Browsable(false)]
            DefaultFolder = 1 << 2
        }


        /// <summary>
        /// Defines data drill view type
        /// </summary>
        public enum DataDrillView
        {
            /// <summary>
            /// Values equal Views.Data, Views.Blurb and Views.Text (2, 32, 64), so a DataDrillView
            /// can be cast to Views and tested against a view mask.
            /// </summary>
            [Description("Data")]
            Grid = 1 << 1,
            [Description("Rich Text")]
            Blurb = 1 << 5,
            [Description("Text List")]
            Text = 1 << 6
        }

        /// <summary>
        /// How to show data drill
        /// </summary>
        public enum OptionShowMode
        {
            /// <summary>
            /// Implicit values run Button 0, Menu 1, None 2; inserting a member shifts the later
            /// ones.
            /// </summary>
            Button,
            Menu,
            None
        }
        /// <summary>
        /// Defines view types
        /// </summary>
        public enum ReportViewMode
        {
            /// <summary>
            /// Show only data
            /// </summary>
            Data = (int)Views.Data, 
            /// <summary>
            /// Show only charts
            /// </summary>
            Charts = (int)Views.Charts,
            /// <summary>
            /// Show only matrix
            /// </summary>
            Matrix = (int)Views.Matrix,
            /// <summary>
            /// Show only data and matrix
            /// </summary>
            [Description("Data and Matrix")]
            DataAndMatrix = (int)Views.Data + (int)Views.Matrix,
            /// <summary>
            /// Show all which includes data, matrix and charts 
            /// </summary>
            [Description("Data, Matrix and Charts")]
            All = (int)Views.Data + (int)Views.Matrix + (int)Views.Charts + (int)Views.Blurb + (int)Views.Calendar + (int)Views.Text,


            /// <summary>
            /// Data and Charts gives 2 + 8 = 10, the bitwise union of the two view flags.
            /// </summary>
            [Description("Data and Charts")]
            DataAndCharts = (int)Views.Data + (int)Views.Charts,
            /// <summary>
            /// Matrix and Charts gives 4 + 8 = 12.
            /// </summary>
            [Description("Matrix and Charts")]
            MatrixAndCharts = (int)Views.Matrix + (int)Views.Charts
        }

        /// <summary>
        /// Defines available modes to show filters
        /// </summary>
        public enum ShowFiltersMode
        {
            /// <summary>
            /// Show filters inline and visible
            /// </summary>
            [Description("Inline Start Opened")]
            InlineStartOpen = 1,
            /// <summary>
            /// Show filters inline and hidden
            /// </summary>
            [Description("Inline Start Closed")]
            InlineStartClosed = 2,
            /// <summary>
            /// Show filters in a form
            /// </summary>
            [Description("Dialog")]
            Form = 0
        }

        
        /// <summary>
        /// Defines possible user actions to save settings
        /// </summary>
        public enum SettingsSaveMode
        {
            /// <summary>
            /// Save current view settings and parameters for current folder
            /// </summary>
            [Description("For current folder")]
            CurrentFolder = 0,
            /// <summary>
            /// Save current view settings and parameters for ANY folder
            /// </summary>
            [Description("For current view in any folder")]
            CurrentView,
            /// <summary>
            /// No actions.
            /// </summary>
            No
        }

        /// <summary>
        /// Switch view element types
        /// </summary>
        public enum ViewSwitchMode
        {
            /// <summary>
            /// Declared in reverse numeric order; the stored number is what counts, not the
            /// position here.
            /// </summary>
            Tabs = 2,
            Menu = 1,
            Button = 0
        }

        /// <summary>
        /// Determines what output should be shown (additional views)
        /// </summary>
        public enum OutputMode
        {
            /// <summary>
            /// Ignore settings. Defaults to grid
            /// </summary>
            Grid,
            /// <summary>
            /// Text is 1 and Blurb is 2 by implicit numbering, unlike their Views and DataDrillView
            /// counterparts (64 and 32), so these values cannot be cast across.
            /// </summary>
            Text,
            Blurb,
            /// <summary>
            /// Fail silently. Loader will display nothing
            /// </summary>
            [Browsable(false)]
            None
        }

        /// <summary>
        /// Snapshot Display Mode
        /// </summary>
        public enum ShowSnapshotMode
        {
            /// <summary>
            /// No is 0, the default for an unset field, so snapshots are off unless another mode is
            /// chosen.
            /// </summary>
            No,
            AllowSelection,
            NewerThen
        }
    }
#endregion
}
