/*
 * Edits one merge element, either a plain text merge or a cell (table) merge, chosen by the
 * registration's SubElementType. Initialize opens an editing session on the service and loads the
 * text or table template into the matching builder host. It also subscribes to a per-session
 * notification bus so that input changes refresh the host, and then builds the validation models.
 * Edits in a host set IsDirty. Save moves off the UI thread, reads the content and a rendered
 * preview from the host on the UI thread, and stores both through the session. The preview buttons
 * save first when the designer is dirty, then pass the element id to TextMergePreviewHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.Design;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Workers;
using Welnotec.Designers.Forms;
using Welnotec.Designers.Flows;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI.Utilities;
using Welnotec.Designers.Common;
using Welnotec.Designers.Common.Validation;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Design.Text;
using DesignerInfo = NorbeTix.UI.Contexts.DesignerInformation;
using Welnotec.Designers.TextMerge.Cells;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.LocalServices;


namespace Welnotec.Designers.TextMerge
{

	public class TextMergeDesigner: DesignerContext, NorbeTix.UI.Controls.IPersistPopupSize
	{

		#region Private Members

		Log log = new Log(typeof(TextMergeDesigner));

		/// <summary>
		/// Registration id taken from the "registrationId" parameter; it is used to load the
		/// element, to filter bus events and to start previews.
		/// </summary>
		private string mergeElementId;

		/// <summary>
		/// The bus name and listener ids are kept so Dispose can remove exactly the listeners that
		/// Initialize added.
		/// </summary>
		private string clientEventsBusName = null;
		private string[] listenerIds = null;

		private ValidationWatcher validationWatcher = null;

		/// <summary>
		/// Only the host for the current mode is created; the other stays null, so every host
		/// access branches on isCellsMerge first.
		/// </summary>
		private TextBuilderHost textBuilderHost = null;
		private CellsBuilderHost cellsBuilderHost = null;
		private bool isCellsMerge = false;
		/// <summary>
		/// Defaults to "Text"; it also supplies the element name in the toolbar labels and the save
		/// dialog title.
		/// </summary>
		private string subElementType;

		private Button btnSave;
		private Button btnCloseDesigner;
		private string sessionId;

		#endregion

		#region Constructors

		public TextMergeDesigner(IDictionary<string, string> parameters) : base(parameters)
		{

		}
		#endregion

		#region Public Facing Properties

		/// <summary>
		/// Holds on to the ID of the editing service session that's created when this entity is opened
		/// for editing. The id is used to target future service calls until this editing session is 
		/// terminated either on save or not saving close.
		/// </summary>
		public string SessionId
		{
			get { return this.sessionId; }
			private set { this.sessionId = value; }
		}
		#endregion

		public override void Initialize(NorbeTix.UI.Workers.IBackgroundWorker worker)
		{
			base.Initialize(worker);

			// Only the key's presence is checked; an empty value passes and goes on to the
			// registration lookup.
			if (!parameters.ContainsKey("registrationId"))
				throw new InvalidOperationException("No text id found.");

			// set up info and designer 
			this.mergeElementId = this.GetParameter("registrationId", string.Empty);
			ElementRegistration currentRegistration = NorbeTix.UI.SilverServices.ConfigSerivce.GetByID(SilverServices.Context, this.mergeElementId);

			if (currentRegistration == null)
				throw new InvalidOperationException("Element registration not found.");

			// A registration with no configuration data counts as unsaved at once, before any edit
			// is made.
			if (!currentRegistration.HasConfiguratonData)
				this.IsDirty = true;

			// Example: a null SubElementType gives "Text" and text mode; "Cell" gives cells mode;
			// any other value is treated as text.
			this.subElementType = currentRegistration.SubElementType ?? "Text";
			this.isCellsMerge = this.subElementType == "Cell";


			//Puts us into editing mode with the service 
			SessionId = SilverServices.TextMergeEditService.OpenTextMergeForEditing(SilverServices.Context, this.mergeElementId);
			// Every later load, save and context-builder call targets SessionId, so nothing can
			// continue without a session.
			if (string.IsNullOrEmpty(SessionId))
				throw new InvalidOperationException("TextMerge editing session could not be created.");

			this.WindowTitle = string.Format("TextMerge: {0}", currentRegistration.Name);

			//What is displayed at the top of the window and toolbar
			DesignerSettings designerSettings = LocalServicesHelper.DesignerSettingsService.DesignerSettings;
			string productName = designerSettings.ProductNameToShowInDesigners;
			string myDesignerName = string.Format("{0} TextMerge Designer", productName);
			this.DesignerInformation = new DesignerInfo(myDesignerName, this.mergeElementId, currentRegistration.EntityFolderID, ElementType.TextMerge, null);

			//What it registers where in the folder structure
			this.InitializePageViews(worker, currentRegistration.EntityFolderID, currentRegistration.HistoryFolderID, currentRegistration);

			// request the text or cell data to feed into the text designer components below
			if (isCellsMerge)
			{
				TableTemplate tableTemplate = SilverServices.TextMergeEditService.GetTableTemplateFromCellsMerge(SilverServices.Context, SessionId);
				InitializeCellsBuilderHost(tableTemplate);
			}
			else
			{
				string text = SilverServices.TextMergeEditService.GetTextFromTextMerge(SilverServices.Context, SessionId);
				InitiailzeTextBuilderHost(text);
			}

			//Sets up Events so that when the input context provider is saved, we know to refresh 
			this.clientEventsBusName = string.Format("textMerge.designer.{0}", SessionId);
			// Embedding the session id gives each open designer its own bus; for example, session
			// "abc" uses "textMerge.designer.abc".
			listenerIds = new string[]
				{
					NotificationBusRepository.GetBus(clientEventsBusName)
						.AddListener<TextMergeEvent>(OnTextServiceNotificationReceived,MessageThreadOption.UsePosting)
				};
			// Paired with UnRegister(SessionId) in Dispose.
			NorbeTix.UI.Core.ClientEventsHandler.Register(SessionId, clientEventsBusName);


			SilverDispatcher.Send(CreateValidationAndComponentModels, worker);
			// show the initial message for no selected item.
			ShowTextMergeEditingContext();
		}

		private void InitiailzeTextBuilderHost(string text)
		{
			// When called off the UI thread, the method re-dispatches itself to the UI thread,
			// where the else branch builds the control.
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => InitiailzeTextBuilderHost(text));
			}
			else
			{
				textBuilderHost = new TextBuilderHost();
				// Marks the designer dirty on any host change, which makes Preview save before
				// showing anything.
				textBuilderHost.DataChanged += (s, e) => { this.IsDirty = true; };

				// The host reports the selected field extension id; a null or empty id switches
				// the property grid back to the merge context.
				Action<string> fieldExtenstionSelected = (id) => FieldExtensionSelectedAction(id);
				textBuilderHost.Initialize(SessionId, text, fieldExtenstionSelected);
			}
		}
		private void InitializeCellsBuilderHost(TableTemplate cellsTemplate)
		{
			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => InitializeCellsBuilderHost(cellsTemplate));
			}
			else
			{
				cellsBuilderHost = new CellsBuilderHost();
				cellsBuilderHost.DataChanged += (s, e) =>
				{
					this.IsDirty = true;
				};

				cellsBuilderHost.Initialize(SessionId, cellsTemplate);
			}
		}

		private void FieldExtensionSelectedAction(string fieldExtensionId)
		{
			if (string.IsNullOrEmpty(fieldExtensionId))
				ShowTextMergeEditingContext();
			else
				ShowFieldExtensionEditingContext(fieldExtensionId);
		}
		/// <summary>
		/// Events for other merge ids on the bus are ignored, and only a change to "Input" triggers
		/// a refresh, which runs on the UI thread.
		/// </summary>
		private void OnTextServiceNotificationReceived(TextMergeEvent textMergeEvent)
		{
			if (this.mergeElementId != textMergeEvent.TextMergeId)
				return;

			if (textMergeEvent.ChangedPropertyName == "Input")
				SilverDispatcher.Send(RefreshHostData);
		}
		private void RefreshHostData()
		{
			// Depends on Initialize having built the host for the current mode; the other host is
			// null.
			if (this.isCellsMerge)
				this.cellsBuilderHost.RefreshData();
			else
				this.textBuilderHost.RefreshData();
		}
		private void CreateValidationAndComponentModels(IBackgroundWorker worker)
		{
			// The watcher is created before InitializeModels, so its NotificationBusId can be
			// published right afterwards.
			this.validationWatcher = new ValidationWatcher();

			base.InitializeModels(worker, true);
			this.ValidationNotificationBusId = this.validationWatcher.NotificationBusId;
		}


		#region Designer Features

		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				if (this.textBuilderHost != null)
				{
					this.textBuilderHost.Dispose();
				}

				if (this.cellsBuilderHost != null)
				{
					this.cellsBuilderHost.Dispose();
				}

				// The bus name is set only once a session exists, so an empty name means there is
				// no listener or client-events registration to undo.
				if (!string.IsNullOrEmpty(this.clientEventsBusName))
				{
					if (this.listenerIds != null)
					{
						foreach (string id in this.listenerIds)
						{
							NotificationBusRepository.GetBus(this.clientEventsBusName).RemoveListener(id);
						}
						// Cleared so that a second Dispose does not try to remove the listeners
						// again.
						this.listenerIds = null;
					}

					NorbeTix.UI.Core.ClientEventsHandler.UnRegister(SessionId);
				}
			}
		}
		protected override UIElement Designer
		{
			get { return this.isCellsMerge ? (UIElement)this.cellsBuilderHost : (UIElement)this.textBuilderHost; }
		}

		/// <summary>
		/// Triggers the creation and display of the text merge context in the property grid.
		/// </summary>
		internal void ShowTextMergeEditingContext()
		{
			// Before the session is opened there is nothing to edit, so the call returns silently.
			if (this.SessionId == null)
				return;

			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(ShowTextMergeEditingContext);
			}
			else
			{
				this.SetContextBuilder(new TextMergeContextBuilder(this.SessionId));
			}
		}

		/// <summary>
		/// Triggers the creation and display of the field extension context in the property grid.
		/// </summary>
		internal void ShowFieldExtensionEditingContext(string fieldExtensionId)
		{
			if (this.SessionId == null)
				return;

			if (!SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.Send(() => ShowFieldExtensionEditingContext(fieldExtensionId));
			}
			else
			{
				this.SetContextBuilder(new FieldExtensionContextBuilder(this.SessionId, fieldExtensionId));
			}
		}

		#endregion

		#region Designer Toolbar
		public string WindowId
		{
			get { return "TextMergeDesigner"; }
		}
		private string DialogElementName
		{
			get { return this.subElementType; }
		}

		public override string SaveDialogTitle
		{
			// Example: with subElementType "Cell" this gives "Save Cell", and DuplicatesLabel
			// gives "Similar Cell Merges:".
			get { return "Save " + this.DialogElementName; }
		}

		protected override string DuplicatesLabel
		{
			get { return string.Format("Similar {0} Merges:", this.DialogElementName); }
		}
		public override bool HasToolboxModel
		{
			get { return false; }
		}
		protected override void CreateToolbar(Panel toolbar)
		{
			base.CreateToolbar(toolbar);
			if (toolbar == null)
			{
				return;
			}

			if (canSave)
			{
				toolbar.Children.Add(btnSave = FormDesigner.CreateButton("Save " + this.DialogElementName, String.Empty, DefaultSaveButtonClickHandler));
				this.BindBusyStateToButton(btnSave);
			}

			if (canClose)
			{
				toolbar.Children.Add(btnCloseDesigner = FormDesigner.CreateButton("Close " + this.DialogElementName, String.Empty, CloseWindowButtonClickHandler));
				this.BindBusyStateToButton(btnCloseDesigner);
			}

			// The separator is added only when at least one of the Save or Close buttons is
			// present.
			if (canSave || canClose)
				toolbar.Children.Add(FormDesigner.CreateButtonSeparator());

			toolbar.Children.Add(FormDesigner.CreateButton("Preview", String.Empty, OnPreviewButtonClick));

			// Only cells merges get the browser HTML preview.
			if (this.isCellsMerge)
			{
				toolbar.Children.Add(FormDesigner.CreateButton("Preview In New Window", String.Empty, OnPreviewAsHTMLButtonClick));
			}

			toolbar.Children.Add(FormDesigner.CreateButtonSeparator());

		}
		#region Save
		private void OnPreviewButtonClick(object sender, RoutedEventArgs args)
		{
			// The preview helpers load the element by id rather than from the host, so unsaved
			// edits are saved first and the preview runs as the afterSave callback.
			if (this.IsDirty)
			{
				StartSaveProcess(true, PreviewHost);
			}
			else
			{
				PreviewHost();
			}
		}
		private void PreviewHost()
		{
			if (this.isCellsMerge)
			{
				TextMergePreviewHelper.PreviewCells(mergeElementId);
			}
			else
			{
				TextMergePreviewHelper.PreviewText(mergeElementId);
			}
		}

		private void OnPreviewAsHTMLButtonClick(object sender, RoutedEventArgs e)
		{ 
			Action afterSave = null;

			if (IsDirty)
			{
				bool showProgress = true;
				afterSave = () => TextMergePreviewHelper.OpenCellsViewInMVCPortal(mergeElementId);
				StartSaveProcess(showProgress, afterSave);
			}
			else
			{
				TextMergePreviewHelper.OpenCellsViewInMVCPortal(mergeElementId);
			}
		}

		/// <summary>
		/// On the UI thread the method queues itself as a worker with the same arguments and
		/// returns; that worker call runs the rest off the UI thread.
		/// </summary>
		protected override void Save(bool isUserAction, string comment, Action afterSave)
		{
			//Move heavy processing off of UI thread
			if (SilverDispatcher.IsOnUIThread)
			{
				this.AppendWorker(new FlowDesignerTypedSlave<bool, string, Action>("saving", Save, isUserAction, comment, afterSave));
				return;
			}

			try
			{
				SetIsBusy(true);

				// Any open property-grid context is told the edit is complete with Save before the
				// body is read.
				IContextProvider contextProvider = this.ContextEditor == null ? null : this.ContextEditor.Context;
				if (contextProvider != null)
					contextProvider.EditComplete(EditCompleteType.Save);

				bool bodySaved;
				if (this.isCellsMerge)
					bodySaved = SaveCellsMerge();
				else
					bodySaved = SaveTextMerge();
				// If reading the host failed, the error has already been shown; CompleteSave and
				// afterSave are skipped, so a preview that was waiting on this save does not open.
				if (!bodySaved)
					return;

				CompleteSave(this.mergeElementId, comment, afterSave);
				NorbeTix.UI.Core.ClientEventsHandler.GetNow();

				// Update the property grid to display the text merge context.
				SilverDispatcher.Send(ShowTextMergeEditingContext);
			}
			catch (Exception e)
			{
				SilverErrorPopup.ShowExeption("Error saving textmerge", e);
			}
			finally
			{
				// In finally, so the busy state clears on the early return and on exceptions too.
				SetIsBusy(false);
			}
		}

		/// <summary>
		/// Host controls are read only on the UI thread, so the text is captured through Send into
		/// a local. A failure is logged and shown, and false is returned.
		/// </summary>
		private bool SaveTextMerge()
		{
			var text = string.Empty;
			var errorOnHost = false;

			// Get the Text from the builder
			SilverDispatcher.Send(() =>
			{
				try
				{
					text = this.textBuilderHost.ContainerText;
				}
				catch (Exception e)
				{
					log.LogError(this, e, "Error getting the text from Merge Editor");
					errorOnHost = true;
					SilverErrorPopup.ShowExeption("Error getting the text from Merge Editor", e);
				}
			});
			if (errorOnHost)
				return false;

			// The preview is also rendered on the UI thread; when no storage comes back, the text
			// is saved without preview images.
			Storage<byte[], byte[]> storage = null;
			SilverDispatcher.Send(() =>
			{
				storage = this.GetPreview();
			});

			// Save into Cache.
			if (storage != null)
				SilverServices.TextMergeEditService.SaveTextMergeWithPreview(SilverServices.Context, this.SessionId, text, storage.First, storage.Second);
			else
				SilverServices.TextMergeEditService.SaveTextMerge(SilverServices.Context, this.SessionId, text);
			return true;
		}

		/// <summary>
		/// Same steps as SaveTextMerge, but it reads the host's TableTemplate and calls the cells
		/// save methods.
		/// </summary>
		private bool SaveCellsMerge()
		{
			TableTemplate tableTempate = null;
			var errorOnHost = false;

			// Get the data from the builder
			SilverDispatcher.Send(() =>
			{
				try
				{
					tableTempate = this.cellsBuilderHost.TableTemplate;
				}
				catch (Exception e)
				{
					log.LogError(this, e, "Error getting cells template from Merge Editor");
					errorOnHost = true;
					SilverErrorPopup.ShowExeption("Error getting cells template from Merge Editor", e);
				}
			});
			if (errorOnHost)
				return false;

			Storage<byte[], byte[]> storage = null;
			SilverDispatcher.Send(() =>
			{
				storage = this.GetPreview();
			});

			if (storage != null)
				SilverServices.TextMergeEditService.SaveCellsMergeWithPreview(SilverServices.Context, this.SessionId, tableTempate, storage.First, storage.Second);
			else
				SilverServices.TextMergeEditService.SaveCellsMerge(SilverServices.Context, this.SessionId, tableTempate);
			return true;
		}

		/// <summary>
		/// Renders the current host's preview control into two byte arrays. Storage keeps the
		/// preview in First and the thumbnail in Second, which matches the argument order of the
		/// SaveXWithPreview calls.
		/// </summary>
		private Storage<byte[], byte[]> GetPreview()
		{
			byte[] thumbnail, preview;
			var content = this.isCellsMerge ? this.cellsBuilderHost.GetPreviewControl() : this.textBuilderHost.GetPreviewControl();

			GetPreviewAndThumbnail(content, out thumbnail, out preview, content);

			return new Storage<byte[], byte[]>(preview, thumbnail);
		}
		#endregion // Save

		#endregion // Designer Toolbar

	}
}
