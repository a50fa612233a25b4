using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Core;
using NorbeTix.UI.Workers;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Flow.Service;
using DecisionsFramework.Design.Flow.Service.Debugging;
using DecisionsFramework.Design.Flow.Service.Debugging.Events;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using Welnotec.Designers.Common;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules.TruthTable;

namespace Welnotec.Designers.Rules
{
	/// <summary>
	/// Hosts the rule debugger.
	/// </summary>
	public partial class DebugRuleHost : SilverChildWindow, IPersistPopupSize, IDisposable
	{
		// Notification bus is used to report status and exception events encountered
		private string notificationBusId = null;
		public string RuleId { get; private set; }
		/// <summary>
		/// When set and no RunRuleWithTrackingIdCallback is given, runs without inputs start from
		/// this stored data.
		/// </summary>
		public string InputDataId { get; set; }
		public bool IgnoreInputs { get; set; }

		// Keep list of sessions
		private ObservableCollection<RuleDebugSession> sessions = new ObservableCollection<RuleDebugSession>();

		// ------------------------------------------------------------------------------------------

		// Number of step run events
		private int stepRunEventsCount = 0;

		// Number of step outcome events
		private int stepOutcomeEventsCount = 0;

		// Number of step exception events
		private int stepExceptionEventsCount = 0;

		// If run events are visible
		private bool stepRunEventsVisible = true;

		// If outcome events are visible
		private bool stepOutcomeEventsVisible = true;

		// If exception events are visible
		private bool stepExceptionEventsVisible = true;

		// Notification listener - client lib uses Push methods so we need to synchronize
		// callbacks, we use NotificationBus to dispatch messages on current thread.
		private string notificationListenerId = null;
		/// <summary>
		/// When set, this replaces the service call for runs that start without edited inputs.
		/// </summary>
		public Action<AbstractUserContext, string, string> RunRuleWithTrackingIdCallback;

		// ------------------------------------------------------------------------------------------

		/// <summary>
		/// Initialize a new instnace.
		/// </summary>
		/// <param name="ruleId">RuleId</param>
		public DebugRuleHost(string ruleId)
		{
			if (string.IsNullOrWhiteSpace(ruleId))
				throw new ArgumentNullException("ruleId");

			RuleId = ruleId;
			this.InitializeComponent();

			btnCloseWindow.Click += OnCloseWindowButtonClick;

			// Set size hint
			this.DefaultWindowSize = new Size(640, 480);

			// Bind to local DataContext
			this.DataContext = this;

			// Bind session collection to the sessions combo box
			comboBoxSessions.ItemsSource = this.sessions;

			// Hook into notifications
			this.notificationBusId = "rule.debugger." + Guid.NewGuid().ToString();
			// Each window gets a unique bus id, so two debugger windows never receive each other's
			// events. The events reach the bound list on the UI thread.
			this.notificationListenerId = NotificationBusRepository
				.GetBus(notificationBusId)
				.AddListener<RuleDebugEvent>(NotificationSink, MessageThreadOption.UIThread);

			if (null != this.window)
			{
				this.window.ContentStyleKey = "SilverDesignerWindow";
				this.window.LayoutStrategy = new DesignerWindowLayoutStrategy();
			}
		}

		/// <summary>
		/// Closes the window.
		/// </summary>
		private void OnCloseWindowButtonClick(object sender, RoutedEventArgs e)
		{
			if (null != window)
				window.Close(true);
		}

		/// <summary>
		/// Receives notifications and propagates them into received sessions.
		/// </summary>
		/// <param name="notification">Notification</param>
		private void NotificationSink(RuleDebugEvent notification)
		{
			// Find session
			var session = sessions.FirstOrDefault(s => s != null && s.RuleTrackingId == notification.RuleTrackingId);

			// Add notification to session
			if (session != null)
			{
				// Store notification
				var item = new RuleDebugMessageItem(notification);
				session.Messages.Add(item);

				// Only select notification if current session is being shown
				if (session.Messages == this.eventsList.ItemsSource)
					this.eventsList.SelectedIndex = session.Messages.Count - 1;
			}
		}

		/// <summary>
		/// When overwritten performs clean up.
		/// </summary>
		public void Dispose()
		{
			// Checking the id makes Dispose safe to call more than once. The bus id is kept so the
			// lookup still works.
			if (!String.IsNullOrWhiteSpace(this.notificationListenerId))
			{
				NotificationBusRepository.GetBus(this.notificationBusId)
					.RemoveListener(this.notificationListenerId);

				this.notificationListenerId = null;
			}
		}

		/// <summary>
		/// Initialize from inexplicable null backgroundworker
		/// </summary>
		/// <param name="worker"></param>
		public void Initialize(IBackgroundWorker worker)
		{
		}

		/// <summary>
		/// Gets number of step run events.
		/// </summary>
		public int StepRunEventsCount
		{
			get { return this.stepRunEventsCount; }
			set
			{
				if (this.stepRunEventsCount == value)
					return;

				this.stepRunEventsCount = value;
				this.OnPropertyChanged("StepRunEventsCount");
			}
		}

		/// <summary>
		/// Gets number of step outcome events.
		/// </summary>
		public int StepOutcomeEventsCount
		{
			get { return this.stepOutcomeEventsCount; }
			set
			{
				if (this.stepOutcomeEventsCount == value)
					return;

				this.stepOutcomeEventsCount = value;
				this.OnPropertyChanged("StepOutcomeEventsCount");
			}
		}

		/// <summary>
		/// Gets number of step exception events.
		/// </summary>
		public int StepExceptionEventsCount
		{
			get { return this.stepExceptionEventsCount; }
			set
			{
				if (this.stepExceptionEventsCount == value)
					return;

				this.stepExceptionEventsCount = value;
				this.OnPropertyChanged("StepExceptionEventsCount");
			}
		}

		/// <summary>
		/// Gets if step run events are visible or not.
		/// </summary>
		public bool StepRunEventsVisible
		{
			get { return this.stepRunEventsVisible; }
			set
			{
				if (this.stepRunEventsVisible == value)
					return;

				this.stepRunEventsVisible = value;
				this.OnPropertyChanged("StepRunEventsVisible");

				this.RefreshListFilter();
			}
		}

		/// <summary>
		/// Gets if step outcome events are visible or not.
		/// </summary>
		public bool StepOutcomeEventsVisible
		{
			get { return this.stepOutcomeEventsVisible; }
			set
			{
				if (this.stepOutcomeEventsVisible == value)
					return;

				this.stepOutcomeEventsVisible = value;
				this.OnPropertyChanged("StepOutcomeEventsVisible");

				this.RefreshListFilter();
			}
		}

		/// <summary>
		/// Gets if step exception events are visible or not.
		/// </summary>
		public bool StepExceptionEventsVisible
		{
			get { return this.stepExceptionEventsVisible; }
			set
			{
				if (this.stepExceptionEventsVisible == value)
					return;

				this.stepExceptionEventsVisible = value;
				this.OnPropertyChanged("StepExceptionEventsVisible");

				this.RefreshListFilter();
			}
		}

		/// <summary>
		/// Starts new rule debugging session.
		/// </summary>
		protected virtual void StartNewSession()
		{
			// StartNewSession makes blocking service calls, so a call on the UI thread moves
			// itself to a worker thread and returns at once. The rest of the method always runs
			// off the UI thread.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(StartNewSession);
				return;
			}

			try
			{
				// Load rule data first
				var session = this.LoadRuleData(this.RuleId);

				// Switch back to UI thread
				SilverDispatcher.Send<RuleDebugSession>(
					(RuleDebugSession s) => 
						{ 
							this.sessions.Add(s); 
							this.comboBoxSessions.SelectedItem = s; 
						}, 
					session);

				var client = new RuleDebugServiceClient();
				// When IgnoreInputs is set, the empty array takes the same path as a rule with no
				// inputs, and the rule starts without showing the input dialog.
				var inputs = (IgnoreInputs ? (new DataDescription[0]) : client.GetRuleInputs(SilverServices.Context, this.RuleId));
				if (inputs == null || inputs.Length == 0)
				{
					// Start rule
					this.StartRule(session, null);
				}
				else
				{
					// The context provider is registered only when there are inputs to edit. The
					// dialog's cancel path is relied on to unregister it.
					var contextId = client.RegisterContextProviderForInputs(SilverServices.Context, this.RuleId);
					SilverDispatcher.Send<string, RuleDebugSession>((string ruleContextId, RuleDebugSession ruleSession) =>
						{
							var dialog = new EditRuleInputDialog("Run", this.RuleId);
							dialog.SetEditingContext(ruleContextId);
							
							// We do not have to unregister since RuleEdit will cancel rule edit which will unregister 
							dialog.Closed += (s, e) =>
							{
								// If the dialog is closed without confirming, the session stays in
								// the list with no run and no events.
								if (dialog.IsConfirmed)
								{
									// Start rule
									this.StartRule(ruleSession, ruleContextId);
								}
							};

							dialog.Show();
						}, 
						contextId, 
						session);
				}
			}
			catch (Exception exception)
			{
				SilverErrorPopup.ShowException("Rule Debugger Error", "Error while starting a new debugging session.", exception);
			}
		}

		/// <summary>
		/// Starts rule with editing data.
		/// </summary>
		/// <param name="session">Session</param>
		/// <param name="editingContext">Editing context</param>
		private void StartRule(RuleDebugSession session, string editingContext)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(this.StartRule, session, editingContext);
				return;
			}

			try
			{
				var client = new RuleDebugServiceClient();

				// Register tracking id and bus
				ClientEventsHandler.Register(session.RuleTrackingId, this.notificationBusId);

				// Start rule
				if (string.IsNullOrWhiteSpace(editingContext))
					this.RunRuleWithTrackingId(session.RuleTrackingId);
				else
					client.RunRuleWithEditingDataAndTrackingId(SilverServices.Context, this.RuleId, editingContext, session.RuleTrackingId);
				// GetNow runs after the run call so that events already queued for the tracking id
				// are fetched straight away.
				ClientEventsHandler.GetNow();

				// Select last item in list box
				SilverDispatcher.Send(SelectLastMessageItem);
			}
			catch (Exception exception)
			{
				SilverErrorPopup.ShowException("Rule Debugger Error", "Error while starting a new debugging session.", exception);
			}
		}

		protected virtual void RunRuleWithTrackingId(string trackingId)
		{
			// A supplied callback fully replaces the built-in service calls, and InputDataId is
			// then ignored.
			if (RunRuleWithTrackingIdCallback == null) 
			{
				var client = new RuleDebugServiceClient();
			
				// InputDataId is checked with IsNullOrEmpty, so a whitespace-only id still counts
				// as stored data.
				if (string.IsNullOrEmpty(InputDataId)) 
				{
					client.RunRuleWithTrackingId(SilverServices.Context, this.RuleId, trackingId);
				} 
				else
				{
					client.RunRuleFromStoredDataAndTrackingId(SilverServices.Context, this.RuleId, InputDataId, trackingId);
				} 
			}
			else
			{
				this.RunRuleWithTrackingIdCallback(SilverServices.Context, this.RuleId, trackingId);
			}
		}

		/// <summary>
		/// Loads rule data and performs cleanup of edit rule in any case.
		/// </summary>
		/// <param name="ruleId">RuleId</param>
		/// <returns>Session associated with rule</returns>
		private RuleDebugSession LoadRuleData(string ruleId)
		{
			// LoadRuleData makes blocking service calls and throws if it is reached on the UI
			// thread, so callers must already be on a worker thread.
			if (SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");

			var ruleEdit = new RuleEditServiceClient();
			// Opening the rule for editing gives a temporary session that is used only to read
			// step display data. The finally block cancels it even when GetByID or
			// GetStepDisplayData throws.
			var sessionId = ruleEdit.OpenRuleForEditing(SilverServices.Context, ruleId);
			try
			{
				var element = SilverServices.ConfigSerivce.GetByID(SilverServices.Context, ruleId);
				// A null ElementAttribute counts as "not a truth table" rather than failing.
				bool isTruthTable = (element.ElementAttribute ?? new ElementType[0]).Contains(ElementType.TruthTableView);
				return new RuleDebugSession(
					sessionId, ruleEdit.GetStepDisplayData(SilverServices.Context, sessionId), isTruthTable);
			}
			finally
			{
				ruleEdit.CancelRuleEdit(SilverServices.Context, sessionId);
			}
		}

		/// <summary>
		/// Refresh list by triggering the filter.
		/// </summary>
		private void RefreshListFilter()
		{
		}

		/// <summary>
		/// Starts debugging when the start button is clicked.
		/// </summary>
		private void OnStartButtonClick(object sender, RoutedEventArgs e)
		{
            // Setting the index to -1 first makes the next selection raise SelectionChanged even
            // if Events was already selected.
            tabControls.SelectedIndex = -1; // Nothing Selected This Will Then Cause Our Event Below To Trigger
            this.tabEvents.IsSelected = true; // Now Select In The Correct Order

            this.StartRuleOverlay.Visibility = Visibility.Collapsed;
            this.RuleDebuggerToolbar.Visibility = Visibility.Visible;
            this.RuleDebuggerPresenter.Visibility = Visibility.Visible;

            SilverDispatcher.StartThread(this.StartNewSession);
        }

		public string WindowId
		{
			get { return "RuleDebugger"; }
		}

		private void OnTabControlsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Current message changed
		/// </summary>
		private void OnCurrentMessageChanged(object sender, SelectionChangedEventArgs e)
		{
			// Get session
			var item = (RuleDebugMessageItem)this.eventsList.SelectedItem;
			// The owning session is found from the event's tracking id, not from the session combo
			// box.
			RuleDebugSession session = item == null || item.DebugEvent == null ? null :
				this.sessions.FirstOrDefault(s => s != null && s.RuleTrackingId == item.DebugEvent.RuleTrackingId);

			if (session != null)
				session.SelectMessageItem(item, this.textView, this.graphView, this.truthTableView, this.graphViewSuccessUI, this.graphViewFailureUI, this.textViewSuccessUI, this.textViewFailureUI);

			// Append all event properties
			var builder = new StringBuilder();
			builder.Append("<html><body>");
			if (item != null)
			{
				flowStepDataDecorator.Title = $"Selected Rule Step Data: {item.Label}";
				try
				{
					// Every public property of the event type is written out by reflection. A
					// failing getter ends the list with an error line instead of breaking the
					// panel.
					var props = ((Object)item.DebugEvent).GetType().GetProperties();
					for (int i = 0; i < props.Length; i++)
					{
						var property = props[i];
						builder.AppendFormat(@"<p><span style=""font-weight:bold"">{0}: </span>", property.Name);

						var value = property.GetValue(item.DebugEvent, null);
						builder.AppendFormat("<span>{0}</span></p> ", GetValueString(value));
					}
				}
				catch (Exception ex)
				{
					builder.AppendFormat(@"<p><span style=""font-weight:bold"">Error: </span><span>{0}</span></p> ", ex.ToString());
				}
			}
			builder.Append("</body></html>");
			RichAreaUtils.SetHtml(this.richData, builder.ToString());
		}

		/// <summary>
		/// Converts value to string.
		/// </summary>
		private string GetValueString(object value) 
		{
			// Null returns null
			if (value == null)
				return null;

			var builder = new StringBuilder();
			if (value.GetType().IsArray)
			{
				var array = (Array)value;
				// Only the first dimension is walked. For example, an array of two Outcomes with
				// data "Yes" and null gives "[0] Yes" and "[1] " on separate lines.
				for (int i = 0; i < array.GetLength(0); i++)
				{
					var outcome = array.GetValue(i);
					if (outcome != null && outcome is Outcome)
					{
						builder.AppendFormat("[{0}] {1}", i, ((Outcome)outcome).OutcomeData ?? "");
					} 
					else
						builder.AppendFormat("[{0}] {1}", i, outcome ?? "");

					builder.AppendLine();
				}
			} 
			else
			    builder.Append(value);

			return builder.ToString();
		}

		/// <summary>
		/// Selected session changed
		/// </summary>
		private void OnSelectedSessionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Get messages from session
            var session = e.AddedItems.OfType<RuleDebugSession>().FirstOrDefault();
            // A null session takes the non-truth-table branch, so clearing the selection shows the
            // text and graph tabs with the previous views left in place.
            if (session == null || !session.IsTruthTable)
            {
                if (session != null && session.RootGroup != null)
				    this.textView.Initialize(session.RootGroup);

			    // The pass/fail banners are hidden on a session switch. SelectMessageItem sets
			    // them again for the selected event.
			    this.textViewFailureUI.Visibility = this.textViewSuccessUI.Visibility = Visibility.Collapsed;

                this.tabTextView.Visibility = Visibility.Visible;

			    if (session != null && session.RootGroup != null)
					this.graphView.Initialize(session.RootGroup);
					
				this.graphViewFailureUI.Visibility = this.graphViewSuccessUI.Visibility = Visibility.Collapsed;

                this.tabGraphView.Visibility = Visibility.Visible;

                this.tabTruthTableView.Visibility = Visibility.Collapsed;

                this.tabTextView.IsSelected = true;
            }
            else
            {
                this.tabTextView.Visibility = Visibility.Collapsed;

                this.tabGraphView.Visibility = Visibility.Collapsed;

                if (session != null && session.RootGroup != null)
                    this.truthTableView.Initialize(session.RootGroup);

                this.tabTruthTableView.Visibility = Visibility.Visible;

                this.tabTruthTableView.IsSelected = true;
            }

			// An empty list is used for a null session so the event list is cleared rather than
			// left showing old items.
			var messages = session == null ? new List<RuleDebugMessageItem>() : session.Messages;
			this.eventsList.ItemsSource = messages;

			// Select last item
			this.SelectLastMessageItem();
		}

		/// <summary>
		/// Selects last item in list box.
		/// </summary>
		private void SelectLastMessageItem()
		{
			var list = this.eventsList.ItemsSource as IList;
			// An empty list leaves the selection unchanged.
			if (list != null && list.Count > 0)
				this.eventsList.SelectedItem = list[list.Count - 1];
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}
	}
}
