/*
 * Shows one configured report's populated-list text output in a list box. The report id is a
 * designer property. In design mode each change to it reloads the list, and at run time the list
 * loads once, when the part gets its page context. A load asks the report view service for data on
 * a worker thread and then sets the list box items on the dispatcher. As each item grid loads, its
 * height is added to a running total, and the list box Tag holds that total times 1.3, negated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.SL;

namespace Welnotec.Components.Page.ReportViewer
{
    public partial class EntityScrollerPart : SilverPart, IElementLinkProvider
    {
        private string entitiesReportId = string.Empty;
        /// <summary>
        /// Running sum of the ActualHeight of every item grid loaded so far; nothing in this class
        /// sets it back to zero.
        /// </summary>
        private double listBoxItemsHeight = 0;

        [ReportPickerEditor]
        [PropertyClassification(0, "Entities report", "Reports")]
        [WritableValue]
        public string EntitiesReportId
        {
            get { return entitiesReportId; }
            set
            {
                // Notifies only on a real change, so setting the same id again does not trigger
                // another design-time reload.
                if (entitiesReportId != value)
                {
                    entitiesReportId = value;
                    this.OnPropertyChanged("EntitiesReportId");
                }
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null instead of an empty array when no report is set, and a whitespace-only
            // id counts as unset; otherwise it returns a single usage that links the report with
            // the role "Entities Report".
            return string.IsNullOrWhiteSpace(EntitiesReportId) ? null :
                                                               new ElementUsageData[] 
                                                               {new ElementUsageData() 
                                                               {ToEntityId = EntitiesReportId, Role = "Entities Report"}};
        }

        public EntityScrollerPart()
        {
            InitializeComponent();
        }

        public override void InitializePart(DecisionsFramework.SL.PageContext context)
        {
            // The base initialization runs before the load, which reads this.Context.FolderId.
            base.InitializePart(context);
            UpdateList();
        }

        private void UpdateList()
        {
            // The service call runs off the UI thread; SilverDispatcher.Send then sets ItemsSource
            // on the control's own thread.
            SilverDispatcher.StartThread(delegate()
            {
                // Turns null into empty so that the check below can skip the fetch; when no report
                // is set, the list box keeps whatever items it already had.
                string reportId = String.IsNullOrEmpty(this.EntitiesReportId) ? string.Empty : EntitiesReportId;

                if (!string.IsNullOrEmpty(reportId))
                {
                    ReportTextOutput[] reportTextOutputs = SilverServices.ReportViewService.GetReportTextOutput(SilverServices.Context, reportId, this.Context.FolderId, ReportTextOutputType.PopulatedList);

                    SilverDispatcher.Send(() =>
                      {
                          this.listBox.ItemsSource = reportTextOutputs;    
                      });
                }
            });
        }

        private void LayoutRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.listBox.Height = this.LayoutRoot.ActualHeight;
            this.listBox.Width = this.LayoutRoot.ActualWidth;
            // Recomputes Tag from the accumulated height on resize; for example, items totalling
            // 200 give a Tag of -260.
            this.listBox.Tag = -(this.listBoxItemsHeight * 1.3);
        }
        private void gridListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as Grid;
            if (grid != null)
            {
                // For example, item grids of 30 and 50 leave a total of 80 and a Tag of -104.
                this.listBoxItemsHeight += grid.ActualHeight;
                this.listBox.Tag = -(listBoxItemsHeight * 1.3);
            }
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            if (e.PropertyName == "EntitiesReportId")
            {
                // The reload happens only in design mode; at run time InitializePart loads the
                // list.
                if (this.EnvironmentState == SilverEnvironmentState.Design)
                    UpdateList();
            }

        }

    }
}
