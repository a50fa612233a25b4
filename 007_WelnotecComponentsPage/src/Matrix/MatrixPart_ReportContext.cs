/*
 * Runs the report side of the matrix part: it owns the ReportContextInfo and the loaded
 * ReportViewContext. Every load, edit and save follows one pattern. Work runs on
 * LocalServicesHelper.ReportingThreadPool, errors go to HandleException, UI updates go through
 * SilverDispatcher, and matrixOutputHost.SetIsBusy brackets the call. Before an edit the
 * auto-refresh timer and the event-driven refresh action are stopped, and UpdateRefreshTimer
 * restarts the timer once the result is shown. Bus messages, the configuration menu and its
 * wizards, runtime filters, search text and favorites all end in one of these loads.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.LocalServices;
using static NorbeTix.UI.SilverServices;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.Design.Report.Service.ReportView.Configuration;
using DecisionsFramework.Design.Report.Service.ReportView.Output;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NorbeTix.UI;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using System.Linq;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using System.ComponentModel;
using DecisionsFramework.Design.Flow.CoreSteps;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.Design.Report.Matrix;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls.MiniWizard;
using System.Collections.Generic;
using DecisionsFramework.ServiceLayer.Actions;
using NorbeTix.UI.Actions;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Logging;
using System.Diagnostics;
using System.Windows.Input;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Export;
using DecisionsFramework.Design.Page;
using Welnotec.Controls.ReportDesigner;
using Welnotec.Components.Page.ReportViewer;

namespace Welnotec.Components.Page.Matrix
{
    public partial class MatrixPart
    {
        /// <summary>
        /// Created lazily by UpdateRefreshTimer, and null until auto refresh first runs. UIDispose
        /// sets it back to null.
        /// </summary>
        private DispatcherTimer refreshTimer;
        /// <summary>
        /// Created in InitializeRuntimeState only when a report is set and null otherwise, which is
        /// why every stop call checks it first.
        /// </summary>
        private TemporizedAction temporizedRefreshAction;

        private bool refreshOnTreeChange = false;
        private bool refreshOnCurrentFolderChange = false;
        private bool refreshOnAnyFolderChange = false;
        private bool refreshOnContainedEntityChange = false;
        /// <summary>
        /// Default interval for event-driven refreshes. It is also the value kept when a saved page
        /// has no _intervalBetweenEvents key.
        /// </summary>
        private TimeSpan intervalBetweenEvents = TimeSpan.FromSeconds(5);
        private bool refreshReportByFolder = true;

        DataDrillView dataDrillView = DataDrillView.Grid;

        private string reportId;
        private bool autoRefresh;
        private TimeSpan autoRefreshInterval;
        private bool refreshReportByFolderAndKey;
        private bool refreshReportByKey;
        private string[] refreshReportKeys;

        private MatrixCellSizeMode columnSizeMode;
        private double minimumColumnWidth;
        private double columnDesiredWidth;
        private MatrixCellSizeMode rowSizeMode;
        private double minimumRowHeight;
        private double rowDesiredHeight;
        private MatrixCellSizeMode itemSizeMode;
        private double itemWidth;
        private double itemHeight;
        /// <summary>
        /// Starts at 0 and is normally set by IWritable.Read, which uses 1 when nothing was saved.
        /// </summary>
        private int itemsAcrossIntersection;
        private int matrixMaxRows = 100;
        private int matrixMaxColumns = 100;
        private bool showConfiguration;
        private bool allowCustomization;
        private ShowFiltersMode showFiltersMode;
        private bool keepSearchOpen;
        private bool showSilverpartHeader;
        private bool showExportButton = false;
        #region PROPERTIES

        #region RTE Filters
        private bool isRTEButtonVisible;

        private bool? limitMatrixRowsAndColumns;

        /// <summary>
        /// Holds the report id, the configuration (filter values, limits, text filter) and the
        /// loaded ReportViewContext. It stays null at design time.
        /// </summary>
        private ReportContextInfo contextInfo;

        /// <summary>
        /// Stored on matrixOutputHost, not in a field. Assigning it queues AfterContextSet on the
        /// dispatcher, so worker-thread completions can call the setter.
        /// </summary>
        [PropertyHidden]
        public ReportViewContext ReportViewContext
        {
            get { return matrixOutputHost.ReportViewContext; }
            private set
            {
                matrixOutputHost.ReportViewContext = value;
                SilverDispatcher.BeginInvoke(this, AfterContextSet);
            }
        }

        /// <summary>
        /// Refreshes the filter-related UI for a newly loaded context. HasChanges is cleared
        /// because a fresh context counts as unmodified. The inline filter panel opens by itself
        /// only when the report has runtime filters and the mode is InlineStartOpen.
        /// </summary>
        private void AfterContextSet()
        {
            if (ReportViewContext == null)
                return;

            OnPropertyChanged("RuntimeFiltersCount");

            IsRTEButtonVisible = ReportViewContext.HasRuntimeFilters;
            HasChanges = false;
            if(ReportViewContext.HasRuntimeFilters && ShowFiltersMode == ShowFiltersMode.InlineStartOpen)
            {
                ShowRTEFilters();
            }

        }

        [PropertyHidden]
        public bool IsRTEButtonVisible
        {
            get { return isRTEButtonVisible; }
            set
            {
                isRTEButtonVisible = value;
                OnPropertyChanged("IsRTEButtonVisible");
            }
        }

        [PropertyHidden]
        public Visibility IsExportButtonVisible
        {
            get
            {
                return showExportButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns zero before runtime initialization has created contextInfo.
        /// </summary>
        [PropertyHidden]
        public int RuntimeFiltersCount
        {
            get
            {
                if (contextInfo != null)
                    return contextInfo.ReportViewContext.RuntimeFiltersCount;
                return 0;
            }
        }

        #endregion

        #region Design Time Info
        private string designTimeInfoText = string.Empty;
        #endregion

        #region State

        private bool hasChanges;

        /// <summary>
        /// Set to true after a dimension, template or wizard change. Set to false after a new
        /// context, a discard or a save. LoadMatrixOutputAsync sets it to the flag it was called
        /// with.
        /// </summary>
        [PropertyHidden]
        public bool HasChanges
        {
            get { return hasChanges; }
            set
            {
                hasChanges = value;
                OnPropertyChanged("HasChanges");
            }
        }

        [PropertyHidden]
        public Visibility IsDesignTimeInfoVisible { get { return EnvironmentState == SilverEnvironmentState.Design ? Visibility.Visible : Visibility.Collapsed; } }

        [PropertyHidden]
        public Thickness DesignTimeInfoBorderThickness
        {
            // Only the BaseContent part type gets the one-pixel design border.
            get { return SilverPartType == NorbeTix.UI.Controls.SilverPartType.BaseContent ? new Thickness(1) : new Thickness(0); }
        }

        [PropertyHidden]
        public string DesignTimeInfoText
        {
            get { return designTimeInfoText; }
            set
            {
                if (designTimeInfoText == value)
                    return;
                designTimeInfoText = value;
                OnPropertyChanged("DesignTimeInfoText");
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// The base handler runs first. Each size or display setting is then pushed to the
        /// same-named property on matrixOutputHost, which keeps the host in step with values set in
        /// the editor or read from the page.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == "ColumnSizeMode")
            {
                this.matrixOutputHost.ColumnSizeMode = this.ColumnSizeMode;
            }
            else if (e.PropertyName == "MinimumColumnWidth")
            {
                this.matrixOutputHost.MinimumColumnWidth = this.MinimumColumnWidth;
            }
            else if (e.PropertyName == "ColumnDesiredWidth")
            {
                this.matrixOutputHost.ColumnDesiredWidth = this.ColumnDesiredWidth;
            }
            else if (e.PropertyName == "RowSizeMode")
            {
                this.matrixOutputHost.RowSizeMode = this.RowSizeMode;
            }
            else if (e.PropertyName == "MinimumRowHeight")
            {
                this.matrixOutputHost.MinimumRowHeight = this.MinimumRowHeight;
            }
            else if (e.PropertyName == "RowDesiredHeight")
            {
                this.matrixOutputHost.RowDesiredHeight = this.RowDesiredHeight;
            }
            else if (e.PropertyName == "ItemSizeMode")
            {
                this.matrixOutputHost.ItemSizeMode = this.ItemSizeMode;
            }
            else if (e.PropertyName == "ItemWidth")
            {
                this.matrixOutputHost.ItemWidth = this.ItemWidth;
            }
            else if (e.PropertyName == "ItemHeight")
            {
                this.matrixOutputHost.ItemHeight = this.ItemHeight;
            }
            else if (e.PropertyName == "ItemsAcrossIntersection")
            {
                this.matrixOutputHost.ItemsAcrossIntersection = this.ItemsAcrossIntersection;
            }
            else if (e.PropertyName == "ShowConfiguration")
            {
                this.matrixOutputHost.ShowConfiguration = this.ShowConfiguration;
            }
            else if(e.PropertyName == "ReportId")
            {
                // A new report id refreshes the design-time caption. That method does nothing
                // outside the design state.
                UpdateDesignTimeReportInfo();
            }
        }

        /// <summary>
        /// Fills DesignTimeInfoText with the name of the chosen report. It returns at once outside
        /// design. On the UI thread it only restarts itself on a worker thread when IsInDesignMode
        /// is set. The lookup runs off the UI thread, and each text change is sent back to it.
        /// </summary>
        private void UpdateDesignTimeReportInfo()
        {
            if (EnvironmentState != SilverEnvironmentState.Design)
                return;
            if (SilverDispatcher.IsOnUIThread)
            {
                if (IsInDesignMode)
                    SilverDispatcher.StartThread(UpdateDesignTimeReportInfo);
                return;
            }
            // A blank id needs no lookup. The caption asks for a report instead.
            if (String.IsNullOrWhiteSpace(this.ReportId))
            {
                SilverDispatcher.Send(() => { this.DesignTimeInfoText = "Please select a report"; });
                return;
            }

            SilverDispatcher.Send(() => { this.DesignTimeInfoText = "Loading..."; });
            try
            {
                // The result is cast with as, so a registration of another type is treated as not
                // found.
                var reportReg = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.ReportId) as ElementRegistration;

                if (reportReg == null)
                {
                    SilverDispatcher.Send(() =>
                    {
                        this.DesignTimeInfoText = "Please select a report";

                        // Clearing the id raises ReportId again. That call shows the same prompt,
                        // and the page no longer keeps an id that does not resolve.
                        ReportId = null;
                    });
                    return;
                }

                SilverDispatcher.Send((x) => { this.DesignTimeInfoText = String.Format("Matrix Source: {0}", x); }, reportReg.EntityName);
            }
            catch (Exception e)
            {
                // Any lookup failure is shown in the caption as "Error: " followed by the
                // exception message, rather than being thrown.
                SilverDispatcher.Send((x) => { this.DesignTimeInfoText = String.Format("Error: {0}", x); }, e.Message);
            }
        }

        #region REFRESH EVENTS

        /// <summary>
        /// Clears the current output before a new report loads. The inline filter panel is closed
        /// only when the host holds exactly one child, which is the only layout
        /// ShowRuntimeEditableFilters creates.
        /// </summary>
        private void ResetView()
        {
            ContextMenuView.HideMenu();

            matrixOutputHost.MatrixSource = null;

            if (filtersPanelHost.Children.Count != 1) return;
            filtersPanelHost.Visibility = Visibility.Collapsed;
            var panel = filtersPanelHost.Children[0] as EditEntityPanel;
            panel.Close();
        }

        /// <summary>
        /// Loads a report from scratch for the current ReportId. The view is reset, the report view
        /// info is loaded on the reporting pool, and the new context is assigned. On the UI thread
        /// the lookup, favorite star, matrix and refresh timer are then updated. Errors clear the
        /// busy flag and go to HandleException.
        /// </summary>
        private void InitializeContextAsync()
        {
            // The reset is queued on the UI thread while the load starts at once, so the two may
            // overlap.
            SilverDispatcher.BeginInvoke(this, ResetView);
            contextInfo.ReportId = ReportId;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                contextInfo.LoadReportViewInfoAsync(0, ReportTextOutputType.CellHierarchy);
            },
            (args) =>
            {
                if (args.Error != null)
                {
                    matrixOutputHost.SetIsBusy(false);
                    HandleException(args.Error);
                    return;
                }

                // A cancelled run returns here without assigning a context or clearing the busy
                // flag.
                if (args.Cancelled) return;
                // Assigning the context schedules the filter visibility update and may open the
                // filters in InlineStartOpen mode.
                ReportViewContext = contextInfo.ReportViewContext;


                SilverDispatcher.BeginInvoke(this, () =>
                {
                    this.hybridReportLookup.SelectedReportId = contextInfo.ReportId;
                    this.hybridReportLookup.SelectedReportName = contextInfo.ReportName;
                    UpdateReportFavoriteState();

                    matrixOutputHost.MatrixSource = contextInfo.ReportViewContext.MatrixOutput;
                    matrixOutputHost.ShowMatrixOutput();
                    UpdateRefreshTimer();
                });
                matrixOutputHost.SetIsBusy(false);
            });



        }

        /// <summary>
        /// Drops unsaved matrix edits on the server and reloads the report view. The current search
        /// text is applied to the reload. On success the context is replaced, so AfterContextSet
        /// clears HasChanges.
        /// </summary>
        private void DiscardChangesAsync()
        {
            SilverDispatcher.BeginInvoke(this, ContextMenuView.HideMenu);

            contextInfo.ReportId = ReportId;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                SilverServices.ReportViewService.DiscardChanges(SilverServices.Context, ReportViewContext.ContextId);
                // filterText is null until the first search. A null value leaves the configured
                // text filter as it is. An empty string clears it to null, and "abc" sets it to
                // "abc".
                if (this.filterText != null)
                {
                    contextInfo.Configuration.TextFilter = filterText.Length > 0 ? filterText : null;
                }

                contextInfo.LoadReportViewInfoAsync(0, ReportTextOutputType.CellHierarchy);
            },
            (args) =>
            {
                if (args.Error != null)
                {
                    matrixOutputHost.SetIsBusy(false);
                    HandleException(args.Error);
                    return;
                }

                if (args.Cancelled) return;
                ReportViewContext = contextInfo.ReportViewContext;
                matrixOutputHost.MatrixSource = ReportViewContext.MatrixOutput;

                SilverDispatcher.BeginInvoke(this, () =>
                {
                    matrixOutputHost.ShowMatrixOutput();

                    UpdateRefreshTimer();
                });

                matrixOutputHost.SetIsBusy(false);
            });
        }

        /// <summary>
        /// Re-runs the current report view with the latest filters and search text. This is the
        /// target of refresh, search, filter edits, timer ticks and event-driven refreshes. Both
        /// refresh sources are stopped first. They restart only through UpdateRefreshTimer when the
        /// result is shown. A part with no loaded context does nothing.
        /// </summary>
        private void LoadMatrixOutputAsync(bool hasChanges = false)
        {
            SilverDispatcher.BeginInvoke(this, NorbeTix.UI.Controls.ContextMenuView.HideMenu);

            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();
            if (ReportViewContext == null) return;

            // Each call tags its request with the current UTC ticks. The completion shows the
            // output only when contextInfo.timeStamp still equals this value. When it differs,
            // this call neither shows output nor clears the busy flag.
            var timeStamp = DateTime.UtcNow.Ticks;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                if (this.filterText != null)
                {
                    contextInfo.Configuration.TextFilter = filterText.Length > 0 ? filterText : null;
                }

                contextInfo.UpdateReportViewInfoAsync(0, timeStamp, ReportTextOutputType.CellHierarchy);

            },
            (args) =>
            {
                if (args.Error != null)
                {
                    HandleException(args.Error);
                    matrixOutputHost.SetIsBusy(false);
                    return;
                }
                if (args.Cancelled) return;
                if (timeStamp == contextInfo.timeStamp)
                {

                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        matrixOutputHost.MatrixSource = contextInfo.ReportViewContext.MatrixOutput;
                        matrixOutputHost.ShowMatrixOutput();
                        UpdateRefreshTimer();
                        HasChanges = hasChanges;
                    });
                    matrixOutputHost.SetIsBusy(false);
                }
            });
        }

        /// <summary>
        /// Toggles whether the current report is a favorite. A call on the UI thread re-runs itself
        /// on a worker thread, because the service calls block. The part's own busy state brackets
        /// the work, and errors go to HandleException.
        /// </summary>
        private void ChangeFavoritesAsync()
        {
            if (contextInfo == null)
                return;
            if (contextInfo.ReportViewContext == null)
                return;

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ChangeFavoritesAsync);
                return;
            }

            try
            {
                SetIsBusy(true);

                if (!contextInfo.ReportViewContext.IsFavorite)
                {
                    SilverServices.ReportViewService.AddReportToFavorites(SilverServices.Context, contextInfo.ReportId);
                }
                else
                {
                    SilverServices.ReportViewService.RemoveReportFromFavorites(SilverServices.Context, contextInfo.ReportId);
                }

                // The local flag is flipped only after the service call succeeds, so a failure
                // leaves the star showing the previous state.
                contextInfo.ReportViewContext.IsFavorite = !contextInfo.ReportViewContext.IsFavorite;
                UpdateReportFavoriteState();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                SetIsBusy(false);
            }
        }

        /// <summary>
        /// Star brush captured from the template in the constructor, restored when a report is not
        /// a favorite.
        /// </summary>
        private Brush originalStarFill;

        /// <summary>
        /// Makes the star, its tooltip and the lookup's favorites list match
        /// contextInfo.ReportViewContext.IsFavorite. When called off the UI thread, it re-runs
        /// itself there. A missing view context counts as not a favorite.
        /// </summary>
        private void UpdateReportFavoriteState()
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(UpdateReportFavoriteState);
                return;
            }
            string toolTipText = null;
            if (contextInfo.ReportViewContext != null && contextInfo.ReportViewContext.IsFavorite)
            {
                this.pathStar.Fill = NorbeTix.UI.Themes.ThemeManager.Instance.GetBrushByKey("Portal.Silverparts.ReportViewer.FavoritestStarOnBack");
                toolTipText = "Remove from favorites";
                hybridReportLookup.AddToFavorites(contextInfo.ReportId);
            }
            else
            {
                this.pathStar.Fill = originalStarFill;
                toolTipText = "Add to favorites";
                hybridReportLookup.RemoveFromFavorites(contextInfo.ReportId);
            }

            SetToolTip(this.bnFavorites, toolTipText);
        }

        /// <summary>
        /// Changes only a tooltip that is a ToolTip instance. A plain string or a missing tooltip
        /// is left untouched.
        /// </summary>
        private void SetToolTip(DependencyObject element, string toolTipText)
        {
            var toolTip = ToolTipService.GetToolTip(element) as ToolTip;
            if (toolTip != null)
                toolTip.Content = toolTipText;
        }

        /// <summary>
        /// The four wrappers map the host's show and hide handlers onto ShowHideDimensionAsync's
        /// two flags: hide selects hiding, and isRow selects rows over columns.
        /// </summary>
        private void ShowRowDimension(DataDimension dimension)
        {
            ShowHideDimensionAsync(dimension, false, true);
        }

        private void HideRowDimension(DataDimension dimension)
        {
            ShowHideDimensionAsync(dimension, true, true);
        }

        private void ShowColumnDimension(DataDimension dimension)
        {
            ShowHideDimensionAsync(dimension, false, false);
        }

        private void HideColumnDimension(DataDimension dimension)
        {
            ShowHideDimensionAsync(dimension, true, false);
        }

        /// <summary>
        /// Shows or hides one dimension of the matrix on the server by id and name, then reloads
        /// the view with the current search text. On success the output is redrawn and HasChanges
        /// becomes true, because the layout now differs from the saved definition. The busy flag is
        /// cleared whatever the outcome.
        /// </summary>
        private void ShowHideDimensionAsync(DataDimension dimension, bool hide, bool isRow)
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();

            // The host is reset before the context check, so the grid is cleared even when no
            // context is loaded.
            matrixOutputHost.Reset();
            if (ReportViewContext == null) return;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                if (hide) SilverServices.ReportViewService.HideMatrixDimensionByName(SilverServices.Context, ReportViewContext.ContextId, dimension.DimensionId, dimension.Name, isRow);
                else SilverServices.ReportViewService.ShowMatrixDimensionByName(SilverServices.Context, ReportViewContext.ContextId, dimension.DimensionId, dimension.Name, isRow);

                if (this.filterText != null)
                {
                    contextInfo.Configuration.TextFilter = filterText.Length > 0 ? filterText : null;
                }

                contextInfo.LoadReportViewInfoAsync(0, ReportTextOutputType.CellHierarchy);

                // The new output is set as the host's source from the worker. The completion then
                // only needs to display it.
                matrixOutputHost.MatrixSource = contextInfo.ReportViewContext.MatrixOutput;

            }, (args) =>
            {
                if (args.Error != null)
                {
                    HandleException(args.Error);
                }
                else if (!args.Cancelled)
                {
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        matrixOutputHost.ShowMatrixOutput();
                        UpdateRefreshTimer();
                        HasChanges = true;
                    });
                }

                matrixOutputHost.SetIsBusy(false);
            });
        }

        /// <summary>
        /// Refreshes the user's access rights on a worker thread before opening the save dialog on
        /// the UI thread, so the dialog sees current permissions for the context.
        /// </summary>
        private void SaveReportDefinition()
        {
            SilverDispatcher.StartSafeThread(() =>
            {
                contextInfo.RefreshUserAccess();
                SilverDispatcher.BeginInvoke(this, ShowSaveReportDialog);
            });
        }

        /// <summary>
        /// Only a confirmed dialog saves. OverrideCurrentReport saves in place.
        /// SaveAsInSharedFolder and SaveAsMyCopy save a copy under the entered name, shared or not.
        /// </summary>
        private void ShowSaveReportDialog()
        {
            var dlg = new SaveReportDialog();
            dlg.Closed += (sender, args) =>
            {
                if (dlg.DialogResult == true)
                {
                    if (dlg.SaveReportMode == SaveReportMode.OverrideCurrentReport)
                        SaveReportAsync();
                    else if (dlg.SaveReportMode == SaveReportMode.SaveAsInSharedFolder)
                        SaveAsAsync(dlg.ReportName, true);
                    else if (dlg.SaveReportMode == SaveReportMode.SaveAsMyCopy)
                        SaveAsAsync(dlg.ReportName, false);
                }
            };
            dlg.ReportViewContext = contextInfo.ReportViewContext;
            dlg.Show();
        }

        /// <summary>
        /// Saves the current matrix edits over the report definition. On success the timer
        /// restarts, HasChanges is cleared and a confirmation is shown. On error or cancel the
        /// stopped timer is not restarted here.
        /// </summary>
        private void SaveReportAsync()
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();
            if (ReportViewContext == null) return;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                SilverServices.ReportViewService.SaveReport(SilverServices.Context, ReportViewContext.ContextId, null);
            },
            (args) =>
            {
                if (args.Error != null)
                {
                    HandleException(args.Error);
                }
                else if (!args.Cancelled)
                {
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        UpdateRefreshTimer();
                        HasChanges = false;
                        MessageDialog.Show("Report Saved", "Report definition was succesfully saved.", MessageDialogButton.OK, MessageDialogIcon.Information);
                    });
                }
                matrixOutputHost.SetIsBusy(false);
            });
        }

        /// <summary>
        /// Saves the edited view as a new report under the given name. The shared flag chooses
        /// between a shared copy and the user's own. It follows the same timer and HasChanges rules
        /// as SaveReportAsync, without the message.
        /// </summary>
        private void SaveAsAsync(string name, bool shared)
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();
            if (ReportViewContext == null) return;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                SilverServices.ReportViewService.SaveReportAs(SilverServices.Context, ReportViewContext.ContextId, name, null, shared);
            },
            (args) =>
            {
                if (args.Error != null)
                {
                    HandleException(args.Error);
                }
                else if (!args.Cancelled)
                {
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        UpdateRefreshTimer();
                        HasChanges = false;
                    });
                }
                matrixOutputHost.SetIsBusy(false);
            });
        }


        /// <summary>
        /// Adds a dimension built from the field to rows or columns. The service identifies the
        /// dimension by its runtime type's full name. The view is then reloaded with the search
        /// text, and HasChanges is set on success.
        /// </summary>
        private void CreateMatrixDimension(AbstractDimension dimension, string field, bool isRow)
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();

            matrixOutputHost.Reset();
            if (ReportViewContext == null) return;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                SilverServices.ReportViewService.CreateMatrixDimension(SilverServices.Context, ReportViewContext.ContextId, dimension.GetType().FullName, field, isRow);

                if (this.filterText != null)
                {
                    contextInfo.Configuration.TextFilter = filterText.Length > 0 ? filterText : null;
                }

                contextInfo.LoadReportViewInfoAsync(0, ReportTextOutputType.CellHierarchy);

                matrixOutputHost.MatrixSource = contextInfo.ReportViewContext.MatrixOutput;

            }, (args) =>
            {
                if (args.Error != null)
                {
                    HandleException(args.Error);
                }
                else if (!args.Cancelled)
                {
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        matrixOutputHost.ShowMatrixOutput();
                        UpdateRefreshTimer();
                        HasChanges = true;
                    });
                }

                matrixOutputHost.SetIsBusy(false);
            });
        }


        /// <summary>
        /// Called synchronously by the wizard. It returns the service's string result for a
        /// dimension created from the field and then opened for editing. It needs a loaded
        /// ReportViewContext.
        /// </summary>
        private string CreateAndEditMatrixDefinition(AbstractDimension dimension, string field, bool isRow)
        {
            return SilverServices.ReportViewService.CreateAndEditMatrixDimension(SilverServices.Context, ReportViewContext.ContextId, dimension.GetType().FullName, field, isRow);
        }

        /// <summary>
        /// Both loaders run synchronously against the service. The wizard calls them to fill its
        /// steps.
        /// </summary>
        private ReportFieldInfo[] LoadReportFields()
        {
            return SilverServices.ReportViewService.GetFields(SilverServices.Context, ReportViewContext.ContextId);
        }

        private AbstractDimension[] LoadAvailableDimensions(string fullTypeName)
        {
            return SilverServices.ReportViewService.GetDimensionsForType(SilverServices.Context, fullTypeName);
        }

        #region WIZARDS
        /// <summary>
        /// Handlers given to the wizard context. A request from a hidden-values step becomes a show
        /// request for that dimension.
        /// </summary>
        private void ShowRowDataDimensionHandler(DataDimension dataDimension)
        {
            ShowHideDimensionAsync(dataDimension, false, true);
        }
        private void ShowColumnDataDimensionHandler(DataDimension dataDimension)
        {
            ShowHideDimensionAsync(dataDimension, false, false);
        }

        [Obsolete("This is going to be removed")]
        private IMiniWizardPanel ShowWizard(UIElement stickTo)
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();

            var output = matrixOutputHost.MatrixSource;

            var wizardContext = new MatrixWizardContext()
            {
                ShowColumnDataDimension = ShowColumnDataDimensionHandler,
                ShowRowDataDimension = ShowRowDataDimensionHandler,

                FieldInitializer = LoadReportFields,
                DimensionInitializer = LoadAvailableDimensions,

                AddDimensionHandler = CreateMatrixDimension,
                AddAndEditDimensionHandler = CreateAndEditMatrixDefinition,
                ShowTemplateEditor = ShowEditTemplateDialog,
                ShowMatrixIntersection = ReportViewContext.ShowMatrixIntersectionData,
            };
            var menuHiddenValues = new List<HiddenMatrixValue>();
            var rowHiddenVaues = (output.HiddenRows ?? new DataDimension[0]).Select(item => new HiddenMatrixValue(item, true)).ToList();
            var columnsHiddenVaues = (output.HiddenColumns ?? new DataDimension[0]).Select(item => new HiddenMatrixValue(item, false)).ToList();

            menuHiddenValues.AddRange(rowHiddenVaues);
            menuHiddenValues.AddRange(columnsHiddenVaues);

            var menuItems = new List<ContextMenuItem>();
            menuItems.Add(new ContextMenuItem { Label = "Add Row" });
            menuItems.Add(new ContextMenuItem { Label = "Add Column" });

            if (menuHiddenValues.Count > 0)
            {
                menuItems.Add(ContextMenuItem.SeparatorItem);
                if (rowHiddenVaues.Count > 0) menuItems.Add(new ContextMenuItem { Label = "Restore Row Hidden Values" });
                if (columnsHiddenVaues.Count > 0) menuItems.Add(new ContextMenuItem { Label = "Restore Column Hidden Values" });
            }

            if (ReportViewContext.ShowMatrixIntersectionData)
            {
                menuItems.Add(ContextMenuItem.SeparatorItem);
                menuItems.Add(new ContextMenuItem { Label = "Edit Intersection Template" });
                menuItems.Add(new ContextMenuItem { Label = "Edit Summary Intersection Template" });
            }

            var menu = new ContextMenuView(menuItems)
            {
                AutoCloseMenu = true,
                AutoHideMenu = true,
                Highlighted = true
            };
            menu.ShowAtBottom(stickTo);

            IMiniWizardPanel existingWizard = null;


            return existingWizard;
        }

        /// <summary>
        /// Builds the configuration menu the host shows. It offers add row and add column wizards,
        /// restore entries only for the sides that have hidden dimensions, and template editors
        /// when the report shows intersection data. Both refresh sources are stopped while the menu
        /// is open.
        /// </summary>
        private ContextMenuView BuildConfigurationMenu(Action actionCompleteHandler)
        {

            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();

            var output = matrixOutputHost.MatrixSource;

            var wizardContext = new MatrixWizardContext()
            {
                ShowColumnDataDimension = ShowColumnDataDimensionHandler,
                ShowRowDataDimension = ShowRowDataDimensionHandler,

                FieldInitializer = LoadReportFields,
                DimensionInitializer = LoadAvailableDimensions,

                AddDimensionHandler = CreateMatrixDimension,
                AddAndEditDimensionHandler = CreateAndEditMatrixDefinition,
                ShowTemplateEditor = ShowEditTemplateDialog,
                ShowMatrixIntersection = ReportViewContext.ShowMatrixIntersectionData,
            };

            // Null hidden lists from the output become empty lists, so the counts below never see
            // null.
            wizardContext.RowHiddenVaues = (output.HiddenRows ?? new DataDimension[0]).Select(item => new HiddenMatrixValue(item, true)).ToList();
            wizardContext.ColumnsHiddenVaues = (output.HiddenColumns ?? new DataDimension[0]).Select(item => new HiddenMatrixValue(item, false)).ToList();

            // Every entry hangs under one root item that the menu view is built from.
            var menuItem = new ContextMenuItem();
            var menu = new ContextMenuView(menuItem)
            {
                AutoCloseMenu = true,
                AutoHideMenu = true,
                Highlighted = true,
            };



            // menu.StickTo is read when an entry is clicked, not when it is built, so the wizard
            // anchors to wherever the menu was shown.
            menuItem.Items.Add(new ContextMenuItem("Add Row", item => RunAddWizard(menu.StickTo, wizardContext, actionCompleteHandler, true)));
            menuItem.Items.Add(new ContextMenuItem("Add Column", item => RunAddWizard(menu.StickTo, wizardContext, actionCompleteHandler, false)));

            if (wizardContext.RowHiddenVaues.Count > 0 || wizardContext.ColumnsHiddenVaues.Count > 0)
            {
                menuItem.Items.Add(ContextMenuItem.SeparatorItem);
                if (wizardContext.RowHiddenVaues.Count > 0) menuItem.Items.Add(new ContextMenuItem("Restore Row Hidden Values", item => RunRestoreHiddenValues(menu.StickTo, wizardContext, actionCompleteHandler, true)));
                if (wizardContext.ColumnsHiddenVaues.Count > 0) menuItem.Items.Add(new ContextMenuItem("Restore Column Hidden Values", item => RunRestoreHiddenValues(menu.StickTo, wizardContext, actionCompleteHandler, false)));
            }

            if (ReportViewContext.ShowMatrixIntersectionData)
            {
                menuItem.Items.Add(ContextMenuItem.SeparatorItem);
                menuItem.Items.Add(new ContextMenuItem("Edit Intersection Template", item => ShowTemplateEditor(wizardContext, actionCompleteHandler, false)));
                menuItem.Items.Add(new ContextMenuItem("Edit Summary Intersection Template", item => ShowTemplateEditor(wizardContext, actionCompleteHandler, true)));
            }

            // Closing without a selection runs the completion handler and restarts the timer
            // stopped above. When an entry is chosen, that entry's flow handles completion and the
            // timer instead.
            menu.MenuHidden += (m, args) =>
            {
                if (args.SelectedItem == null)
                {
                    if (actionCompleteHandler != null)
                        actionCompleteHandler();

                    UpdateRefreshTimer();
                }
            };

            return menu;
        }



        /// <summary>
        /// Opens the add-dimension wizard anchored at the bottom centre of the menu's source
        /// element. For example, an element 200 by 30 gives the point (100, 30) with zero size.
        /// When the panel closes, a change reloads the view with HasChanges set. Otherwise only the
        /// timer restarts. Either way the completion handler runs.
        /// </summary>
        private void RunAddWizard(GlobalPoint stickTo, MatrixWizardContext wizardContext, Action actionCompleteHandler, bool forRow)
        {
            var r = new GlobalRectangle(stickTo.SourceElement, new Point(stickTo.SourceElement.RenderSize.Width / 2, stickTo.SourceElement.RenderSize.Height), new Size(0, 0));

            wizardContext.IsRow = forRow;

            var panel = MiniWizardHelper.DisplayWizard(r, new FieldPickerStep(wizardContext), double.NaN);

            panel.Closed += (sender, args) =>
            {
                if (wizardContext.ShouldRefresh) LoadMatrixOutputAsync(true);
                else UpdateRefreshTimer();

                if (actionCompleteHandler != null)
                    actionCompleteHandler();
            };

        }

        /// <summary>
        /// Same anchoring and close handling as RunAddWizard. The first step lists the hidden
        /// dimensions of the chosen side instead of the fields.
        /// </summary>
        private void RunRestoreHiddenValues(GlobalPoint stickTo, MatrixWizardContext wizardContext, Action actionCompleteHandler, bool forRow)
        {
            var r = new GlobalRectangle(stickTo.SourceElement, new Point(stickTo.SourceElement.RenderSize.Width / 2, stickTo.SourceElement.RenderSize.Height), new Size(0, 0));

            wizardContext.IsRow = forRow;

            var panel = MiniWizardHelper.DisplayWizard(r, new HiddenListStep(wizardContext), double.NaN);

            panel.Closed += (sender, args) =>
            {
                if (wizardContext.ShouldRefresh) LoadMatrixOutputAsync(true);
                else UpdateRefreshTimer();

                if (actionCompleteHandler != null)
                    actionCompleteHandler();
            };

        }
        /// <summary>
        /// The completion handler runs right after the editor is requested, not when the template
        /// dialog closes.
        /// </summary>
        private void ShowTemplateEditor(MatrixWizardContext wizardContext, Action actionCompleteHandler, bool forSummary)
        {
            wizardContext.ShowTemplateEditor(forSummary);
            if (actionCompleteHandler != null)
                actionCompleteHandler();
        }
       

        #endregion


        /// <summary>
        /// Opens the data behind a clicked intersection in the view chosen by DataDrillView. The
        /// enum value is cast directly to Views.
        /// </summary>
        private void LoadCellDataAsync(IntersectionData intersection)
        {
            DataDrillDown.ShowData(contextInfo, intersection, true, (Views)DataDrillView, NavigateBehavior.Default);
        }

        /// <summary>
        /// Loads the context menu for a matrix item. It gathers callable action headers for every
        /// entity attached to the intersection, then builds the menu items on the UI thread and
        /// raises ItemsLoaded. Failures are raised through ErrorLoadingItems on the UI thread
        /// instead of being thrown.
        /// </summary>
        class ItemActionLoader : IContextMenuItemsLoader
        {
            IntersectionDisplayData displayData;
            string folderId;

            public ItemActionLoader(IntersectionDisplayData displayData, string folderId)
            {
                this.displayData = displayData;
                this.folderId = folderId;
            }

            public void LoadAsync()
            {
                // Service calls must not run on the UI thread, so a call made there restarts on a
                // worker thread.
                if (SilverDispatcher.IsOnUIThread)
                {
                    SilverDispatcher.StartThread(LoadAsync);
                    return;
                }
                try
                {
                    var actions = new List<ActionHeader>();
                    foreach (var action in displayData.Actions)
                    {
                        var actionHeaders = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new[] { EntityActionType.CALL }, action.EntityTypeName, action.EntityID);
                        if (actionHeaders != null && actionHeaders.Length > 0)
                            actions.AddRange(actionHeaders);
                    }
                    SilverDispatcher.Send((x) =>
                    {
                        // The menu is built from the first action's entity type and id, with the
                        // collected headers and the part's folder. An empty result becomes a
                        // single disabled "no actions" item, so the menu is never empty.
                        var items = actions == null || actions.Count == 0 ? null : ContextMenuItemsBuilder.BuildActions(x, displayData.Actions[0].EntityTypeName, displayData.Actions[0].EntityID, folderId);
                        if (items == null || items.Length == 0)
                            items = new ContextMenuItem[] { new ContextMenuItem("no actions") { Disabled = true } };
                        if (ItemsLoaded != null)
                            ItemsLoaded(this, items);
                    }, actions);
                }
                catch (Exception e)
                {
                    SilverDispatcher.Send((x) =>
                    {
                        if (ErrorLoadingItems != null)
                            ErrorLoadingItems(this, x);
                    }, e);
                }
            }

            public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
            public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
        }

        /// <summary>
        /// Returns null when the intersection has no actions, so no loader is created. This also
        /// guarantees that ItemActionLoader can read Actions[0].
        /// </summary>
        public IContextMenuItemsLoader GetItemActionsLoader(IntersectionDisplayData displayData)
        {
            if (displayData.Actions == null || displayData.Actions.Length == 0)
                return null;
            return new ItemActionLoader(displayData, contextInfo.FolderId);
        }

        /// <summary>
        /// Loads the intersection or summary template and the report fields on the reporting pool,
        /// then opens the editor on the UI thread. Errors are shown in an error popup. The part's
        /// busy flag is cleared whatever the outcome.
        /// </summary>
        private void ShowEditTemplateDialog(bool isSummaryTemplate = false)
        {
            SetIsBusy(true);
            TableTemplate template = null;
            ReportFieldInfo[] fields = null;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                template = SilverServices.ReportViewService.LoadTableTemplate(SilverServices.Context, ReportViewContext.ContextId, isSummaryTemplate);
                fields = LoadReportFields();
            },
            (args) =>
            {
                if (args.Error != null)
                {
                    SilverDispatcher.BeginInvoke(this, SilverErrorPopup.ShowExeption, args.Error);
                }
                else if (!args.Cancelled)
                {
                    SilverDispatcher.BeginInvoke(this, ShowEditTemplateDialog, template, fields, isSummaryTemplate);
                }
                SetIsBusy(false);
            });
        }

        /// <summary>
        /// Opens the designer's table template editor with the loaded template and fields. Both
        /// refresh sources are stopped while it is open. Only a confirmed result is saved.
        /// Cancelling does not restart the timer here.
        /// </summary>
        private void ShowEditTemplateDialog(TableTemplate template, ReportFieldInfo[] fields, bool isSummaryTemplate)
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();


            Action<bool, TableTemplate> completed = (isConfirmed, result) =>
            {
                if (isConfirmed)
                {
                    SaveTableTemplateAsync(result, isSummaryTemplate);
                }
            };

            // For example, a summary template gives "Edit Summary Intersection Template", and a
            // plain one "Edit Intersection Template".
            var title = string.Format("Edit {0}Intersection Template", isSummaryTemplate ? "Summary " : string.Empty);

            LocalServicesHelper.DesignerService.EditTableTemplate(template, fields, title, completed);
        }



        /// <summary>
        /// Sends the edited template to the server, reloads the view with the search text and
        /// redraws it. On success HasChanges becomes true. The busy flag is cleared in every case.
        /// </summary>
        private void SaveTableTemplateAsync(TableTemplate template, bool isSummaryTemplate)
        {
            if (refreshTimer != null) refreshTimer.Stop();
            if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();

            matrixOutputHost.Reset();
            if (ReportViewContext == null) return;

            var threadPool = LocalServicesHelper.ReportingThreadPool;
            threadPool.RunAsync(() =>
            {
                matrixOutputHost.SetIsBusy(true);
                SilverServices.ReportViewService.UpdateTableTemplate(SilverServices.Context, ReportViewContext.ContextId, template, isSummaryTemplate);

                if (this.filterText != null)
                {
                    contextInfo.Configuration.TextFilter = filterText.Length > 0 ? filterText : null;
                }

                contextInfo.LoadReportViewInfoAsync(0, ReportTextOutputType.CellHierarchy);

                matrixOutputHost.MatrixSource = contextInfo.ReportViewContext.MatrixOutput;

            }, (args) =>
            {
                if (args.Error != null)
                {
                    HandleException(args.Error);
                }
                else if (!args.Cancelled)
                {
                    SilverDispatcher.BeginInvoke(this, () =>
                    {
                        matrixOutputHost.ShowMatrixOutput();
                        UpdateRefreshTimer();
                        HasChanges = true;
                    });
                }

                matrixOutputHost.SetIsBusy(false);
            });
        }

        /// <summary>
        /// Starts the periodic refresh when AutoRefresh is on. The timer is created once, only if
        /// AutoRefreshInterval is above zero, and keeps that interval afterwards. A zero interval
        /// means no timer is ever created and this call does nothing.
        /// </summary>
        protected void UpdateRefreshTimer()
        {
            if (!AutoRefresh)
                return;
            if (refreshTimer == null && AutoRefreshInterval > TimeSpan.Zero)
            {
                refreshTimer = new DispatcherTimer();
                refreshTimer.Interval = AutoRefreshInterval;
                refreshTimer.Tick += OnRefreshTimerTick;
            }
            if (refreshTimer != null) refreshTimer.Start();
        }

        /// <summary>
        /// Each tick stops the timer, so the next period starts only after the reload finishes and
        /// calls UpdateRefreshTimer. Refreshes therefore never overlap through the timer.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            if (refreshTimer.IsEnabled)
                refreshTimer.Stop();

            LoadMatrixOutputAsync(false);
        }


        /// <summary>
        /// Folder removal refreshes only in RefreshOnTreeChange mode. Messages without a folder id
        /// are ignored.
        /// </summary>
        private void OnFolderRemoved(FolderRemovedMessage message)
        {
            if (message.FolderId == null) return;
            if (RefreshOnTreeChange)
            {
                RunRefreshByEvent();
            }

        }

        /// <summary>
        /// Same rule as removal: added folders refresh only in RefreshOnTreeChange mode.
        /// </summary>
        private void OnFolderAdded(FolderAddedMessage message)
        {
            if (message.FolderId == null) return;
            if (RefreshOnTreeChange)
            {
                RunRefreshByEvent();
            }
        }

        /// <summary>
        /// Without RefreshOnAnyFolderChange, only changes to the part's own folder pass. For
        /// example, with only RefreshOnCurrentFolderChange set, a change to another folder returns
        /// at the second check, and a change to FolderId refreshes.
        /// </summary>
        private void OnFolderChanged(FolderChangedMessage message)
        {
            if (message.FolderId == null) return;
            if (!RefreshOnAnyFolderChange && message.FolderId != this.FolderId) return;
            if (RefreshOnTreeChange || RefreshOnAnyFolderChange || RefreshOnCurrentFolderChange)
            {
                RunRefreshByEvent();
            }
        }

        /// <summary>
        /// A message whose entity ids include this part's own folder id is ignored, and a null id
        /// list counts as empty. Any other message refreshes when RefreshOnContainedEntityChange is
        /// set.
        /// </summary>
        private void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message)
        {
            if ((message.EntityIds ?? new string[0]).Contains(this.FolderId)) return;
            if (RefreshOnContainedEntityChange)
            {
                RunRefreshByEvent();
            }
        }

        /// <summary>
        /// Folder-only refresh messages match on the folder id alone and ignore RefreshReportKeys.
        /// </summary>
        private void OnRefreshReportByFolderOrKey(RefreshReportByFolderMessage message)
        {
            if (this.RefreshReportByFolder && this.FolderId == message.FolderId)
                RunRefreshByEvent();
        }

        private void OnRefreshReportByFolderOrKey(RefreshReportByKeysMessage message)
        {
            if (this.RefreshReportByKey)
                OnRefreshReportByFolderOrKey(this.FolderId, message.Keys);
        }

        private void OnRefreshReportByFolderOrKey(RefreshReportByFolderAndKeysMessage message)
        {
            if (this.RefreshReportByFolderAndKey)
                OnRefreshReportByFolderOrKey(message.FolderId, message.Keys);
        }

        /// <summary>
        /// Refreshes at most once per message. It requires a matching folder and a non-empty
        /// RefreshReportKeys, then stops at the first shared key. For example, message keys a and b
        /// against RefreshReportKeys b refresh on b. A null key list counts as empty.
        /// </summary>
        private void OnRefreshReportByFolderOrKey(string folderId, string[] keys)
        {
            if (this.FolderId != folderId)
                return;
            if (ArrayUtilities.IsEmpty(RefreshReportKeys))
                return;
            foreach (var item in keys ?? new string[0])
            {
                if (RefreshReportKeys.Contains(item))
                {
                    RunRefreshByEvent();
                    return;
                }
            }
        }

        /// <summary>
        /// Converts the event into a RuntimeFiltersChangedMessage after the same folder and context
        /// checks, so both message types share the same update path.
        /// </summary>
        private void OnRuntimeFilterValueChanged(ChangeReportValuesEvent message)
        {
            if (message == null)
                return;

            if (this.FolderId != message.FolderId)
                return;

            if (ReportViewContext == null)
                return;

            OnRuntimeFilterValueChanged(RuntimeFiltersChangedMessage.FromChangeReportValuesEvent(message));
        }

        /// <summary>
        /// Applies filter values broadcast by other parts on the same folder. Only filters whose
        /// names appear in contextInfo.SharedFilters are taken. The view reloads once, and only if
        /// at least one value changed.
        /// </summary>
        private void OnRuntimeFilterValueChanged(RuntimeFiltersChangedMessage message)
        {
            if (message == null)
                return;

            if (this.FolderId != message.FolderId)
                return;

            if (ReportViewContext == null)
                return;

            bool update = false;
            // The list copies the configuration's DataPair references. Updating an existing pair
            // therefore changes it in the configuration at once, while added pairs appear only
            // after the array is written back.
            var newValues = new List<DataPair>(contextInfo.Configuration.FilterValues);
            foreach (var item in message.Messages)
            {
                foreach (var shared in contextInfo.SharedFilters)
                {
                    // Names must match exactly, including case. The stored pair name joins filter
                    // and property with a dot. For example, filter Region with property Code is
                    // stored as Region.Code.
                    if (0 == string.Compare(item.FilterName, shared, StringComparison.InvariantCulture))
                    {
                        var filterFormattedName = string.Format("{0}.{1}", item.FilterName, item.PropertyName);
                        var pair = newValues.FirstOrDefault(x => x.Name == filterFormattedName);
                        if (pair != null)
                        {
                            pair.OutputValue = item.Value;
                        }
                        else
                        {
                            pair = new DataPair()
                            {
                                Name = filterFormattedName,
                                OutputValue = item.Value,
                            };
                            newValues.Add(pair);
                        }
                        update = true;
                    }
                }
            }

            if (update)
            {
                contextInfo.Configuration.FilterValues = newValues.ToArray();
                LoadMatrixOutputAsync(false);
            }
        }

        /// <summary>
        /// Every bus-triggered refresh goes through temporizedRefreshAction, whose interval was set
        /// from IntervalBetweenEvents, instead of loading directly.
        /// </summary>
        private void RunRefreshByEvent()
        {
            temporizedRefreshAction.Execute();
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each getter returns a new command instance that wraps one of this part's actions.
        /// SaveCommand and SaveAsCommand both open the same save dialog, where the user chooses the
        /// save mode.
        /// </summary>
        public ICommand EditCommand
        {
            get { return new SilverPartCommand(ShowRTEFilters); }
        }

        public ICommand SearchCommand
        {
            get { return new SilverPartCommand(Search); }
        }

        public ICommand ExportCommand
        {
            // The toolbar export always starts with PDF as the default format.
            get { return new SilverPartCommand(() => Export(PrintExporterType.PDF)); }
        }

        public ICommand RefreshCommand
        {
            get { return new SilverPartCommand(() => LoadMatrixOutputAsync()); }
        }

        public ICommand DiscardChangesCommand
        {
            get { return new SilverPartCommand(DiscardChangesAsync); }
        }

        public ICommand SaveCommand
        {
            get { return new SilverPartCommand(SaveReportDefinition); }
        }

        public ICommand ChangeFavoriteCommand
        {
            get { return new SilverPartCommand(ChangeFavoritesAsync); }
        }

        public ICommand SaveAsCommand
        {
            get { return new SilverPartCommand(SaveReportDefinition); }
        }
        #endregion

        #region Filters
        /// <summary>
        /// Asks the server for an editing context for the report's runtime filters, on a worker
        /// thread, then shows the editor on the UI thread. An empty context id shows nothing.
        /// Failures are logged as warnings and shown in an error popup titled with the part's
        /// title.
        /// </summary>
        private void ShowRTEFilters()
        {
            if (contextInfo == null)
                return;

            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowRTEFilters);
                return;
            }

            try
            {
                string filtersContextId =
                    SilverServices.ReportViewService.BuildRuntimeEditContext(SilverServices.Context,
                        this.contextInfo.ReportViewContext.ContextId);
                if (!string.IsNullOrEmpty(filtersContextId))
                    SilverDispatcher.Send(ShowRuntimeEditableFilters, filtersContextId);
            }
            catch (Exception ex)
            {
                ex.LogWarning();
                SilverDispatcher.Send(() => { new SilverErrorPopup { Title = Title, Description = ex.Message, Content = ex.StackTrace, HasCloseButton = true }.Show(); });
            }
        }

        /// <summary>
        /// Form mode opens a dialog that reloads the view whenever it closes. Any other mode hosts
        /// an edit panel inline. That panel reloads on each change, and on close it clears the host
        /// and reloads only when the panel was confirmed.
        /// </summary>
        private void ShowRuntimeEditableFilters(string contextId)
        {
            if (ShowFiltersMode == ShowFiltersMode.Form)
            {
                var edit = LocalServicesHelper.EditObjectService.GetEditObjectDialog(contextId, DecisionsFramework.ServiceLayer.Actions.Common.PropertyEditorType.Expanded, "Runtime Editable Filters", new Size(200, 350));
                if (edit != null)
                {
                    edit.Closed += (sender, args) =>
                    {
                        LoadMatrixOutputAsync();
                    };
                    edit.Show();
                }
            }
            else
            {

                var panel = LocalServicesHelper.EditObjectService.GetEditObjectPanel(contextId);

                panel.Closed += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        this.filtersPanelHost.Children.Clear();
                        this.filtersPanelHost.Visibility = Visibility.Collapsed;

                        if (panel.Confirmend)
                            LoadMatrixOutputAsync();
                    }
                    );
                };

                panel.Changed += (sender, e) =>
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        LoadMatrixOutputAsync();
                    }
                    );
                };

                // The host holds only this panel. ResetView and UIDispose rely on that when they
                // close it.
                this.filtersPanelHost.Children.Clear();
                this.filtersPanelHost.Children.Add(panel);
                this.filtersPanelHost.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region Search

        /// <summary>
        /// Stores the search box text for the next load and reloads at once. The load methods read
        /// filterText to set the configuration's text filter.
        /// </summary>
        private void Search()
        {
            if (contextInfo == null)
                return;
            filterText = incrementalSearch.Text;
            LoadMatrixOutputAsync();
        }

        /// <summary>
        /// Null until the first search. After that it is kept across loads, so dimension and
        /// template edits keep the search applied.
        /// </summary>
        string filterText = null;
        #endregion

        #region IDispose method
        /// <summary>
        /// Stops and detaches the refresh timer, stops the event-driven refresh, closes an open
        /// inline filter panel and releases the report context before the base class disposes.
        /// </summary>
        protected override void UIDispose(bool disposing)
        {
            if (disposing)
            {
                if (refreshTimer != null)
                {
                    refreshTimer.Stop();
                    refreshTimer.Tick -= OnRefreshTimerTick;
                    refreshTimer = null;
                }
                if (temporizedRefreshAction != null) temporizedRefreshAction.Stop();

                if (this.filtersPanelHost != null && this.filtersPanelHost.Children.Count == 1)
                {
                    var panel = this.filtersPanelHost.Children[0] as EditEntityPanel;
                    panel.Close();
                }
                if (contextInfo != null)
                    contextInfo.Release();
            }
            base.UIDispose(disposing);
        }
        #endregion

        /// <summary>
        /// Takes an initial report from the configuration data under defaultReportId. A non-string
        /// value becomes null through the as cast and clears ReportId. Missing data or a missing
        /// key leaves ReportId unchanged.
        /// </summary>
        public void Configure(ISilverContext context, Dictionary<string, object> data)
        {
            if (data != null)
            {
                if (data.ContainsKey("defaultReportId"))
                {
                    var defaultReportId = data["defaultReportId"] as string;
                    this.ReportId = defaultReportId;
                }
            }
        }

        /// <summary>
        /// Opens the export dialog only once a report view context has loaded. It offers one
        /// section, labelled Matrix, for this part, report and folder.
        /// </summary>
        private void Export(PrintExporterType defaultType = PrintExporterType.PDF)
        {
            if (contextInfo != null)
            {
                var reportViewContext = contextInfo.ReportViewContext;
                if (reportViewContext != null)
                {
                    var exportSections = new List<Tuple<string, string>>();
                    exportSections.Add(new Tuple<string, string>("Matrix", "[Matrix]"));
                    var exportController = new PrintExportController<MatrixPart>((worker, view, part) => part, null, this, reportId, exportSections.ToArray(), FolderId);
                    exportController.ShowDialog();
                }
            }
        }



        /// <summary>
        /// Returns an empty string, not null, when no context has loaded. Export and RuntimeData
        /// test for that with IsNullOrWhiteSpace.
        /// </summary>
        private string GetReportViewContextId()
        {
            return contextInfo != null && contextInfo.ReportViewContext != null
                    ? contextInfo.ReportViewContext.ContextId
                    : string.Empty;
        }
    }
}
