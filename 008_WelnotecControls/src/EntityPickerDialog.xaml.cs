using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Dialogs;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Folder;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls
{
	/// <summary>
	/// The entity picker dialog: an EntityPickerControl over the model, OK and Cancel. OK closes
	/// with true only once something is picked, and records the pick in the recent list.
	/// </summary>
	public partial class EntityPickerDialog : SilverChildWindow, IEntityPickerDialog, IPersistPopupSize
	{
		private BaseEntityPickerModel model;
		/// <summary>
		/// Guards the visibility combo's SelectionChanged, which fires while the constructor fills it.
		/// </summary>
		private bool isInitialized;

		/// <summary>
		/// When respectDefaultSettings is true the custom settings are merged with the registry
		/// defaults for these types; otherwise they are used as given.
		/// </summary>
		public EntityPickerDialog(EntityTypeInfo[] types, string[] filters, EntityPickerSettings customSettings, bool respectDefaultSettings = true, bool manageVisibility = true)
			: this(new BaseEntityPickerModel(types, filters, respectDefaultSettings ? EntityPickerSettingsRegistry.MergeWithDefault(types, customSettings) : customSettings), manageVisibility)
		{
		}

		/// <summary>
		/// With manageVisibility the dialog offers the folder visibility choice of the settings.
		/// </summary>
		public EntityPickerDialog(BaseEntityPickerModel model, bool manageVisibility = true)
		{
			if (model == null)
				throw new ArgumentNullException("model");

			this.InitializeComponent();
			this.model = model;

			DefaultWindowSize = new Size(400, 600);
			WindowTitle = model.Title;

			if (!manageVisibility)
				cbVisibility.Visibility = Visibility.Collapsed;
			else
			{
				cbVisibility.ItemsSource = EnumUtility.GetNames(typeof(PickerFolderVisibility));
				cbVisibility.SelectedItem = EnumUtility.GetName(typeof(PickerFolderVisibility), model.Settings.FolderVisibility);
			}

			picker.Initialize(model);
			isInitialized = true;
		}

		public string GetPickedEntityId()
		{
			return picker.GetPickedEntityId();
		}

		public string GetPickedEntityName()
		{
			return picker.GetPickedEntityName();
		}

		public EntityPickerItem PickedItem
		{
			get { return picker.PickedItem; }
		}

		public string WindowId
		{
			get { return typeof(EntityPickerDialog).Name; }
		}

		private void OnOkButtonClick(object sender, RoutedEventArgs e)
		{
			if (PickedItem == null)
			{
				MessageDialog.Warn("Nothing is picked.");
			}
			else
			{
				picker.AddPickedEntityToRecent();
				DialogResult = true;
			}
		}

		private void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void cbVisibility_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!isInitialized)
				return;

			string selectedString = cbVisibility.SelectedItem as string;
			if (selectedString != null)
			{
				model.Settings.FolderVisibility = EnumUtility.GetValue<PickerFolderVisibility>(selectedString);
				picker.Refresh();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			if (!e.Handled && e.Key == Key.Escape)
				this.Close();

			e.Handled = true;
		}
	}
}
