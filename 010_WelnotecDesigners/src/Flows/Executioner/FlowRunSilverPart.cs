/*
 * A page part that runs a flow inside a FormRunSurfaceController. InitializePart records the
 * folder and the page name from the page context. Outside design mode, and only when a flow id is
 * set, it creates the controller, subscribes to its property changes and starts it with the flow
 * id, folder and page name. When the controller reports completion without failure, the same
 * settings start it again, so the flow restarts after each successful run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using C1.Silverlight;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using Welnotec.Editors.Attributes;
using DecisionsFramework.SL;
using DecisionsFramework.Design.Flow.Service.Execution;

namespace Welnotec.Designers.Flows.Executioner
{
	[Writable]
	public sealed class FlowRunSilverPart : SilverPart
	{

		public FlowRunSilverPart()
		{
			this.RequestedHeight = 200;
			this.RequestedWidth = 200;

			this.Title = "Flow Surface";
		}

		string flowId;
		string folderId = string.Empty;
		string pageName = string.Empty;

		public override void InitializePart(PageContext context)
		{
			base.InitializePart(context);
			this.folderId = context.FolderId;

			// PageName is optional; without it the empty default is passed on.
			if (context.Data.ContainsKey("PageName"))
				this.pageName = (string)context.Data["PageName"];

			if(!this.IsInDesignMode && !(string.IsNullOrWhiteSpace(this.FlowId)))
			{
				var control = new FormRunSurfaceController();
				control.PropertyChanged += OnControllerPropertyChanged;
				this.Content = control;
				control.Initialize(new Dictionary<string, string>()
				{
					{ "flowId", this.FlowId },
					{ "FolderId", this.folderId },
					{ "PageName", this.pageName }
				}, null);
			}
		}

		private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var controller = this.Content as FormRunSurfaceController;
			// If Content is no longer the controller, the cast gives null and nothing happens; a
			// failed run stays on screen instead of restarting.
			if (e.PropertyName == "IsComplete" && controller != null && controller.IsComplete && !controller.WasFail)
			{
				controller.Initialize(new Dictionary<string, string>()
				{
					{ "flowId", this.FlowId },
					{ "FolderId", this.folderId },
					{ "PageName", this.pageName }
				}, null);
			}
		}

		[WritableValue]
		[ElementRegistrationPickerEditor(ElementType.Flow)]
		[PropertyClassification(10, "Flow ID", new string[] { "Flow Info" })]
		public string FlowId
		{
			// The flow id is read in InitializePart and on each restart, so a new value takes
			// effect from the next restart on.
			get { return flowId; }
			set { ChangeProperty(ref flowId, value); }
		}
	}
}
