/*
 * Hosts the editor for one rule or truth table inside a designer window. Initialize opens a server
 * editing session from the "registrationId" parameter, takes the window title from the stored
 * configuration, and loads the step display data into a RuleBuilderHost. It then listens on a
 * notification bus named after the session, so that server-side adds, updates, removes and
 * reorders are applied to the local item tree. Selection runs through CurrentRuleStep, which keeps
 * the items' IsSelected flags, the designer information and the component inspector in step, and
 * then feeds CurrentEditableStep. Save runs on a worker thread, renders a preview on the UI thread
 * and sends both to the session; Dispose removes the bus listeners and unregisters the session.
 */
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Tree;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.Design.Flow.Service.Edit;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Core.Helpers;
using Welnotec.Designers.Common;
using Welnotec.Designers.Common.Mapping;
using Welnotec.Designers.Common.Sidebar;
using Welnotec.Designers.Common.Validation;
using Welnotec.Designers.Forms;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.Designers.Rules
{
	/// <summary>
	/// Implements two IProvider interfaces so other code can ask this designer for its
	/// RuleDesignerInformation and for a mapping context.
	/// </summary>
	public class RuleDesigner
		: DesignerContext
		, IPersistPopupSize
		, IProvider<RuleDesignerInformation>
		, IProvider<IMappingContext>
		, INotifyPropertyChanged
	{
		/// <summary>
		/// The static initializer runs once per type, so every RuleDesigner instance in the process
		/// shares this value.
		/// </summary>
		internal static string ClientId = "rule.designer." + Guid.NewGuid().ToString();

		/// <summary>
		/// Tells the selection view when the current rule step or editable step changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Does nothing when no handler is attached; otherwise it passes the property name
		/// unchanged.
		/// </summary>
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Set in Initialize from the "registrationId" parameter, with an empty string as the
		/// default.
		/// </summary>
		private string ruleId;
		/// <summary>
		/// Returned by OpenRuleForEditing; every later service call and the bus name depend on it.
		/// </summary>
		private string ruleSessionId;
		/// <summary>
		/// Built in the constructor, so Designer and RootModel have a host before Initialize runs,
		/// although host.Root stays unset until host.Initialize is called.
		/// </summary>
		private RuleBuilderHost host;

		private Button btnSave;
		private Button btnCreateCheckPoint;
		private Button btnCloseDesigner;

		public RuleDesigner(IDictionary<string, string> parameters) : base(parameters)
		{
			this.host = new RuleBuilderHost();
		}

		/// <summary>
		/// Throws InvalidOperationException when the "registrationId" parameter is absent or the
		/// server returns no session id, so nothing after the session block runs without a session.
		/// </summary>
		public override void Initialize(IBackgroundWorker worker)
		{
			base.Initialize(worker);
			RuleEditServiceClient ruleEditService = new RuleEditServiceClient();
			this.isTruthTable = false;

			if (this.parameters.ContainsKey("registrationId"))
			{
				// The assignment inside the argument stores the rule id and opens the session for
				// that id in one step.
				this.ruleSessionId = ruleEditService.OpenRuleForEditing(SilverServices.Context, this.ruleId = GetParameter("registrationId", string.Empty));
				if (string.IsNullOrEmpty(this.ruleSessionId))
					throw new InvalidOperationException("Rule editing session could not be created.");

				var settingService = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.ruleId);
				if (settingService != null)
				{
					// A null ElementAttribute is treated as an empty array, so Contains is false
					// and the plain "Rule : name" title is used.
					if((settingService.ElementAttribute ?? new ElementType[0]).Contains(DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ElementType.Truth))
					{
						this.WindowTitle = string.Format( "Truth Table : {0}", settingService.Name);
						this.isTruthTable = true;
					}
					else this.WindowTitle = string.Format("Rule : {0}", settingService.Name);
				}
				else this.WindowTitle = "Rule";

				worker.ShowMessage("rule editing session: {0}.", this.ruleSessionId);

				var designerSetting =
					LocalServicesHelper.DesignerSettingsService.DesignerSettings;

				var productName = designerSetting.ProductNameToShowInDesigners;
				// For example, a ProductNameToShowInDesigners of "Studio" gives the title "Studio
				// Rule Designer".
				var title = String.Format("{0} Rule Designer", productName);

				// The folder id is null when no configuration entry was found; CurrentRuleStep
				// later rebuilds this object from itself, adding the selected step id.
				this.DesignerInformation = new RuleDesignerInformation(title, this.ruleId, settingService != null ? settingService.EntityFolderID : null, this.ruleSessionId);

				// settingService may be null here, as the title logic above allows; the folder
				// ids are then passed as null.
				this.InitializePageViews(worker, settingService != null ? settingService.EntityFolderID : null, settingService != null ? settingService.HistoryFolderID : null, settingService);
			}
			else
				throw new InvalidOperationException("No rule id found.");

			RuleStepDisplayData[] displayData = ruleEditService.GetStepDisplayData(SilverServices.Context, this.ruleSessionId);
			// Runs host.Initialize on the UI thread; a null result from the service becomes an
			// empty array, so the host still gets an empty tree.
			SilverDispatcher.Send(this.host.Initialize, this, this.ruleSessionId, this.isTruthTable, displayData ?? new RuleStepDisplayData[0]);
			// For a session id "abc" the bus is "rule.designer.abc", so each editing session has
			// its own bus.
			this.clientEventsBusName = "rule.designer." + this.ruleSessionId;
			// The ids are kept so Dispose can remove exactly these listeners; the handler is
			// delivered on the UI thread.
			listenerIds = new string[]
			{
				NotificationBusRepository.GetBus(this.clientEventsBusName).AddListener<RuleServiceStepNotification>(
						this.OnRuleServiceNotificationReceived,
						DecisionsFramework.Utilities.Messaging.MessageThreadOption.UIThread)
			};
			// Pairs the session id with the bus name; Dispose calls UnRegister with the same
			// session id.
			NorbeTix.UI.Core.ClientEventsHandler.Register(this.ruleSessionId, this.clientEventsBusName);
			// Runs after host.Initialize, because ComponentInspectorModel can only be built once
			// host.Root and the validation watcher both exist.
			SilverDispatcher.Send(CreateValidationAndComponentModels, worker);
			ShowRuleEditingContext();
			// Truth tables get no selection view, so selectionView stays null for them and Dispose
			// skips it.
			if(!isTruthTable)
				SilverDispatcher.Send(() =>
				{
					this.selectionView = new Designers.Rules.RuleBuilderSelectionView(this);
				});

		}

		/// <summary>
		/// When the root holds nothing but ActionsModel items, an EmptyRuleSelectionItem becomes
		/// the editable step so the editing panel still has something to show.
		/// </summary>
		protected override void OnDesignerContextLoaded()
		{
			base.OnDesignerContextLoaded();
			if (this.host.Root.AllChildren.Where(x => !(x is ActionsModel)).Count() == 0)
			{
				CurrentEditableStep = new EmptyRuleSelectionItem(this);
			}
		}

		/// <summary>
		/// HasToolboxModel returns false in this class, so the toolbox branch is skipped; the
		/// property editor and the messages list are always added, and the explorer only once
		/// ComponentInspectorModel is no longer null.
		/// </summary>
		protected override List<SidebarItem> BuildPrimarySidebarGroupItems()
		{
			List<SidebarItem> items = new List<SidebarItem>();
			if (HasToolboxModel)
			{
				var toolbox = CreateSidebarToolbox();
				if (toolbox != null)
					items.Add(toolbox);
			}

			var properties = CreateSidebarPropertyEditor("RULE PROPERTIES");
			items.Add(properties);

			items.Add(
	new SidebarMessages(
		OnValidationSourceSelected));

			ISilverNodeModel nodeModel = this.ComponentInspectorModel;
			if (nodeModel != null)
				items.Add(new SidebarExplorer(nodeModel, OnComponentSearchInspectorSelectedNodeChanged));

			return items;


		}


		/// <summary>
		/// Always returns an empty list.
		/// </summary>
		protected override List<SidebarItem> BuildSecondarySidebarGroupItems()
		{
			List<SidebarItem> items = new List<SidebarItem>();






			return items;
		}


		/// <summary>
		/// The watcher is created before InitializeModels, and its bus id is copied only after that
		/// call.
		/// </summary>
		private void CreateValidationAndComponentModels(IBackgroundWorker worker)
		{
			this.validationWatcher = new ValidationWatcher();
			this.InitializeModels(worker, true);
			this.ValidationNotificationBusId = this.validationWatcher.NotificationBusId;
			// The steps' issues were published before the messages list listened: publish them again.
			this.validationWatcher.RefreshValidation();
		}

		/// <summary>
		/// Base cleanup runs first; the rest runs only when disposing is true, and the listener
		/// cleanup only when Initialize got far enough to set the bus name.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!disposing) return;
			if (!String.IsNullOrEmpty(this.clientEventsBusName))
			{
				if (this.listenerIds != null)
				{
					var listenerId = String.Empty;
					for (int index = 0, length = this.listenerIds.Length; index < length; index++)
					{
						listenerId = this.listenerIds[index];
						NotificationBusRepository.GetBus(this.clientEventsBusName).RemoveListener(listenerId);
						 
					}
					// Cleared so a second Dispose call skips the removal loop.
					this.listenerIds = null;
				}
				NorbeTix.UI.Core.ClientEventsHandler.UnRegister(this.ruleSessionId);
			}
			if (this.selectionView != null)
			{
				this.selectionView.Dispose();
				this.selectionView = null;
			}
		}

		/// <summary>
		/// Add looks up the parent group by ParentGroupId in the root and its descendants and
		/// selects the new item; Update matches RuleStepId and updates a step or a group; Remove
		/// searches descendants only, so the root is never removed; UpdateRuleOrder is handled only
		/// for truth tables. Any other type returns without marking the designer dirty.
		/// </summary>
		private void OnRuleServiceNotificationReceived(RuleServiceStepNotification notification)
		{
			if (notification.NotificationType == RuleServiceNotificationType.Add)
			{
				try
				{
					var parentgroup = this.host.Root == null ? null : this.host.Root.DescendantsAndSelf().FirstOrDefault(i => i != null && i.Id == notification.DisplayData.ParentGroupId) as IRuleGroup;
					if (parentgroup != null)
					{
						var newItem = parentgroup.AddItem(notification.DisplayData, false);
						if (newItem != null) CurrentRuleStep = newItem;
					}
				}
				catch (Exception ex)
				{
					// A failed Add is reported in a popup and then still falls through to IsDirty.
					SilverErrorPopup.ShowExeption("Error processing ADD notification.", ex);
				}
			}
			else if (notification.NotificationType == RuleServiceNotificationType.Update)
			{
				try
				{
					var existingRuleStep = this.host.Root.DescendantsAndSelf().FirstOrDefault(i => i != null && i.Id == notification.RuleStepId);
					if (existingRuleStep != null)
					{
						if (existingRuleStep is IRuleStep)
							(existingRuleStep as IRuleStep).Update(notification.DisplayData);
						else if (existingRuleStep is IRuleGroup)
							(existingRuleStep as IRuleGroup).Update(notification.DisplayData);
					}
				}
				catch (Exception ex)
				{
					SilverErrorPopup.ShowExeption("Error processing UPDATE notification.", ex);
				}

			}
			else if (notification.NotificationType == RuleServiceNotificationType.Remove)
			{
				try
				{
					if (this.host.Root == null) return;
					var existingRuleStep = this.host.Root.Descendants().FirstOrDefault(i => i != null && i.Id == notification.RuleStepId);
					// The removal goes through the parent group, so an item with no IRuleGroup
					// parent is left in place.
					if (existingRuleStep != null && existingRuleStep.ParentGroup != null && existingRuleStep.ParentGroup is IRuleGroup)
					{
						(existingRuleStep.ParentGroup as IRuleGroup).RemoveItem(notification.RuleStepId);
					}
				}
				catch (Exception ex)
				{
					SilverErrorPopup.ShowExeption("Error processing UPDATE notification.", ex);
				}
			}
			else if (isTruthTable && notification.NotificationType == RuleServiceNotificationType.UpdateRuleOrder)
			{
				// A null id list becomes an empty array before it reaches the truth table
				// container.
				this.host.TruthTableContainer.UpdateRowOrder(notification.RuleStepIds ?? new string[0]);
			}
			else return;

			// Reached by every handled branch, even when no matching item was found; only the
			// early return in Remove skips it.
			this.IsDirty = true;
		}

		/// <summary>
		/// When called on the UI thread it restarts itself on a separate thread, so the service
		/// call runs off the UI thread, and then it rebuilds the host on the UI thread the same way
		/// Initialize does.
		/// </summary>
		private void RefreshTruthTable()
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(() => this.RefreshTruthTable());
				return;
			}
			RuleEditServiceClient ruleEditService = new RuleEditServiceClient();
			RuleStepDisplayData[] displayData = ruleEditService.GetStepDisplayData(SilverServices.Context, this.ruleSessionId);
			SilverDispatcher.Send(this.host.Initialize, this, this.ruleSessionId, this.isTruthTable, displayData ?? new RuleStepDisplayData[0]);
		}

		#region Interface Implementations

		protected override UIElement Designer
		{
			get { return this.host; }
		}

		/// <summary>
		/// Built lazily and only once; it stays null while host.Root or validationWatcher is
		/// missing, and the primary sidebar then leaves out the explorer.
		/// </summary>
		protected override ISilverNodeModel ComponentInspectorModel
		{
			get
			{
				if (this.componentModel == null && this.host.Root != null && this.validationWatcher != null)
					this.componentModel = new ComponentGroupNodeModel(this.validationWatcher, this.host.Root);
				return this.componentModel;
			}
		}

		/// <summary>
		/// Marshals itself onto the UI thread before it replaces the context builder for the
		/// current session.
		/// </summary>
		private void ShowRuleEditingContext()
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(this.ShowRuleEditingContext);
				return;
			}
			this.SetContextBuilder(new RuleContextBuilder(this.ruleSessionId, null));
		}

		/// <summary>
		/// A fixed string, so every rule designer reports the same window id.
		/// </summary>
		public string WindowId
		{
			get { return "RuleDesigner"; }
		}

		public override string SaveDialogTitle
		{
			get
			{
				return "Save Rule";
			}
		}
		
		protected override string DuplicatesLabel
		{
			get
			{
				return "Similar Rules:";
			}
		}

		/// <summary>
		/// Save and checkpoint buttons appear only when canSave is set and the close button only
		/// when canClose is set; each is bound to the busy state that Save switches on and off.
		/// </summary>
		protected override void CreateToolbar(Panel toolbar)
		{
			base.CreateToolbar(toolbar);

			if (toolbar == null) return;
			if (this.canSave)
			{
				toolbar.Children.Add(btnSave = FormDesigner.CreateButton(
					"Save Rule", String.Empty, this.DefaultSaveButtonClickHandler));
				this.BindBusyStateToButton(this.btnSave);
			}

			if (this.canClose)
			{
				toolbar.Children.Add(btnCloseDesigner = FormDesigner.CreateButton(
					"Close Rule", String.Empty, this.CloseWindowButtonClickHandler));
				this.BindBusyStateToButton(this.btnCloseDesigner);
			}

			if (this.canSave)
			{
				toolbar.Children.Add(btnCreateCheckPoint = FormDesigner.CreateButton(
					"Create Checkpoint", String.Empty, this.DefaultSaveBackupButtonClickHandler));
			    this.BindBusyStateToButton(this.btnCreateCheckPoint);
			}

			toolbar.Children.Add(FormDesigner.CreateButton("View Integration Details", String.Empty, this.GetApiUrl));
			toolbar.Children.Add(FormDesigner.CreateButtonSeparator());

			toolbar.Children.Add(FormDesigner.CreateButton("Debug Rule", String.Empty, this.OnDebugButtonClick));

			toolbar.Children.Add(FormDesigner.CreateButtonSeparator());
		}

		/// <summary>
		/// Debugging goes through StartSaveProcess, with DebugRule passed as the action to run
		/// after it.
		/// </summary>
		private void OnDebugButtonClick(object sender, RoutedEventArgs args)
		{
			StartSaveProcess(true, this.DebugRule);
		}

		/// <summary>
		/// The action headers are fetched off the UI thread and the one named "View Integration
		/// Details" is run on the UI thread; when no header has that name, nothing happens.
		/// </summary>
		private void GetApiUrl(object sender, RoutedEventArgs e)
		{
			SilverInvoker.SafeExecuteAsync(() =>
			{
				var actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1],
						typeof(ElementRegistration).FullName, this.ruleId);
				var defaultAction = actions.FirstOrDefault(actionItem => actionItem.Name == "View Integration Details");
				if (defaultAction == null) return;
				SilverInvoker.SafeExecuteUI(() =>
				{
					ActionHelper.ExecuteCommand(defaultAction, SilverServices.Context, typeof(ElementRegistration).FullName, this.ruleId, this.ruleId);
				});
			});
		}

		/// <summary>
		/// When called on the UI thread it queues itself on a worker with the same arguments and
		/// returns, and the worker's call then does the real work off the UI thread. Any failure
		/// shows a popup and calls SaveFailed, and the busy state is cleared in every case.
		/// </summary>
		protected override void Save(bool isUserAction, string comment, System.Action afterSave)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				this.AppendWorker(new FlowDesignerTypedSlave<bool, String, System.Action>(
					"saving",
					this.Save, isUserAction, comment, afterSave));
				return;
			}
			try
			{
				this.SetIsBusy(true);
				IContextProvider contextProvider = this.ContextEditor == null ? null : this.ContextEditor.Context;
				if (contextProvider != null) contextProvider.EditComplete(EditCompleteType.Save);
				// Runs on the UI thread; the empty id clears the selection before the preview is
				// taken.
				SilverDispatcher.Send(this.SetCurrentRuleStep, String.Empty);
				Storage<byte[], byte[]> storage = null;
				// The preview touches visuals, so it is rendered on the UI thread and handed back
				// through the captured variable.
				SilverDispatcher.Send(() => storage = this.GetPreview());
				RuleEditServiceClient ruleEditService = new RuleEditServiceClient();
				// storage.First is the full image and storage.Second the thumbnail, as GetPreview
				// builds them.
				ruleEditService.SaveRuleWithPreview(SilverServices.Context, this.ruleSessionId, storage.First, storage.Second);
				this.CompleteSave(ruleId, comment, afterSave);
				// The session is shown again on the UI thread once the save is complete.
				NorbeTix.UI.Core.ClientEventsHandler.GetNow();
				SilverDispatcher.Send(this.ShowRuleEditingContext);
			}
			catch (Exception exception)
			{
				SilverErrorPopup.ShowExeption("Error saving rule", exception);
				SaveFailed();
			}
			finally
			{
				this.SetIsBusy(false);
			}
		}

		/// <summary>
		/// Returns an empty array when the ShowDuplicatesRules setting is off; otherwise each
		/// SimilarRule's id and display name become a DuplicateElement.
		/// </summary>
		protected override DuplicateElement[] GetDuplicatesAsync()
		{
			if (!LocalServicesHelper.DesignerSettingsService.DesignerSettings.ShowDuplicatesRules) return new DuplicateElement[0];
			RuleEditServiceClient ruleEditService = new RuleEditServiceClient();
			SimilarRule[] duplicates = ruleEditService.FindDuplicatesRules(SilverServices.Context, this.ruleSessionId, ruleId);
			return duplicates.Select(x => new DuplicateElement() { 
				ComponentRegistrationId = x.RuleId, DisplayName = x.DisplayName }).ToArray();
		}

		private Storage<byte[], byte[]> GetPreview()
		{
			// need to measure before rendering preview
			if (!isTruthTable &&
				(host.graphView.ActualHeight == 0 || host.graphView.ActualWidth == 0))
			{
				// maximize the size
				host.graphView.Measure(new Size(double.MaxValue, double.MaxValue));
				// Arranging at the origin with the desired size gives the view its full content
				// extent before it is rendered.
				host.graphView.Arrange(new Rect(0, 0, host.graphView.DesiredSize.Width, host.graphView.DesiredSize.Height));
			}

			byte[] image, thumbnail;
			if(isTruthTable)
				GetPreviewAndThumbnail(host.TruthTableView, out thumbnail, out image, host.TruthTableView);
			else
				GetPreviewAndThumbnail(host.graphView, out thumbnail, out image, host.graphView);
			// Image first, thumbnail second; Save reads them in that order.
			return new Storage<byte[], byte[]>(image, thumbnail);
		}

		/// <summary>
		/// The override class name is fetched on a separate thread; an empty name selects the
		/// built-in debugger, and both debugger paths marshal back to the UI thread.
		/// </summary>
		private void DebugRule()
		{
			var debugService = new RuleDebugServiceClient();
			SilverDispatcher.StartThread(() =>
			{
				var className = debugService.GetOverrideDebugUIClassName(SilverServices.Context, this.ruleId);

				if (String.IsNullOrEmpty(className)) this.RunDefaultDebugger();
				else this.RunCustomDebugger(className);
			});

		}

		/// <summary>
		/// Resolves the type by full name and creates it with its parameterless constructor; it
		/// throws when the type is not found or does not implement ICustomRuleDebugger, and
		/// otherwise starts it with the rule id.
		/// </summary>
		private void RunCustomDebugger(String className)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => this.RunCustomDebugger(className));
				return;
			}
			var type = TypeUtilities.FindTypeByFullName(className);
			if (type == null) throw new Exception(string.Format("Debugger type '{0}' was not found", className));
			var instance = Activator.CreateInstance(type) as ICustomRuleDebugger;
			if (instance == null) throw new Exception(String.Format("Type '{0}' does not implement ICustomRuleDebugger",type));
			instance.Start(ruleId);
		}

		/// <summary>
		/// A progress worker runs debugger.Initialize, and only when it completes is the worker
		/// closed and the debugger shown, both on the UI thread.
		/// </summary>
		private void RunDefaultDebugger()
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => this.RunDefaultDebugger());
				return;
			}
			var debugger = new DebugRuleHost(this.ruleId);
			var worker = new NorbeTix.UI.Controls.Workers.BackgroundWorker { CanCloseWhenCrashed = true };
			worker.Completed += (s, a) => SilverDispatcher.Send(() =>
			{
				worker.Close();
				debugger.Show();
			});
			worker.Show();
			worker.Start(debugger.Initialize);
		}

		#endregion

		#region Object Selection

		/// <summary>
		/// Setting the same reference does nothing. Otherwise the old item is unhooked and
		/// deselected before the new one is selected and hooked, so the IsSelected change on the
		/// old item never reaches OnCurrentItemPropertyChanged. If selecting the inspector node
		/// reports back with the same item, the equality check returns at once.
		/// </summary>
		public IRuleItem CurrentRuleStep
		{
			get { return this.currentItem; }
			set
			{
				if (this.currentItem == value) return;
				if (this.currentItem != null && this.currentItem is INotifyPropertyChanged)
					(this.currentItem as INotifyPropertyChanged).PropertyChanged -= OnCurrentItemPropertyChanged;
				if (this.currentItem != null && this.currentItem is IRuleStep) (this.currentItem as IRuleStep).IsSelected = false;
				else if (this.currentItem != null && this.currentItem is IRuleAction) (this.currentItem as IRuleAction).IsSelected = false;
				this.currentItem = value;
				if (this.currentItem != null && this.currentItem is IRuleStep) (this.currentItem as IRuleStep).IsSelected = true;
				else if (this.currentItem != null && this.currentItem is IRuleAction) (this.currentItem as IRuleAction).IsSelected = true;
				if (this.currentItem != null && this.currentItem is INotifyPropertyChanged)
					(this.currentItem as INotifyPropertyChanged).PropertyChanged += OnCurrentItemPropertyChanged;
				// A null selection stores an empty step id.
				this.DesignerInformation = new RuleDesignerInformation(this.DesignerInformation as RuleDesignerInformation, currentItem != null ? currentItem.Id : String.Empty);
				var node = this.ComponentInspector.FindNode(model => model is IComponentNode && (model as IComponentNode).Item == this.currentItem);
				if (node != null && !node.Selected) node.Selected = true;
				OnPropertyChanged("CurrentRuleStep");
				// Items that are not IEditableRuleStep set the editable step to null.
				this.CurrentEditableStep = value as IEditableRuleStep;
			}
		}

		/// <summary>
		/// When the current step or action has its IsSelected set to false elsewhere, the selection
		/// is cleared; items of any other kind leave IsSelected null and are ignored.
		/// </summary>
		private void OnCurrentItemPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (sender != this.currentItem) return;
			if (args.PropertyName == "IsSelected")
			{
				bool? IsSelected = null;
				if (this.currentItem != null && this.currentItem is IRuleStep) IsSelected = (this.currentItem as IRuleStep).IsSelected;
				else if (this.currentItem != null && this.currentItem is IRuleAction) IsSelected = (this.currentItem as IRuleAction).IsSelected;
				if (IsSelected.HasValue && !IsSelected.Value)
				{
					this.CurrentRuleStep = null;
				}
			}
		}

		/// <summary>
		/// Raises PropertyChanged only when the reference actually changes.
		/// </summary>
		public IEditableRuleStep CurrentEditableStep
		{
			get { return this.currentEditableStep; }
			set
			{
				if (this.currentEditableStep == value) return;
				this.currentEditableStep = value;
				OnPropertyChanged("CurrentEditableStep");
			}
		}

		/// <summary>
		/// Uses the editable step when it is an IRuleItem and the current item otherwise, and
		/// searches the text view or the diagram view, whichever tab is selected. It returns the
		/// view's SelectionTarget, or the view itself when that is null, or null when no view
		/// matches.
		/// </summary>
		internal UIElement GetCurrentEditableStepStickToTarget()
		{
			var currentItem = this.CurrentEditableStep as IRuleItem ?? this.currentItem;
			IRuleItemView itemv = null;
			if (this.host.tabText.IsSelected)
			{
				itemv = this.host.textView.Model != currentItem ? this.host.textView.FindChildren<IRuleItemView>(ui => true).FirstOrDefault(v => v.Model == currentItem) : this.host.textView;
			}
			else if (this.host.tabDiagram.IsSelected)
			{
				itemv = this.host.graphView.Model != currentItem ? this.host.graphView.FindChildren<IRuleItemView>(ui => true).FirstOrDefault(v => v.Model == currentItem) : this.host.graphView;
			}
			return itemv != null ? itemv.SelectionTarget ?? (itemv as UIElement) : (UIElement)null;
		}

		internal void SetCurrentRuleStep(String stepId)
		{
			// An id that matches nothing, or an empty one (an actions group's Id is empty), clears
			// the selection.
			this.CurrentRuleStep = (this.host.Root != null ? this.host.Root.DescendantsAndSelf() : new IRuleItem[0]).FirstOrDefault(i => i != null && !String.IsNullOrEmpty(stepId) && i.Id == stepId);
		}

		#endregion

		/// <summary>
		/// Exposes the server session id to other classes in this assembly.
		/// </summary>
		internal string RuleSessionId {
			get { return this.ruleSessionId; }
		}

		/// <summary>
		/// Returns null if DesignerInformation holds some other type.
		/// </summary>
		RuleDesignerInformation IProvider<RuleDesignerInformation>.GetProvidedStuff()
		{
			return this.DesignerInformation as RuleDesignerInformation;
		}

		/// <summary>
		/// A new mapping context is created on every call.
		/// </summary>
		IMappingContext IProvider<IMappingContext>.GetProvidedStuff()
		{
			return new RuleMappingContext(
				this);
		}

		/// <summary>
		/// Set in Initialize; until then Dispose skips the listener and session cleanup.
		/// </summary>
		private string clientEventsBusName = null;
		private string[] listenerIds = null;
		private ComponentGroupNodeModel componentModel = null;
		/// <summary>
		/// Created in CreateValidationAndComponentModels; ComponentInspectorModel waits for it.
		/// </summary>
		private ValidationWatcher validationWatcher = null;
		private bool isTruthTable = false;
		private RuleBuilderSelectionView selectionView = null;
		private IRuleItem currentItem = null;
		private IEditableRuleStep currentEditableStep = null;

		/// <summary>
		/// Selects the item behind a component inspector node; nodes without an item leave the
		/// selection as it is.
		/// </summary>
		private void OnSelectedComponentInspectorNodeChanged(object sender, SilverTreeNodeEventArgs args)
		{
			var node = args.NodeModel as IComponentNode;
			if (node != null && node.Item != null)
				this.CurrentRuleStep = node.Item;
		}

		protected override void OnComponentSearchInspectorSelectedNodeChanged(ISilverNodeModel rawNode)
		{
			base.OnComponentSearchInspectorSelectedNodeChanged(rawNode);
			var node = rawNode as IComponentNode;
			if (node != null && node.Item != null)
				this.CurrentRuleStep = node.Item;
		}

		/// <summary>
		/// Clicking a validation message selects its source only when that source is a rule item.
		/// </summary>
		protected override void OnValidationSourceSelected(IValidationWatcherSource source)
		{
			if (source is IRuleItem)
				this.CurrentRuleStep = (IRuleItem)source;
		}

		protected override void OnRefreshValidationButtonClick()
		{
			base.OnRefreshValidationButtonClick();
			// After the base handler runs, the watcher publishes the current issues again.
			validationWatcher.RefreshValidation();
		}

		/// <summary>
		/// Always false, so BuildPrimarySidebarGroupItems never adds a toolbox.
		/// </summary>
		public override bool HasToolboxModel
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Null until host.Initialize has run on the UI thread.
		/// </summary>
		internal AllGroupModel RootModel
		{
			get
			{
				return this.host.Root;
			}
		}
	}
}
