using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using Welnotec.Host.LocalServices;
using System.Windows;
using DecisionsFramework.SL;

namespace Welnotec.Host.Views
{
	public partial class ImpersonateUserDialog : ContentControl, INotifyPropertyChanged
	{
		#region constructors / events / initialization
		/// <summary>
		/// Content control for the impersonation dialog. It has two panels: one asks to stop the
		/// current impersonation, the other picks a user to impersonate. The owning window reads
		/// DialogResult and SelectedUser after DialogClosed fires.
		/// </summary>
		public ImpersonateUserDialog()
			: base()
		{
			InitializeComponent();

			// Binds the XAML to this control's own properties, such as ShowPicker and
			// IsImpersonating.
			this.DataContext = this;

			Initialize();
		}

		void Initialize()
		{
			// The picker is filled from a worker thread and then sent back to the UI thread,
			// because it sets ItemsSource and attaches handlers on the list box.
			SilverDispatcher.StartSafeThread(() =>
			{
				SilverDispatcher.SafeSend(PickerInitialization);
			});
		}

		#endregion
		#region Properties

		bool dialogResult;
		bool isImpersonating;
		bool showPicker;
		bool isBusy;
		bool showRecentImpersonations;
		string selectedUser;

		public bool ShowPicker
		{
			get { return showPicker; }

			set
			{
				showPicker = value;
				OnPropertyChanged("ShowPicker");
			}
		}

		public bool IsImpersonating
		{
			get { return isImpersonating; }

			set
			{
				isImpersonating = value;
				OnPropertyChanged("IsImpersonating");
			}
		}

		public bool ShowRecentImpersonations
		{
			get { return showRecentImpersonations; }

			set
			{
				showRecentImpersonations = value;
				OnPropertyChanged("ShowRecentImpersonations");
			}
		}

		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				if (isBusy != value) // to avoid double unnecessary notification sent
				{
					isBusy = value;
					OnPropertyChanged("IsBusy");
				}
			}
		}

		/// <summary>
		/// Gets the user selected in the dialog.
		/// </summary>
		/// <value>The user selected from the available or recent impersonations.</value>
		public string SelectedUser
		{
			get { return selectedUser; }
		}

		/// <summary>
		/// Gets dialog result.
		/// </summary>
		/// <value>True if the user confirmed the dialog, else false.</value>
		public bool DialogResult
		{
			get { return dialogResult; }
		}
		#endregion
		#region PickerInitalization
		/// <summary>
		/// Runs on the UI thread through SafeSend. Clearing the selection keeps the Impersonate
		/// button disabled until the user picks an entry.
		/// </summary>
		public void PickerInitialization()
		{
			ShowPicker = true;
			lstAllowedImpersonations.ItemsSource = AccountService.Instance.AvailableImpersonations;
			lstAllowedImpersonations.SelectedIndex = -1;
			lstAllowedImpersonations.SelectionChanged += new SelectionChangedEventHandler(LstAllowedImpersonations_SelectionChanged);
		}

		void LstAllowedImpersonations_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so the button is enabled only for a
			// real selection.
			this.ImpersonateButton.IsEnabled = lstAllowedImpersonations.SelectedIndex > -1;
		}
		#endregion
		#region UpdateDialog
		/// <summary>
		/// Updates the dialog.
		/// </summary>
		public void UpdateDialog()
		{
			// Called before each Show so the recent list and the prompt reflect the account at
			// that moment, not at construction time.
			lstRecent.ItemsSource = AccountService.Instance.RecentImpersonations;
			txtStopImpersonating.Text = String.Format("Do you want to stop impersonating user \"{0}\"",
				AccountService.Instance.Account.EmailAddress);
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Invokes the PropertyChanged event if it doesn't have a null value.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
		#region Event Handlers
		/// <summary>
		/// Handles the Click event of the Yes/Ok Button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		void OnYesButtonClick(object sender, RoutedEventArgs e)
		{
			// The allowed list wins over a recent pick when both have a selection, because this
			// overwrites selectedUser that OnRecentSelectionChanged set. With no allowed
			// selection, the recent choice is kept.
			if (ShowPicker && lstAllowedImpersonations.SelectedValue != null)
			{
				selectedUser = lstAllowedImpersonations.SelectedValue.ToString();
			}

			CloseDialog(true);
		}

		/// <summary>
		/// Handles the Click event of the No/Cancel Button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		void OnNoButtonClick(object sender, RoutedEventArgs e)
		{
			CloseDialog(false);
		}

		private void CloseDialog(bool result)
		{
			// The result must be stored before the event is raised, because the handler reads
			// DialogResult straight away.
			dialogResult = result;
			if (DialogClosed != null)
			{
				DialogClosed(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Handles the recent selection changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnRecentSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A cleared selection makes selectedUser null, which disables the button again.
			this.selectedUser = (string)lstRecent.SelectedItem;
			ImpersonateButton.IsEnabled = !String.IsNullOrWhiteSpace(selectedUser);
		}
		#endregion

		public event RoutedEventHandler DialogClosed;
	}
}
