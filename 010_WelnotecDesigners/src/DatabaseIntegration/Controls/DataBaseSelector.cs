/*
 * Lets the user pick a database connection (type, connection string, agent and flow), with these
 * settings held in a DatabaseSelectorModel set as the DataContext. The constructor fills the type,
 * agent and flow lists on worker threads, and each one hands its results back to the UI thread
 * through SilverDispatcher.Send. Picking a type loads connection string templates for that type.
 * Test Connection starts a request on the server and waits for it inside a background worker
 * window. Validate returns error messages and, when all checks pass, copies the trimmed connection
 * string into the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer.Services.Folder;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Workers;
using Welnotec.Controls.General;
using Welnotec.Designers.DatabaseIntegration.Dialogs;
using DecisionsFramework;
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer;
using BackgroundWorker = NorbeTix.UI.Controls.Workers.BackgroundWorker;

namespace Welnotec.Designers.DatabaseIntegration.Controls
{
	public partial class DataBaseSelector : UserControl, IValidableEditor
	{
		private readonly Log log = new Log(typeof(DataBaseSelector));
		private readonly string Title = "Integrate with database: Connection";
		/// <summary>
		/// Replaced wholesale by InitTypeDataBase; only its keys are shown as the type choices.
		/// </summary>
		private Dictionary<DataBaseTypeEnum, string> dbTypes = new Dictionary<DataBaseTypeEnum, string>();

		public DataBaseSelector()
		{
			this.InitializeComponent();

			InitTypeDataBase();
			// Both loaders run off the UI thread so service calls don't freeze the control; each
			// posts its results back to the UI thread itself.
			SilverDispatcher.StartSafeThread(LoadAgents);
			SilverDispatcher.StartSafeThread(LoadFlows);

			cbConnectionString.EditEnabled = true;

			DatabaseSelectorModel model = new DatabaseSelectorModel();
            // Any property change on this model sets the flag, and nothing here clears it; callers
            // reset it through the IsConnectionPropertyChanged setter.
            model.PropertyChanged += SelectorPropertyChanged;
            DataContext = model;
		}

        private bool connectionPropertyChanged;

        public bool IsConnectionPropertyChanged
        {
            get { return this.connectionPropertyChanged; }
            set { this.connectionPropertyChanged = value; }
        }

        private void SelectorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            connectionPropertyChanged = true;
        }

		/// <summary>
		/// Runs in two passes: called on the UI thread, it restarts itself on a new thread and
		/// returns; the second pass calls the service and then posts the list update back to the UI
		/// thread.
		/// </summary>
		private void InitTypeDataBase()
		{
            // Need to call a thing that initializes a bunch of mem back and forth 'round the loom
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(InitTypeDataBase);
                return;
            }

            dbTypes = SilverServices.DatabaseService.GetDatabaseTypeNames();
            
            SilverDispatcher.Send(
                delegate
                {

                    // ItemsSource can't be assigned while the combo box still holds direct items,
                    // so those are cleared first.
                    cbDataBaseType.Items.Clear();
                    cbDataBaseType.ItemsSource = dbTypes.Keys;

                    // Selecting the first type gives the control a default type whenever the
                    // service returned any.
                    if (cbDataBaseType.Items != null && cbDataBaseType.Items.Count != 0)
                        cbDataBaseType.SelectedIndex = 0;
                });
		}

		private void LoadAgents()
		{
			List<Tuple<string, string>> items = new List<Tuple<string, string>>();
			// The agent folder is looked up by a fixed ID; if it is missing, the list stays empty
			// and SetAgents shows the disabled placeholder.
			Folder folder = SilverServices.FolderService.GetByID(SilverServices.Context, "AGENT FOLDER");
			if (folder != null)
			{
				// A null subfolder result counts as empty; each tuple holds the display name
				// (Item1) and the folder ID (Item2).
				items.AddRange(
					(SilverServices.FolderService.GetSubFoldersForTree(SilverServices.Context, folder.FolderID) ?? new FolderForTree[0])
					.Select(f => new Tuple<string, string>(f.FolderName, f.FolderID)));
			}

            SilverDispatcher.Send<Tuple<string, string>[]>(SetAgents, items.ToArray());
		}

		private void SetAgents(Tuple<string, string>[] agents)
		{
			cbAgent.DisplayMemberPath = "Item1";

			if (agents == null || agents.Length == 0)
			{
				cbAgent.IsEnabled = false;
				// The placeholder carries an empty ID so the combo box still has a selected item
				// while it is disabled.
				cbAgent.ItemsSource = new[] { new Tuple<string, string>("-- no agents --", string.Empty) };
				cbAgent.SelectedIndex = 0;
			}
			else
			{
				cbAgent.IsEnabled = true;
				cbAgent.ItemsSource = agents;
				cbAgent.SelectedIndex = 0;
			}
		}

		private void LoadFlows()
		{
			var configService = new ConfigurationStorageServiceClient();
			// Only configurations with this behaviour that are tagged RecordUpdateFlow are kept,
			// as (name, registration ID) pairs.
			var configurations = configService.FindConfigurationsByBehaviour(
			SilverServices.Context,
			"DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps.ODBCMetadataFlowBehavior");

			List<Tuple<string, string>> flows = new List<Tuple<string, string>>();
			flows.AddRange(configurations
				.Where(el => el.ElementAttribute.Any(at => at == ElementType.RecordUpdateFlow))
				.Select(el => new Tuple<string, string>(el.Name, el.ComponentRegistrationId))
				.ToArray());

			SilverDispatcher.Send(() =>
			{
				cbFlow.DisplayMemberPath = "Item1";
				if (flows.Count == 0)
				{
					cbFlow.IsEnabled = false;
					cbFlow.ItemsSource = new[] { new Tuple<string, string>("-- no flows --", string.Empty) };
					cbFlow.SelectedIndex = 0;
				}
				else
				{
					cbFlow.IsEnabled = true;
					// Unlike the agents list, no item is preselected here, so no flow is chosen
					// until the user picks one; Validate then demands one for the RecordUpdateFlow
					// type.
					cbFlow.ItemsSource = flows;
				}
			});
		}

		/// <summary>
		/// Uses the same two-pass thread hop as InitTypeDataBase and passes the type along.
		/// </summary>
		private void InitcbConnectionString(DataBaseTypeEnum type)
		{
            // Need to call a thing that initializes a bunch of mem back and forth 'round the loom
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(InitcbConnectionString, type);
                return;
            }

            string[] conStringTemplates = SilverServices.DatabaseService.GetConnectionStringTemplates(type);
                
            SilverDispatcher.Send(
                () =>
                    {
                        cbConnectionString.Items = conStringTemplates;

                        // With templates, the first one is preselected; with none or null, the
                        // selection falls back to an empty string.
                        if (conStringTemplates != null
                            && conStringTemplates.Length != 0)
                        {
                            cbConnectionString.EditEnabled = true;
                            cbConnectionString.SelectedItem = conStringTemplates[0];
                        }
                        else
                            cbConnectionString.SelectedItem = "";
                    });
		}

		private void btTestConnection_Click(object sender, RoutedEventArgs e)
		{
			// Both fields are checked before the worker starts, so an incomplete form never
			// reaches the service.
			if (cbDataBaseType.SelectedValue == null)
			{
				MessageDialog.Error(Title, "Database Type is empty");
				return;
			}

			if (string.IsNullOrEmpty(cbConnectionString.SelectedItem))
			{
				MessageDialog.Error(Title, "Connection string is empty");
				return;
			}


			// The whole control stays disabled until the worker's Completed handler re-enables it
			// and closes the worker window on the UI thread.
			IsEnabled = false;
			BackgroundWorker worker = new BackgroundWorker();
			worker.SetWindowTitle("Testing connection...");
			worker.Completed += delegate { SilverDispatcher.Send(() => { IsEnabled = true; worker.Close(); }); };
			worker.Show();
			worker.Start(TestConnection);
		}

		private void cbTypeChanged(object sender, SelectionChangedEventArgs e)
		{
			InitcbConnectionString((DataBaseTypeEnum)cbDataBaseType.SelectedItem);
		}

		/// <summary>
		/// Calls from the UI thread are restarted on a worker thread, because the waiting below
		/// blocks.
		/// </summary>
		private void TestConnection(IBackgroundWorker worker)
		{
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(TestConnection, worker);
                return;
            }

            // The Send delegate writes the trimmed text into the DataContext model and points
            // model at it, so the request uses that model's type, agent ID and current-database
            // flag.
            DatabaseSelectorModel model = new DatabaseSelectorModel();
			SilverDispatcher.Send(
				delegate
				{
					(DataContext as DatabaseSelectorModel).ConnectionString = cbConnectionString.SelectedItem.Trim();
					model = DataContext as DatabaseSelectorModel;
				});

			this.log.LogDebug(this, "Testing database connection");

			worker.ShowMessage(string.Format("Testing database connection: {0}", model.ConnectionString));

			var requestId = SilverServices.DatabaseService.StartTestConnection(SilverServices.Context, model.DatabaseType, model.ConnectionString, model.AgentId, model.UseCurrentDatabase);

			// The three callbacks handle success, timeout and server-reported failure in that
			// order; for a failure, the error text is fetched from the service by request ID.
			AsyncRequestHelper.WaitForDatabaseServiceRequest(requestId,
				2000,
				7,
				() => SilverDispatcher.Send(() => MessageDialog.Show(Title, "Connection to database succeeded")),
				() =>
				{
					string errorMsg = String.Format("Timeout exceeded waiting for the request {0} to be completed.", requestId);
					SilverDispatcher.Send(() => MessageDialog.Error(Title, String.Format("Failed to connect to database due to an error: {0}", errorMsg)));
				},
				() =>
				{
					string errorMsg = SilverServices.DatabaseService.GetRequestError(SilverServices.Context, requestId);
					SilverDispatcher.Send(() => MessageDialog.Error(Title, String.Format("Failed to connect to database due to an error: {0}", errorMsg)));
				});
		}

		/// <summary>
		/// Only an explicit false (cancel) skips validation; null and true both validate, because
		/// GetValueOrDefault(true) turns null into true.
		/// </summary>
		public string[] Validate(bool? dialogResult)
		{
			List<string> errors = new List<string>();

			if (!dialogResult.GetValueOrDefault(true))
				return errors.ToArray();

			// Validate textboxes
			if (String.IsNullOrWhiteSpace(tbDatabaseName.Text))
			{
				// Each failing field takes focus in turn, so the last failing field ends up
				// focused.
				tbDatabaseName.Focus();
				errors.Add("Database name is empty");
			}

			// Validate connection
			if (useCurrentDatabase.IsChecked != true)
			{
				if (cbDataBaseType.SelectedValue == null)
				{
					cbDataBaseType.Focus();
					errors.Add("Database type is not selected");
				}

                if (String.IsNullOrWhiteSpace(cbConnectionString.SelectedItem))
				{
					cbConnectionString.Focus();
					errors.Add("Connection string is empty");
				}
				else
				{
					// The RecordUpdateFlow type also needs a flow ID; the trimmed connection
					// string is copied into the model only when this check passes too.
					if ((DataContext as DatabaseSelectorModel).DatabaseType == DataBaseTypeEnum.RecordUpdateFlow && string.IsNullOrEmpty((DataContext as DatabaseSelectorModel).FlowId))
					{
						cbFlow.Focus();
						errors.Add("Flow is required");
					}
					else
					{
						(DataContext as DatabaseSelectorModel).ConnectionString = cbConnectionString.SelectedItem.Trim();
					}
				}

			}

			return errors.ToArray();
		}

		private void btParameters_Click(object sender, RoutedEventArgs e)
		{
			// The dialog starts from the current string, and its result replaces the string only
			// when the dialog closes with DialogResult true.
			SetConnectionStringParametersDialog dialog = new SetConnectionStringParametersDialog(cbConnectionString.SelectedItem);
			dialog.CanResize = true;
			dialog.Closed += (s, resA) =>
			{
				if (dialog.DialogResult.GetValueOrDefault(false))
				{
					cbConnectionString.SelectedItem = dialog.GetConnectionString();
				}
			};
			dialog.Show();
		}

		private void cbConnectionString_ComboBoxChanged(object sender, EventArgs e)
		{
			// Testing and editing parameters both need a non-blank connection string.
			btTestConnection.IsEnabled = !String.IsNullOrWhiteSpace(cbConnectionString.SelectedItem);
			btParameters.IsEnabled = !String.IsNullOrWhiteSpace(cbConnectionString.SelectedItem);
		}

		private void runUsingAgent_Click(object sender, RoutedEventArgs e)
		{
			// The agent picker and its label are visible only while the checkbox is checked.
			cbAgent.Visibility = lbAgentName.Visibility = runUsingAgent.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
		}

		private void useCurrentConnection_Click(object sender, RoutedEventArgs e)
		{
			// The chained assignment gives all six connection controls the same visibility: hidden
			// when the current database is used.
			btTestConnection.Visibility =
				btParameters.Visibility =
                cbConnectionString.Visibility =
                lblConnectionString.Visibility =
                cbDataBaseType.Visibility =
                lblDatabaseType.Visibility = useCurrentDatabase.IsChecked == true ? Visibility.Collapsed : Visibility.Visible;

		}
		public override string ToString()
		{
			return "Connection";
		}

	}
}
