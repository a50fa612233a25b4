/*
 * Quick-add step for a page report element. The user either names a new report, optionally using
 * the wizard, or picks an existing report from a tree, and the choice becomes a
 * ReportElementCreationInfo. Without a creationInfo from the caller, Submit moves on to
 * PageReportTypeStep to choose what to add. With one, its Type is copied over and the element is
 * created right away through PageReportTypeStep's CreateNewReport or CreateElement.
 * ReportElementCreationInfo carries the new-versus-existing choice, along with the type, series
 * and chart type that later steps fill in.
 */
using System;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Components.Page.ActionButtons;
using Welnotec.Components.Page.Components;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Reporting;
using System.Windows;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.SubcalcFields;
using NorbeTix.UI.Controls.Timber;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using Welnotec.Controls.Editors;
using System.Collections.Generic;

namespace Welnotec.Designers.Forms.QuickAdd
{
	using Welnotec.Controls.Editors;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;
	using DecisionsFramework.Design.Form;
	
	
	public partial class PageReportStep : QuickAddContentStepBase
	{
		
		private FormQuickAddContext context;

        private FormQuickAddContext formQuickAddContext;

        private ReportElementCreationInfo creationInfo;
		
		/// <summary>
		/// Public single-argument constructor, so PageQuickAddItem can create this step by
		/// reflection; it starts with no creationInfo.
		/// </summary>
		public PageReportStep(FormQuickAddContext context)
            : this(context, null)
		{
		}

        internal PageReportStep(FormQuickAddContext context, ReportElementCreationInfo creationInfo)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            this.context = context;
            // May be null; Submit uses it to decide whether another step follows.
            this.creationInfo = creationInfo;

            InitializeComponent();

            this.rbCreate.Checked += this.OnRadioButtonChecked;
            this.rbPick.Checked += this.OnRadioButtonChecked;
            // Called once by hand so the enabled states and IsValid match the radio buttons'
            // initial check states before any user input.
            this.OnRadioButtonChecked(null, null);

            this.txtCreateName.TextChanged += this.OnCreateNameChanged;

            // The tree starts from a root ReportTreeNode built with an empty name.
            this.tree.RootModelNode = new ReportTreeNode(string.Empty, null);
            this.tree.SelectedNodeChanged += this.OnSelectedNodeChanged;

            this.HasNextStep = true;
        }

        private void OnCreateNameChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateIsValid();
        }

        private void OnRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            // Create mode enables the name box and the wizard check box; pick mode enables the
            // tree.
            this.chkUseWizard.IsEnabled = this.rbCreate.IsChecked.HasValue ? this.rbCreate.IsChecked.GetValueOrDefault() : false;
            this.txtCreateName.IsEnabled = this.rbCreate.IsChecked.HasValue ? this.rbCreate.IsChecked.GetValueOrDefault() : false;
            this.tree.IsEnabled = this.rbPick.IsChecked.HasValue ? this.rbPick.IsChecked.GetValueOrDefault() : false;

            this.UpdateIsValid();
        }

        private void OnSelectedNodeChanged(object sender, SilverTreeNodeEventArgs args)
        {
            this.UpdateIsValid();
        }

        private void UpdateIsValid()
        {
            if (this.rbCreate.IsChecked.GetValueOrDefault() && this.rbCreate.IsChecked.HasValue)
            {
                // Create mode is valid with any non-blank name. Otherwise, including when neither
                // button is checked, validity needs a selected node whose data is a
                // ReportDocumentNode.
                this.IsValid = ! string.IsNullOrWhiteSpace(this.txtCreateName.Text);
            }
            else
            {
                var reportTreeNode = this.tree.SelectedNode == null ? null : this.tree.SelectedNode.NodeData as ReportDocumentNode;
                this.IsValid = ! (reportTreeNode == null);
            }
        }

        public override void Submit(string button)
        {
            if (!this.IsValid) return;

            ReportElementCreationInfo info = null;

            if (rbCreate.IsChecked.GetValueOrDefault() && rbCreate.IsChecked.HasValue)
            {
                if (!string.IsNullOrWhiteSpace(this.txtCreateName.Text))
                {
                    // A null IsChecked on the wizard check box counts as unchecked.
                    info = new ReportElementCreationInfo(this.txtCreateName.Text, this.chkUseWizard.IsChecked.HasValue ? this.chkUseWizard.IsChecked.GetValueOrDefault() : false);
                }
                    
            }
            else
            {
                var reportTreeNode = this.tree.SelectedNode == null ? null : this.tree.SelectedNode.NodeData as ReportDocumentNode;
                if (reportTreeNode != null && reportTreeNode.Report != null)
                {
                    // Existing reports are identified by their ComponentRegistrationId, and the
                    // report name is kept as NewName.
                    info = new ReportElementCreationInfo(
                        reportTreeNode.Report.ComponentRegistrationId, reportTreeNode.Report.Name);
                }
            }

            if (info != null)
            {
                // With no creationInfo, the user still has to pick the element type on
                // PageReportTypeStep.
                if (this.creationInfo == null)
                {
                    this.InvokeMoveNext(new PageReportTypeStep(this.context, info));
                }
                else
                {
                    // Only the element type is taken from the caller's info; the new info supplies
                    // the report choice.
                    info.Type = this.creationInfo.Type;
                    FormQuickAddContext contextWrapper = new FormQuickAddContextWrapper(this.context, button, this);

                    // New reports are created on a background thread through
                    // SilverDispatcher.StartThread, and an existing id goes straight to
                    // CreateElement; both paths report back through InvokeCompleted. If neither
                    // case applies, nothing happens.
                    if (info.CreateNew)
                    {
                        SilverDispatcher.StartThread(PageReportTypeStep.CreateNewReport, button, contextWrapper, info, new Action<string>(this.InvokeCompleted));
                    }
                    else if (! string.IsNullOrWhiteSpace(info.ExistingId))
                    {
                        PageReportTypeStep.CreateElement(info.ExistingId, button, contextWrapper, info, new Action<string>(this.InvokeCompleted));
                    }
                }
            }
		}
	}

    /// <summary>
    /// Carries the report choice between quick-add steps. The new-report constructor sets
    /// ExistingId to null, while the other two leave it a string, empty by default. No constructor
    /// sets Type or Series.
    /// </summary>
    internal class ReportElementCreationInfo
    {
        public bool CreateNew { get; private set; }

        public string NewName { get; private set; }

        public bool UseWizard { get; private set; }

        public string ExistingId { get; private set; }

        public ReportElementCreationType Type { get; set; }

        public SubCalcFieldDefinition[] Series { get; set; }

        public Type ChartType { get; set; }

        /// <summary>
        /// The default state has CreateNew false and an empty ExistingId, which PageChartTypeStep
        /// treats as a request for a new report.
        /// </summary>
        public ReportElementCreationInfo()
        {
            this.CreateNew = false;
            this.NewName = string.Empty;
            this.UseWizard = false;
            this.ExistingId = string.Empty;
            this.ChartType = null;
        }

        public ReportElementCreationInfo(string existingId, string name)
        {
            this.CreateNew = false;
            this.NewName = name;
            this.UseWizard = false;
            this.ExistingId = existingId;
            this.ChartType = null;
        }

        public ReportElementCreationInfo(string newName, bool useWizard)
        {
            this.CreateNew = true;
            this.NewName = newName;
            this.UseWizard = useWizard;
            this.ExistingId = null;
            this.ChartType = null;
        }
    }
}
