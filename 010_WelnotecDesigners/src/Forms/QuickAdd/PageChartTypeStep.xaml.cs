/*
 * Last step of the page quick-add chart flow. It shows one radio button per chart part type and
 * writes the chosen type into the shared ReportElementCreationInfo. It then either creates a new
 * report on a background thread or adds an element for an existing report. The constructor builds
 * the buttons and RadioButtonChecked keeps IsValid current. Submit reads the checked button's Tag
 * back as the chart Type and hands off to PageReportTypeStep's CreateNewReport or CreateElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Themes;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Services.Folder;
using Welnotec.Components.Page.ActionButtons;
using Welnotec.Components.Page.Charts;
using Welnotec.Components.Page.Components;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.Reporting;
using System.Windows;
using DecisionsFramework.Design.Report;
using Timber = Welnotec.Designers.Forms.QuickAdd;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using Welnotec.Controls.Editors;

namespace Welnotec.Designers.Forms.QuickAdd
{
	using Welnotec.Controls.Editors;
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;
	using DecisionsFramework.Design.Form;
	
	
	public partial class PageChartTypeStep : QuickAddContentStepBase
	{
		
		private FormQuickAddContext context;

        private ReportElementCreationInfo creationInfo;

        /// <summary>
        /// A fresh GUID per instance gives this step's radio buttons their own group, so they only
        /// exclude each other. Submit filters on the same name when it looks for the checked
        /// button.
        /// </summary>
        private string radioGroup = Guid.NewGuid().ToString();
		
		internal PageChartTypeStep(FormQuickAddContext context, ReportElementCreationInfo creationInfo)
		{
            if (context == null)
                throw new ArgumentNullException("context");

            if (creationInfo == null)
                throw new ArgumentNullException("creationInfo");

            this.context = context;
            this.creationInfo = creationInfo;

			InitializeComponent();

            // No step follows this one. IsValid starts true even though nothing is checked yet, so
            // Submit itself returns early when no button is checked.
            this.HasNextStep = false;
            this.IsValid = true;
            this.HasAdvancedButton = true;

            // The order of these calls is the display order, and each label is also used as the
            // translation key.
            AddRadioButton<AreasChartPart>("Area Chart");
            AddRadioButton<BarsChartPart>("Bars Chart");
            AddRadioButton<BubblesChartPart>("Bubbles Chart");
            AddRadioButton<BulletsChartPart>("Bullets Chart");
            AddRadioButton<ColumnsChartPart>("Columns Chart");
            AddRadioButton<CounterChartPart>("Counter");
            AddRadioButton<CountersChartPart>("Counters");
            AddRadioButton<DotsChartPart>("Dots Chart");
            AddRadioButton<GaugesChartPart>("Gauge Chart");
            AddRadioButton<LinesChartPart>("Lines Chart");
            AddRadioButton<MixedBarsChartPart>("Mixed Bars Chart");
            AddRadioButton<PieChartPart>("Pie Chart");
            AddRadioButton<RingChartPart>("Ring Chart");
            AddRadioButton<SimpleBarsChartPart>("Simple Bars Chart");
            AddRadioButton<StackedBarsChartPart>("Stacked Bars Chart");
            AddRadioButton<WinLooseBarsChartPart>("Win/Loose Bars Chart");
		}

        private void AddRadioButton<T>(string label) where T : ChartPart
        {
            RadioButton rb = new RadioButton
            {
                GroupName = this.radioGroup
            };
            ThemeManager.SetStyleKey(rb, "RadioButton");
            TranslationHelper.SetTranslationKey(rb, label);
            rb.Margin = new Thickness(5);
            // Tag carries the chart part Type, for example typeof(PieChartPart) for "Pie Chart",
            // and Submit assigns it to creationInfo.ChartType.
            rb.Tag = typeof(T);
            rb.Checked += this.RadioButtonChecked;
            this.LayoutRoot.Children.Add(rb);
        }

        private void RadioButtonChecked(object sender, RoutedEventArgs e)
        {
            var button = sender as RadioButton;

            // make sure the selected item is a type
            this.IsValid = button != null && button.Tag is Type;
        }

        public override void Submit(string button)
        {
            // Takes the first checked button in this instance's group; since the buttons share one
            // group, at most one is checked.
            var checkedButton = this.LayoutRoot.Children.OfType<RadioButton>().FirstOrDefault(r => r.GroupName == this.radioGroup && r.IsChecked.GetValueOrDefault() && r.IsChecked.HasValue);
            if (checkedButton == null || !(checkedButton.Tag is Type))
            {
                return;
            }

            this.creationInfo.ChartType = (Type)checkedButton.Tag;

            // The wrapper bundles the context with the pressed button and this step, for use by
            // the creation helpers.
            FormQuickAddContext contextWrapper = new FormQuickAddContextWrapper(this.context, button, this);

            // A creationInfo built by the parameterless constructor has CreateNew false and
            // ExistingId empty, so it also takes this new-report branch. Only a non-blank
            // ExistingId with CreateNew false goes to CreateElement.
            if (this.creationInfo.CreateNew || string.IsNullOrWhiteSpace(this.creationInfo.ExistingId))
            {
                // New reports are created through SilverDispatcher.StartThread, while an element
                // for an existing report is created by a direct call; both report back through
                // InvokeCompleted.
                SilverDispatcher.StartThread(PageReportTypeStep.CreateNewReport, button, contextWrapper, this.creationInfo, new Action<string>(this.InvokeCompleted));
            }
            else
            {
                PageReportTypeStep.CreateElement(this.creationInfo.ExistingId, button, contextWrapper, this.creationInfo, new Action<string>(this.InvokeCompleted));
            }
		}
	}
}
