/*
 * Shows and edits one owner's contact information (addresses, phones, email addresses,
 * instant-messenger IDs and other contacts) inside a user control. InitializeContacts fetches the
 * owner record for ReferenceID on a worker thread, copies its five arrays into the editor's lists
 * and refreshes the list boxes on the UI thread. Adding an entry builds an object from the inline
 * form and opens it in a property-editor dialog through ShowPropertyEditor; when that dialog
 * closes accepted, the matching service creates the entry from the stored editorId, and the editor
 * appends it to its list and writes the list back to contactInfoOwner. Change events on a shared
 * notification bus reload a whole category from its service, and in detailed view an
 * IContactDetailsProvider feeds cascading country, state, county and city dropdowns. Service calls
 * run through SilverDispatcher.StartThread, and UI updates return through SilverDispatcher.Send.
 */
using NorbeTix.UI.Core;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.ServiceLayer.Actions.Common;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework.ServiceLayer.Services.Organization;
using DecisionsFramework.ServiceLayer.Services.Utility;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities.Messaging;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Controls
{
    public partial class ContactEditor : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Client event ID that Loaded registers against the bus name below and Unloaded
        /// unregisters, so the mapping lasts only while the control is in the visual tree.
        /// </summary>
        internal const string CONTACT_INFO_CHANGED_EVENT_ID = "ContactInfoChangedEventID";
        /// <summary>
        /// Name of the notification bus on which every change listener in this class is added and
        /// removed.
        /// </summary>
        internal const string CONTACT_INFO_CHANGED_NOTIFICATION_BUS = "ContactInfoChangedNotificationBus";

        /// <summary>
        /// Registered with null metadata, so no property-changed callback runs; changing the value
        /// does not reload the contacts by itself, and callers use one of the
        /// InitializeContactEditor methods for that.
        /// </summary>
        public static readonly DependencyProperty ReferenceIDProperty = DependencyProperty.Register("ReferenceID", typeof(string), typeof(ContactEditor), null);
        /// <summary>
        /// Also registered without metadata; the CLR setter below raises PropertyChanged itself,
        /// but a direct SetValue call on this property would not.
        /// </summary>
        public static readonly DependencyProperty IsReadonlyProperty = DependencyProperty.Register("IsReadonly", typeof(bool), typeof(ContactEditor), null);

        /// <summary>
        /// Chooses how GetAddressObject reads city, state, county, country and postal code: from
        /// the provider-backed combo boxes when true, from the plain text boxes when false.
        /// </summary>
        private bool isDetailedView;

        /// <summary>
        /// Used by ShowPropertyEditor on a worker thread to turn the object being added into an
        /// edit-object context ID.
        /// </summary>
        private FormEditServiceClient formEditService = new FormEditServiceClient();
        /// <summary>
        /// Registers an editor for that context; the returned ID is what the dialog-closed handlers
        /// pass to the services to create the entry.
        /// </summary>
        private ContextProviderServiceClient contextProviderService = new ContextProviderServiceClient();

        /// <summary>
        /// Owner record fetched by InitializeContacts; it stays null until that call returns a
        /// result. Each add and reload reassigns one of its array properties from the matching
        /// list, so it must be loaded before any of them run.
        /// </summary>
        private ContactInfoOwner contactInfoOwner = null;

        /// <summary>
        /// The five lists are the working copies behind the list boxes. InitializeContacts replaces
        /// them, accepted dialogs append to them, and bus events clear and refill them from the
        /// services.
        /// </summary>
        private List<Address> addressesList = new List<Address>();
        private List<Phone> phoneDetailsList = new List<Phone>();
        private List<EmailAddress> emailDetailsList = new List<EmailAddress>();
        private List<InstantMessengerAddress> imDetailsList = new List<InstantMessengerAddress>();
        private List<OtherContact> otherContactsList = new List<OtherContact>();
        /// <summary>
        /// Holds only the most recent RegisterEditor result, so each dialog-closed handler reads
        /// the ID of the last dialog opened, not necessarily its own.
        /// </summary>
        private String editorId;

        /// <summary>
        /// Fetched lazily from LocalServicesHelper by the default constructor, GetAddressObject and
        /// SetIncrementalSearch.
        /// </summary>
        private IPortalSettingsService portalSettings = null;


        #region Initializers

        /// <summary>
        /// The default constructor uses the portal settings service
        /// </summary>
        public ContactEditor()
        {
            // The named controls used throughout, such as comboBoxSelectType and the list boxes,
            // exist only after this call, so it comes first.
            InitializeComponent();
            // The field is always null at this point in construction, so this line fetches the
            // service on every new editor.
            if (portalSettings == null) 
                portalSettings = LocalServicesHelper.PortalSettingsService;
            // Loaded and Unloaded may fire more than once when the control moves in and out of the
            // tree (for example when switching tabs), and the handlers add and remove the bus
            // wiring each time.
            Loaded += ContactEditor_Loaded;
            Unloaded += ContactEditor_Unloaded;
            // Fills the type combo box asynchronously; its items arrive a moment after
            // construction.
            InitializeContactDetailTypeComboBox();
            // The bus listeners are registered at construction and held per instance, so several
            // editors each keep their own.
            AddEventListeners();
            // Reads portalSettings.PortalSettings directly, so the portal settings service
            // obtained above has to be available when an editor is constructed.
            SetModelData();
        }

        public ContactEditor(string referenceId) : this()
        {
            // The constructor chain loads contacts right away, with IsReadonly at its default of
            // false. The two-argument overload does not chain here and sets IsReadonly before loading.
            ReferenceID = referenceId;
            // Loads in editable mode, because IsReadonly still holds its default of false.
            InitializeContacts(ReferenceID, IsReadonly);
        }

        public ContactEditor(string referenceId, bool isReadonly) : this()
        {
            // Sets ReferenceID and IsReadonly before loading, so the read-only flag reaches the
            // service call.
            InitializeContactEditor(referenceId, isReadonly);
        }

        /// <summary>
        /// The constructor which expects a ContactDetailsProvider will initialize the ContactEditor
        /// in Detailed View mode
        /// </summary>
        /// <param name="referenceID">User GUID</param>
        /// <param name="contactDetailsProvider">Implemented contact details provider</param>
        public ContactEditor(String referenceID, IContactDetailsProvider contactDetailsProvider) : this(referenceID)
        {
            // Runs after the chained constructor has already started loading in editable mode;
            // setting the flag again here only raises PropertyChanged.
            IsReadonly = false;
            IsDetailedView = true;
            // The provider must be set before SetIncrementalSearch and
            // InitializeAddressDetailLists, because the latter returns without doing anything when
            // no provider is present.
            ContactInfoDetailsProvider = contactDetailsProvider;
            SetIncrementalSearch();
            this.InitializeAddressDetailLists();
        }

        #endregion

        /// <summary>
        /// Owner ID passed to every service call. The worker-thread lambdas receive a copy captured
        /// on the UI thread, because a dependency property is read through GetValue on the object's
        /// own thread.
        /// </summary>
        public String ReferenceID
        {
            get
            {
                return (string)GetValue(ReferenceIDProperty);
            }
            set
            {
                SetValue(ReferenceIDProperty, value);
            }
        }

        /// <summary>
        /// Read-only mode blocks the per-item action menus and the form toggling in
        /// InitializeContacts, and it is passed to the services so that they return the permitted
        /// entries for that mode.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                return (bool)GetValue(IsReadonlyProperty);
            }
            set
            {
                SetValue(IsReadonlyProperty, value);
                OnPropertyChanged("IsReadonly");
            }
        }

        /// <summary>
        /// Plain field-backed property with no notification; it is set by the provider constructor
        /// and by InitializeContactEditor(referenceID, provider).
        /// </summary>
        public bool IsDetailedView
        {
            get { return isDetailedView; }
            set { isDetailedView = value; }
        }

        private IContactDetailsProvider contactInfoDetailsProvider;

        /// <summary>
        /// Supplies the dropdown lists. The combo-box selection handlers call it without a null
        /// check, so those dropdowns are meant to be used only after a provider has been set.
        /// </summary>
        public IContactDetailsProvider ContactInfoDetailsProvider
        {
            get { return contactInfoDetailsProvider; }
            set { contactInfoDetailsProvider = value; }
        }

        /// <summary>
        /// Raises PropertyChanged so that XAML bindings can show or hide the close button; the
        /// click raises OnCloseClicked.
        /// </summary>
        private bool showCloseButton;
        public bool ShowCloseButton
        {
            get { return showCloseButton; }
            set { showCloseButton = value; OnPropertyChanged("ShowCloseButton"); }
        }

        /// <summary>
        /// Set to true by SetModelData when the portal enables contact ordering; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool showContactOrderLink;

        public bool ShowContactOrderLink
        {
            get { return showContactOrderLink; }
            set { showContactOrderLink = value; OnPropertyChanged("ShowContactOrderLink"); }
        }


        /// <summary>
        /// Each flag mirrors the visual state last applied to its list. Both the toggler handlers
        /// and the Refresh methods update it, so the next click moves to the opposite state.
        /// </summary>
        private bool isPhoneListExpanded = false;
        private bool isEmailListExpanded = false;
        private bool isIMListExpanded = false;
        private bool isOtherContactListExpanded = false;

        #region Event Handlers

        /// <summary>
        /// Raised by btnClose_Click with the original routed arguments; it is up to the host to
        /// close or remove the editor.
        /// </summary>
        public event EventHandler<RoutedEventArgs> OnCloseClicked;

        private void ContactEditor_Unloaded(object sender, RoutedEventArgs e)
        {
            //need this because of the tabs, when the tab is closed the open dialog does not get closed
            ClientEventsHandler.UnRegister(CONTACT_INFO_CHANGED_EVENT_ID);
            // The bus listeners go with the control, and come back on Loaded.
            foreach (string listenerID in new[] { addressListenerID, phoneListenerID, emailListenerID, imListenerID, otherContactListenerID, autoAddListenerID })
                NotificationBusRepository.GetBus(CONTACT_INFO_CHANGED_NOTIFICATION_BUS).RemoveListener(listenerID);
        }

        private void ContactEditor_Loaded(object sender, RoutedEventArgs e)
        {
            ClientEventsHandler.Register(CONTACT_INFO_CHANGED_EVENT_ID, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            AddEventListeners();
        }

        /// <summary>
        /// Builds an object from the inline form for the selected type and opens it in the
        /// property-editor dialog. The combo items are KeyValuePair&lt;string,
        /// OtherContactType&gt;: a null value marks a built-in ContactDetailType name, and a
        /// non-null value is an other-contact type loaded from the service.
        /// </summary>
        private void hyperlinkContactDetailAdvancedDetails_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected there is no type to build, so the link does nothing.
            if (comboBoxSelectType.SelectedItem == null)
                return;

            KeyValuePair<string, OtherContactType> selectedKeyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;
            if (selectedKeyValue.Value == null)
            {
                // Phone, Pager and Fax share the Phone object and differ only by PhoneType, which
                // is parsed from the key name.
                if (selectedKeyValue.Key == ContactDetailType.Phone.ToString() || selectedKeyValue.Key == ContactDetailType.Pager.ToString() || selectedKeyValue.Key == ContactDetailType.Fax.ToString())
                {
                    PhoneType selectedPhoneType;
                    // If PhoneType has no member with this name, TryParse leaves the variable at
                    // default(PhoneType) and the object is still built.
                    Enum.TryParse(selectedKeyValue.Key, out selectedPhoneType);
                    Phone phone = GetPhoneObject(selectedPhoneType);
                    ShowPropertyEditor(phone, new EventHandler(dialog_closed_Phone));
                }
                else if (selectedKeyValue.Key == ContactDetailType.Email.ToString())
                {
                    EmailAddress email = GetEmailAddressObject();
                    ShowPropertyEditor(email, new EventHandler(dialog_closed_Email));
                }
                else
                {
                    // MSN and GoogleTalk map by name onto InstantMessengerNetwork; IMOther goes to
                    // the Other network. A built-in key that matches none of these branches opens
                    // no dialog.
                    if (selectedKeyValue.Key == ContactDetailType.MSN.ToString() || selectedKeyValue.Key == ContactDetailType.GoogleTalk.ToString())
                    {
                        InstantMessengerNetwork selectedIMType;
                        Enum.TryParse(selectedKeyValue.Key, out selectedIMType);
                        InstantMessengerAddress im = GetInstantMessengerObject(selectedIMType);
                        ShowPropertyEditor(im, new EventHandler(dialog_closed_IM));
                    }
                    else if (selectedKeyValue.Key == ContactDetailType.IMOther.ToString())
                    {
                        InstantMessengerAddress im = GetInstantMessengerObject(InstantMessengerNetwork.Other);
                        ShowPropertyEditor(im, new EventHandler(dialog_closed_IM));
                    }
                }
            }
            else
            {
                // selected one of the default others
                OtherContactType selectedOtherContactType = selectedKeyValue.Value;
                // The OtherContactType carries both the type ID and the type name onto the new
                // object.
                OtherContact otherContact = GetOtherContactObject(selectedOtherContactType);
                ShowPropertyEditor(otherContact, new EventHandler(dialog_closed_OtherContact));
            }
        }

        private void hyperlinkAdressAdvancedDetails_Click(object sender, RoutedEventArgs e)
        {
            // Always uses the address form, whatever type is selected in the contact-detail combo.
            Address address = GetAddressObject();
            ShowPropertyEditor(address, new EventHandler(dialog_closed_Address));
        }

        #region Dialog Closed Evnts

        /// <summary>
        /// Runs when the address dialog closes. Only an accepted dialog (DialogResult true) adds
        /// anything; a cancelled one, or a dialog with no result, leaves the form filled in.
        /// </summary>
        private void dialog_closed_Address(object sender, EventArgs e)
        {
            SilverChildWindow dialog = sender as SilverChildWindow;
            if (dialog.DialogResult.GetValueOrDefault() == true)
            {
                // Captured on the UI thread before the worker thread starts, because the worker
                // cannot read the dependency property.
                string referenceID = this.ReferenceID;

                // The form can be cleared before the service call, because the new address is
                // created from the editor context identified by editorId rather than from the form
                // fields.
                ClearAddressForm();

                SilverDispatcher.StartThread(() =>
                {
                    // The service creates the address from the edited object, and its result is
                    // appended to the list on the UI thread.
                    var addressObject = SilverServices.AddressService.AddAddressFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        this.addressesList.Add(addressObject);
                        // Writing the array back keeps contactInfoOwner in step with the list that
                        // the list box shows.
                        contactInfoOwner.Addresses = this.addressesList.ToArray();
                        this.RefreshAddressesList();
                    });
                });
            }
        }

        private void dialog_closed_Phone(object sender, EventArgs e)
        {
            SilverChildWindow dialog = sender as SilverChildWindow;
            if (dialog.DialogResult.GetValueOrDefault() == true)
            {
                // Read before ClearContactDetailForm, because clearing sets SelectedItem to null,
                // and the phone type comes from this key.
                KeyValuePair<string, OtherContactType> selectedKeyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;

                ClearContactDetailForm();

                // Hides the phone-specific options (such as SMS and extension) that the selection
                // handler showed for the Phone type.
                gridPhoneDetails.Visibility = System.Windows.Visibility.Collapsed;

                PhoneType type;
                // Both the parsed type and whether the parse succeeded are passed to the service,
                // so it can tell a real type from the default left by a failed parse.
                bool isValidPhoneType = Enum.TryParse(selectedKeyValue.Key, out type);
                string referenceID = this.ReferenceID;

                SilverDispatcher.StartThread(() =>
                {
                    Phone phoneObject = SilverServices.PhoneService.AddPhoneFromEditorContext(SilverServices.Context, editorId, referenceID, type, isValidPhoneType);
                    SilverDispatcher.Send(() =>
                    {
                        this.phoneDetailsList.Add(phoneObject);
                        contactInfoOwner.Phones = this.phoneDetailsList.ToArray();
                        this.RefreshPhoneDetailsList();
                    });
                });
            }
        }

        /// <summary>
        /// Same flow as the phone handler, minus the type: accept, clear the form, create from the
        /// editor context on a worker thread, append and refresh on the UI thread.
        /// </summary>
        private void dialog_closed_Email(object sender, EventArgs e)
        {
            SilverChildWindow dialog = sender as SilverChildWindow;
            if (dialog.DialogResult.GetValueOrDefault() == true)
            {
                string referenceID = this.ReferenceID;

                ClearContactDetailForm();

                SilverDispatcher.StartThread(() =>
                {
                    EmailAddress emailObject = SilverServices.EmailAddressService.AddEmailAddressFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        this.emailDetailsList.Add(emailObject);
                        contactInfoOwner.EmailAddresses = this.emailDetailsList.ToArray();
                        this.RefreshEmailDetailsList();
                    });
                });
            }
        }

        /// <summary>
        /// Also hides the auxiliary Service Name field that the IMOther type shows.
        /// </summary>
        private void dialog_closed_IM(object sender, EventArgs e)
        {
            SilverChildWindow dialog = sender as SilverChildWindow;
            if (dialog.DialogResult.GetValueOrDefault() == true)
            {
                string referenceID = this.ReferenceID;

                ClearContactDetailForm();

                // Clearing the form sets the selection to null, but the null-selection path of the
                // combo handler does not hide the aux grid, so it is hidden here.
                gridAuxValue.Visibility = System.Windows.Visibility.Collapsed;

                SilverDispatcher.StartThread(() =>
                {
                    InstantMessengerAddress im = SilverServices.InstantMessengerService.AddInstantMessengerFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        this.imDetailsList.Add(im);
                        contactInfoOwner.InstantMessengerAddresses = this.imDetailsList.ToArray();
                        this.RefreshIMDetailsList();
                    });
                });
            }
        }

        /// <summary>
        /// Handles both ID-style other contacts and the URL types (Link, Blog, Website), which keep
        /// their value in the aux box.
        /// </summary>
        private void dialog_closed_OtherContact(object sender, EventArgs e)
        {
            SilverChildWindow dialog = sender as SilverChildWindow;
            if (dialog.DialogResult.GetValueOrDefault() == true)
            {
                string referenceID = this.ReferenceID;

                ClearContactDetailForm();

                gridAuxValue.Visibility = System.Windows.Visibility.Collapsed;

                SilverDispatcher.StartThread(() =>
                {
                    OtherContact otherContact = SilverServices.OtherContactService.AddOtherContactFromEditorContext(SilverServices.Context, editorId, referenceID);
                    SilverDispatcher.Send(() =>
                    {
                        this.otherContactsList.Add(otherContact);
                        contactInfoOwner.OtherContacts = this.otherContactsList.ToArray();
                        this.RefreshOtherContactsList();
                    });
                });
            }
        }

        #endregion

        /// <summary>
        /// Left-click on an address row opens that address's action menu; in read-only mode no menu
        /// appears.
        /// </summary>
        private void addressListItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsReadonly)
                return;

            FrameworkElement frameworkElement = sender as FrameworkElement;
            // The row's DataContext is the bound Address. A null context or sender yields no menu;
            // any other type throws on the cast.
            Address selectedItem = frameworkElement != null ? (Address)frameworkElement.DataContext : null;
            if (selectedItem != null)
                BuildActionsAndShowContextMenu(frameworkElement, selectedItem.GetType().FullName, selectedItem.AddressId, true);
        }

        /// <summary>
        /// Same as the address handler, but for phone rows, keyed by PhoneId.
        /// </summary>
        private void phoneListItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsReadonly)
                return;

            FrameworkElement frameworkElement = sender as FrameworkElement;
            Phone selectedItem = frameworkElement != null ? (Phone)frameworkElement.DataContext : null;
            if (selectedItem != null)
                BuildActionsAndShowContextMenu(frameworkElement, selectedItem.GetType().FullName, selectedItem.PhoneId);
        }

        private void emailListItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsReadonly)
                return;

            FrameworkElement frameworkElement = sender as FrameworkElement;
            EmailAddress selectedItem = frameworkElement != null ? (EmailAddress)frameworkElement.DataContext : null;
            if (selectedItem != null)
                BuildActionsAndShowContextMenu(frameworkElement, selectedItem.GetType().FullName, selectedItem.EmailId);
        }

        private void imListItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsReadonly)
                return;

            FrameworkElement frameworkElement = sender as FrameworkElement;
            InstantMessengerAddress selectedItem = frameworkElement != null ? (InstantMessengerAddress)frameworkElement.DataContext : null;
            if (selectedItem != null)
                BuildActionsAndShowContextMenu(frameworkElement, selectedItem.GetType().FullName, selectedItem.InstantMessengerId);
        }

        private void othersListItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsReadonly)
                return;

            FrameworkElement frameworkElement = sender as FrameworkElement;
            OtherContact selectedItem = frameworkElement != null ? (OtherContact)frameworkElement.DataContext : null;
            if (selectedItem != null)
                BuildActionsAndShowContextMenu(frameworkElement, selectedItem.GetType().FullName, selectedItem.OtherContactId);
        }

        /// <summary>
        /// Toggles the inline contact-detail form and keeps the link text matching its state: "Hide
        /// Form" while it is open, "Add New" while it is collapsed.
        /// </summary>
        private void hyperlinkContactDetailsForm_Click(object sender, RoutedEventArgs e)
        {
            if (gridContactDetailsForm.Visibility == System.Windows.Visibility.Visible)
            {
                gridContactDetailsForm.Visibility = System.Windows.Visibility.Collapsed;
                hyperlinkContactDetailsForm.Content = "Add New";
            }
            else
            {
                gridContactDetailsForm.Visibility = System.Windows.Visibility.Visible;
                hyperlinkContactDetailsForm.Content = "Hide Form";
            }
        }

        /// <summary>
        /// Same toggle for the address form. InitializeContacts sets these two visibility and label
        /// pairs in the same way after loading.
        /// </summary>
        private void hyperlinkAddressesForm_Click(object sender, RoutedEventArgs e)
        {
            if (gridAddressesForm.Visibility == System.Windows.Visibility.Visible)
            {
                gridAddressesForm.Visibility = System.Windows.Visibility.Collapsed;
                hyperlinkAddressesForm.Content = "Add New";
            }
            else
            {
                gridAddressesForm.Visibility = System.Windows.Visibility.Visible;
                hyperlinkAddressesForm.Content = "Hide Form";
            }
        }

        /// <summary>
        /// Changes the inline contact-detail form to fit the selected type. A null selection, which
        /// ClearContactDetailForm causes, shows the select-type hint and disables the value box.
        /// </summary>
        private void comboBoxSelectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxSelectType.SelectedItem == null)
            {
                txtHintSelectType.Visibility = System.Windows.Visibility.Visible;
                hyperlinkContactDetailAdvancedDetails.Visibility = System.Windows.Visibility.Collapsed;
                txtBoxContactDetailValue.IsEnabled = false;
                txtBoxContactDetailValue.Visibility = System.Windows.Visibility.Visible;

            }
            else
            {
                txtHintSelectType.Visibility = System.Windows.Visibility.Collapsed;
                hyperlinkContactDetailAdvancedDetails.Visibility = System.Windows.Visibility.Visible;
                txtBoxContactDetailValue.IsEnabled = true;

                // Changing type discards any value typed for the previous type.
                if (!string.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                    txtBoxContactDetailValue.Text = string.Empty;

                if (!string.IsNullOrEmpty(txtBoxAuxValue.Text))
                    txtBoxAuxValue.Text = string.Empty;

                // This also blanks the value hint text, so the hint is set again below for the
                // chosen type.
                ClearContactDetailValues();

                KeyValuePair<string, OtherContactType> selectedKeyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;
                // Built-in type. For example, choosing Phone shows the phone-options grid with the
                // hint "Number" and collapses the aux grid, while choosing IMOther sets the hint
                // to "ID" and shows the aux grid labelled "Service Name".
                if (selectedKeyValue.Value == null)
                {
                    txtHintContactDetailValue.Visibility = System.Windows.Visibility.Visible;
                    txtBoxContactDetailValue.Visibility = System.Windows.Visibility.Visible;

                    if (!string.IsNullOrEmpty(selectedKeyValue.Key))
                    {
                        if (selectedKeyValue.Key == ContactDetailType.Phone.ToString())
                        {
                            gridPhoneDetails.Visibility = System.Windows.Visibility.Visible;
                            txtHintContactDetailValue.Text = "Number";
                        }
                        else
                        {
                            gridPhoneDetails.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        // Pager and Fax use the "Number" hint but, unlike Phone, not the
                        // phone-options grid.
                        if (selectedKeyValue.Key == ContactDetailType.Pager.ToString() || selectedKeyValue.Key == ContactDetailType.Fax.ToString())
                            txtHintContactDetailValue.Text = "Number";
                        if (selectedKeyValue.Key == ContactDetailType.Email.ToString())
                            txtHintContactDetailValue.Text = "Email Address";
                        if (selectedKeyValue.Key == ContactDetailType.MSN.ToString() || selectedKeyValue.Key == ContactDetailType.GoogleTalk.ToString())
                            txtHintContactDetailValue.Text = "ID";
                        if (selectedKeyValue.Key == ContactDetailType.IMOther.ToString())
                        {
                            txtHintContactDetailValue.Text = "ID";
                            gridAuxValue.Visibility = System.Windows.Visibility.Visible;
                            txtHintAuxValue.Text = "Service Name";
                        }
                        else
                            gridAuxValue.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    // selected one of the default others
                    gridPhoneDetails.Visibility = System.Windows.Visibility.Collapsed;

                    // Other-contact types whose name is Link, Blog or Website hide the main value
                    // box and take their value from the aux box labelled "URL"; every other
                    // other-contact type uses the main box with the hint "ID".
                    if (selectedKeyValue.Key == ContactDetailType.Link.ToString() || selectedKeyValue.Key == ContactDetailType.Blog.ToString() || selectedKeyValue.Key == ContactDetailType.Website.ToString())
                    {
                        //In this situation aux value is URL
                        txtHintContactDetailValue.Visibility = System.Windows.Visibility.Collapsed;
                        txtBoxContactDetailValue.Visibility = System.Windows.Visibility.Collapsed;
                        gridAuxValue.Visibility = System.Windows.Visibility.Visible;
                        txtHintAuxValue.Text = "URL";
                    }
                    else
                    {
                        txtHintContactDetailValue.Text = "ID";
                        txtBoxContactDetailValue.Visibility = System.Windows.Visibility.Visible;
                        gridAuxValue.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        #region Address Text Changed Events

        /// <summary>
        /// Each address text box handler recomputes whether the Add button is enabled and shows its
        /// watermark hint only while the box is empty.
        /// </summary>
        private void txtBoxCountry_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxCountry.Text))
                txtHintCountry.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintCountry.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtBoxCounty_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxCounty.Text))
                txtHintCounty.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintCounty.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtBoxZip_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxZip.Text))
                txtHintZip.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintZip.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtBoxState_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxState.Text))
                txtHintState.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintState.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtBoxCity_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxCity.Text))
                txtHintCity.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintCity.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion

        #region Contact Detail Text Events

        /// <summary>
        /// The contact-detail Add button follows the main value box alone; for the URL types the
        /// aux box handler below enables it.
        /// </summary>
        private void txtBoxContactDetailValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddContactDetailBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                txtHintContactDetailValue.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintContactDetailValue.Visibility = System.Windows.Visibility.Visible;
        }

        private void txtBoxAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetAddAddressBtnStatus();

            if (!string.IsNullOrEmpty(txtBoxAddress.Text))
                txtHintAddress.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtHintAddress.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The aux box holds the IM service name or, for Link, Blog and Website, the URL.
        /// </summary>
        private void txtBoxAuxValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Emptying the aux box disables Add only if the main value is empty as well. Clearing
            // the form goes through this branch, so it never reaches the cast below with no
            // selection.
            if (string.IsNullOrEmpty(textBox.Text))
            {
                txtHintAuxValue.Visibility = System.Windows.Visibility.Visible;
                if (string.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                    btnAddNewContactDetail.IsEnabled = false;
            }
            else
            {
                txtHintAuxValue.Visibility = System.Windows.Visibility.Collapsed;

                // The cast requires a selection; text typed into the aux box is expected only
                // after a type has been chosen.
                KeyValuePair<string, OtherContactType> selectedKeyValue = (KeyValuePair<string, OtherContactType>)comboBoxSelectType.SelectedItem;
                if (selectedKeyValue.Key == ContactDetailType.Link.ToString() || selectedKeyValue.Key == ContactDetailType.Blog.ToString() || selectedKeyValue.Key == ContactDetailType.Website.ToString())
                {
                    //in this case the AUX value is an URL and does not require the "Contact Detail Value"
                    btnAddNewContactDetail.IsEnabled = true;
                }
            }
        }
        #endregion

        #region EventBusListeners

        /// <summary>
        /// Each change listener ignores null events and otherwise reloads its whole category for
        /// this owner from the service, instead of merging the single changed item.
        /// </summary>
        private void OnAddressChangedEvent(AddressChangedEvent addressChangedEvent)
        {
            // cannot move this to the AddEventListener because we need to call the InitializeAddress methods 
            // and the edited address may not belong to this contactInfoOwner

            if (addressChangedEvent == null)
                return;

            // Reloads the addresses on a worker thread, then writes them to contactInfoOwner and
            // the list box on the UI thread.
            this.InitializeAddressDetails();
        }

        private void OnPhoneChangedEvent(PhoneChangedEvent phoneChangedEvent)
        {
            if (phoneChangedEvent == null)
                return;

            this.InitializePhoneDetails();
        }

        private void OnEmailChangedEvent(EmailAddressChangedEvent emailAddressChangedEvent)
        {
            if (emailAddressChangedEvent == null)
                return;

            this.InitializeEmailDetails();
        }

        private void OnIMChangedEvent(InstantMessengerChangedEvent instantMessengerChangedEvent)
        {
            if (instantMessengerChangedEvent == null)
                return;

            this.InitializeIMDetails();
        }

        private void OnOtherContactChangedEvent(OtherContactChangedEvent otherContactChangedEvent)
        {
            if (otherContactChangedEvent == null)
                return;

            this.InitializeOtherContacts();
        }

        /// <summary>
        /// Reloading goes through the provider: its cached dropdown lists are invalidated first, so
        /// that the auto-added value shows up in the reloaded country, state, county and city
        /// lists.
        /// </summary>
        private void OnContactDetailAutoAdded(ContactDetailAutoAddedEvent contactDetailAdded)
        {
            // if we recived this Event it means we have a detail view with a contact info provider
            // therefore invalidate the data and reload the address lists

            if (contactDetailAdded != null && ContactInfoDetailsProvider != null)
            {
                ContactInfoDetailsProvider.RefreshAddressListsCache();
                InitializeAddressDetailLists();
            }
        }

        #endregion

        #region Combo Box Item Changed

        /// <summary>
        /// Any selection that is not a non-empty string counts as cleared and shows the hint. The
        /// city is the last combo in the cascade, so it updates only the hint and the button.
        /// </summary>
        private void cbCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            String item = cBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(item))
                txtCbHintCity.Visibility = System.Windows.Visibility.Collapsed;
            else
                txtCbHintCity.Visibility = System.Windows.Visibility.Visible;

            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// Cascade step: a chosen state narrows the county list on a worker thread, and clearing
        /// the state restores the full county list synchronously through the provider.
        /// </summary>
        private void cbState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            // The as-cast means a selected item that is not a string is treated the same as an
            // empty selection.
            String selectedState = cBox.SelectedItem as string;

            if (!string.IsNullOrEmpty(selectedState))
            {
                txtCbHintState.Visibility = System.Windows.Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                    {
                        String[] counties = ContactInfoDetailsProvider.GetCountiesByState(selectedState);
                        SilverDispatcher.Send(() =>
                            {
                                cbCounty.ItemsSource = counties;
                            });
                    });
            }
            else
            {
                cbCounty.ItemsSource = ContactInfoDetailsProvider.GetCounties();
                txtCbHintState.Visibility = System.Windows.Visibility.Visible;
            }

            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// First step of the cascade. For example, selecting a country replaces cbState's items
        /// with GetStatesByCountry of that name, and selecting a state from that list then narrows
        /// cbCounty in the same way.
        /// </summary>
        private void cbCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            String selectedCountry = cBox.SelectedItem as string;

            if (!string.IsNullOrEmpty(selectedCountry))
            {
                txtCbHintCountry.Visibility = System.Windows.Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                    {
                        String[] states = ContactInfoDetailsProvider.GetStatesByCountry(selectedCountry);
                        SilverDispatcher.Send(() =>
                            {
                                cbState.ItemsSource = states;
                            });
                    });
            }
            else
            {
                cbState.ItemsSource = ContactInfoDetailsProvider.GetStates();
                txtCbHintCountry.Visibility = System.Windows.Visibility.Visible;
            }

            SetAddAddressBtnStatus();
        }

        /// <summary>
        /// Final narrowing step: a chosen county limits the cities, and clearing it restores every
        /// city.
        /// </summary>
        private void cbCounty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            String selectedCounty = cBox.SelectedItem as string;
            if (!string.IsNullOrEmpty(selectedCounty))
            {
                txtCbHintCounty.Visibility = System.Windows.Visibility.Collapsed;
                SilverDispatcher.StartThread(() =>
                    {
                        String[] cities = ContactInfoDetailsProvider.GetCitiesByCounty(selectedCounty);
                        SilverDispatcher.Send(() =>
                            {
                                cbCity.ItemsSource = cities;
                            });
                    });
            }
            else
            {
                cbCity.ItemsSource = ContactInfoDetailsProvider.GetCities();
                txtCbHintCounty.Visibility = System.Windows.Visibility.Visible;
            }

            SetAddAddressBtnStatus();
        }

        #endregion

        /// <summary>
        /// Watermark and button state for the postal code box used in detailed view, which
        /// GetAddressObject reads when IsDetailedView is true.
        /// </summary>
        private void txtBoxZipDetailedView_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = (TextBox)sender;
            if (string.IsNullOrEmpty(txtBox.Text))
                txtDetailModeHintZip.Visibility = System.Windows.Visibility.Visible;
            else
                txtDetailModeHintZip.Visibility = System.Windows.Visibility.Collapsed;

            SetAddAddressBtnStatus();
        }

        #region Country ,State, County , City text change events

        /// <summary>
        /// Typed text in the combo's text box is tracked separately from its selection, because
        /// with AllowAutoAdd on, GetAddressObject saves the typed text even when it matches no list
        /// item.
        /// </summary>
        private void cbCountry_SilverComboTextBoxTextChangeEvent(object sender, EventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            string text = cBox.GetText();
            if (string.IsNullOrEmpty(text))
                txtCbHintCountry.Visibility = System.Windows.Visibility.Visible;
            else
                txtCbHintCountry.Visibility = System.Windows.Visibility.Collapsed;

            SetAddAddressBtnStatus();
        }

        private void cbCounty_SilverComboTextBoxTextChangeEvent(object sender, EventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            string text = cBox.GetText();
            if (string.IsNullOrEmpty(text))
                txtCbHintCounty.Visibility = System.Windows.Visibility.Visible;
            else
                txtCbHintCounty.Visibility = System.Windows.Visibility.Collapsed;

            SetAddAddressBtnStatus();
        }

        private void cbState_SilverComboTextBoxTextChangeEvent(object sender, EventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            string text = cBox.GetText();
            if (string.IsNullOrEmpty(text))
                txtCbHintState.Visibility = System.Windows.Visibility.Visible;
            else
                txtCbHintState.Visibility = System.Windows.Visibility.Collapsed;

            SetAddAddressBtnStatus();
        }

        private void cbCity_SilverComboTextBoxTextChangeEvent(object sender, EventArgs e)
        {
            SilverComboBox cBox = (SilverComboBox)sender;
            string text = cBox.GetText();
            if (string.IsNullOrEmpty(text))
                txtCbHintCity.Visibility = System.Windows.Visibility.Visible;
            else
                txtCbHintCity.Visibility = System.Windows.Visibility.Collapsed;

            SetAddAddressBtnStatus();
        }

        #endregion

        #region UI Component EvenHandlers

        /// <summary>
        /// If nothing is subscribed, the click does nothing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (OnCloseClicked != null)
                OnCloseClicked(this, e);
        }


        /// <summary>
        /// Looks up and runs the "Set Contact Order" action for this owner; see
        /// ExecuteSetPreferenceOrderAction.
        /// </summary>
        private void hlbtnSetContactOrder_Click(object sender, RoutedEventArgs e)
        {
            ExecuteSetPreferenceOrderAction(ReferenceID);
        }

        #endregion


        /// <summary>
        /// Switches the phone list between its expanded and collapsed visual states, and records
        /// the new state in the flag.
        /// </summary>
        private void ExpandTogglerPhone_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isPhoneListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedPhone", true);
                isPhoneListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedPhone", true);
                isPhoneListExpanded = true;
            }
        }

        private void ExpandTogglerEmail_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isEmailListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedEmail", true);
                isEmailListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedEmail", true);
                isEmailListExpanded = true;
            }
        }

        private void ExpandTogglerIM_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isIMListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedIM", true);
                isIMListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedIM", true);
                isIMListExpanded = true;
            }
        }

        private void ExpandTogglerOtherContact_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isOtherContactListExpanded)
            {
                VisualStateManager.GoToState(this, "CollapsedOtherContact", true);
                isOtherContactListExpanded = false;
            }
            else
            {
                VisualStateManager.GoToState(this, "ExpandedOtherContact", true);
                isOtherContactListExpanded = true;
            }
        }

        #region Public API

        /// <summary>
        /// Shortcut that uses DefaultContactDetailsProvider for the dropdown lists.
        /// </summary>
        public void InitializeWithDefaultProvider(string referenceID)
        {
            this.InitializeContactEditor(referenceID, new DefaultContactDetailsProvider());
        }

        /// <summary>
        /// Turns on detailed view, sets up the provider, incremental search and dropdown lists,
        /// then loads the contacts in editable mode. The provider is assigned before
        /// InitializeAddressDetailLists, which needs it.
        /// </summary>
        public void InitializeContactEditor(string referenceID, IContactDetailsProvider contactDetailsProvider)
        {
            IsDetailedView = true;
            ContactInfoDetailsProvider = contactDetailsProvider;
            SetIncrementalSearch();
            this.InitializeAddressDetailLists();
            InitializeContactEditor(referenceID, false);
        }

        /// <summary>
        /// Sets ReferenceID and IsReadonly first, so that the load below and any later
        /// bus-triggered reload use the same owner and mode.
        /// </summary>
        public void InitializeContactEditor(string referenceID, bool isReadonly)
        {
            this.ReferenceID = referenceID;
            IsReadonly = isReadonly;
            InitializeContacts(referenceID, isReadonly);
        }

        /// <summary>
        /// Reloads for a new owner and keeps the current read-only mode.
        /// </summary>
        public void InitializeContactEditor(string referenceID)
        {
            this.InitializeContactEditor(referenceID, IsReadonly);
        }
        #endregion

        #endregion

        #region Private Methods

        #region Event Will Listeners

        /// <summary>
        /// This event registrations are required because there might be multiple Contact Editors on a single form
        /// and we do not want all contact editors to be initialized when an event is called, only the ones that are
        /// holding the edited item
        /// </summary>
        private void AddEventListeners()
        {
            // Each call replaces this instance's earlier listener of that event type, so calling
            // the method from both the constructor and Loaded leaves one listener per type per
            // editor.
            addressListenerID = AddEventListener<AddressChangedEvent>(addressListenerID, OnAddressChangedEvent, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            phoneListenerID = AddEventListener<PhoneChangedEvent>(phoneListenerID, OnPhoneChangedEvent, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            emailListenerID = AddEventListener<EmailAddressChangedEvent>(emailListenerID, OnEmailChangedEvent, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            imListenerID = AddEventListener<InstantMessengerChangedEvent>(imListenerID, OnIMChangedEvent, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            otherContactListenerID = AddEventListener<OtherContactChangedEvent>(otherContactListenerID, OnOtherContactChangedEvent, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
            autoAddListenerID = AddEventListener<ContactDetailAutoAddedEvent>(autoAddListenerID, OnContactDetailAutoAdded, CONTACT_INFO_CHANGED_NOTIFICATION_BUS);
        }

        /// <summary>
        /// If listenerID is NULL it adds the event listener else first removes the existing liestener and then registers the 
        /// new event listener and returns the listenerinstance.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listenerID"></param>
        /// <param name="callBack"></param>
        /// <param name="bus"></param>
        private String AddEventListener<T>(string listenerID, Action<T> callBack, String bus)
        {
            // An empty or null ID means no listener has been added yet, so there is nothing to
            // remove.
            if (!string.IsNullOrEmpty(listenerID))
            {
                NotificationBusRepository.GetBus(bus).RemoveListener<T>(listenerID);
                listenerID = null;
            }

            // MessageThreadOption.UI is passed so the callbacks are delivered for the UI thread;
            // the reload methods they call read ReferenceID and IsReadonly before starting their
            // worker threads.
            listenerID = NotificationBusRepository.GetBus(bus).AddListener<T>(callBack, MessageThreadOption.UI);

            // Callers store this ID; without it the next call could not remove the listener, and a
            // second copy would be added.
            return listenerID;
        }

        /// <summary>
        /// These listener IDs belong to this instance, so re-registering replaces only this
        /// editor's listeners and every editor on a form receives bus events.
        /// </summary>
        String addressListenerID = null;
        String phoneListenerID = null;
        String emailListenerID = null;
        String imListenerID = null;
        String otherContactListenerID = null;
        String autoAddListenerID = null;

        #endregion


        /// <summary>
        /// Clears the list on the UI thread, fills it from the service on a worker thread, then
        /// publishes it on the UI thread. Until the publish, the list box keeps showing its
        /// previous items, because it is bound to a snapshot array.
        /// </summary>
        private void InitializeAddressDetails()
        {
            this.addressesList.Clear();
            string referenceID = this.ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                // GetPermitted… is given the read-only flag so that the service can return the
                // entries permitted for that mode.
                this.addressesList.AddRange(SilverServices.AddressService.GetPermittedAddressesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.Addresses = this.addressesList.ToArray();
                    this.RefreshAddressesList();
                });
            });
        }

        /// <summary>
        /// Same clear, fetch and publish pattern as the address reload, for phones.
        /// </summary>
        private void InitializePhoneDetails()
        {
            this.phoneDetailsList.Clear();
            string referenceID = this.ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                this.phoneDetailsList.AddRange(SilverServices.PhoneService.GetPermittedPhonesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.Phones = this.phoneDetailsList.ToArray();
                    this.RefreshPhoneDetailsList();
                });
            });
        }

        /// <summary>
        /// Rebinds from a fresh snapshot and opens the phone section when there are entries; with
        /// none, the section collapses and ItemsSource stays null.
        /// </summary>
        private void RefreshPhoneDetailsList()
        {
            // ItemsSource is set to null first, so the list box rebinds even when the new source
            // is equivalent to the old one.
            listBoxPhoneDetailItems.ItemsSource = null;
            // Refreshing always moves the section to the state that fits its contents, overriding
            // any manual collapse or expand.
            if (phoneDetailsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedPhone", true);
                isPhoneListExpanded = true;
                listBoxPhoneDetailItems.ItemsSource = GetContactsOrderedByPriority(phoneDetailsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedPhone", true);
                isPhoneListExpanded = false;
            }
        }

        /// <summary>
        /// Same clear, fetch and publish pattern, for email addresses.
        /// </summary>
        private void InitializeEmailDetails()
        {
            this.emailDetailsList.Clear();
            string referenceID = this.ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                this.emailDetailsList.AddRange(SilverServices.EmailAddressService.GetPermittedEmailAddressesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.EmailAddresses = this.emailDetailsList.ToArray();
                    this.RefreshEmailDetailsList();
                });
            });
        }

        /// <summary>
        /// Email counterpart of RefreshPhoneDetailsList: it expands with items and collapses with
        /// none.
        /// </summary>
        private void RefreshEmailDetailsList()
        {
            listBoxEmailDetailItems.ItemsSource = null;
            if (emailDetailsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedEmail", true);
                isEmailListExpanded = true;
                listBoxEmailDetailItems.ItemsSource = GetContactsOrderedByPriority(emailDetailsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedEmail", true);
                isEmailListExpanded = false;
            }
        }

        /// <summary>
        /// Same clear, fetch and publish pattern, for instant-messenger addresses.
        /// </summary>
        private void InitializeIMDetails()
        {
            this.imDetailsList.Clear();
            string referenceID = this.ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                this.imDetailsList.AddRange(SilverServices.InstantMessengerService.GetPermittedInstantMessengerAddressesForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.InstantMessengerAddresses = this.imDetailsList.ToArray();
                    this.RefreshIMDetailsList();
                });
            });
        }

        /// <summary>
        /// Instant-messenger counterpart of the phone refresh, with its own visual states.
        /// </summary>
        private void RefreshIMDetailsList()
        {
            listBoxIMDetailItems.ItemsSource = null;
            if (imDetailsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedIM", true);
                isIMListExpanded = true;
                listBoxIMDetailItems.ItemsSource = GetContactsOrderedByPriority(imDetailsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedIM", true);
                isIMListExpanded = false;
            }
        }

        /// <summary>
        /// Same clear, fetch and publish pattern, for other contacts.
        /// </summary>
        private void InitializeOtherContacts()
        {
            this.otherContactsList.Clear();
            string referenceID = this.ReferenceID;
            bool isReadonlyMode = IsReadonly;
            SilverDispatcher.StartThread(() =>
            {
                this.otherContactsList.AddRange(SilverServices.OtherContactService.GetPermittedOtherContactsForOwner(SilverServices.Context, referenceID, isReadonlyMode));
                SilverDispatcher.Send(() =>
                {
                    contactInfoOwner.OtherContacts = this.otherContactsList.ToArray();
                    this.RefreshOtherContactsList();
                });
            });
        }

        /// <summary>
        /// Refreshes the OtherContact List from the ContactInfoOwner object
        /// </summary>
        private void RefreshOtherContactsList()
        {
            // Despite the summary, this reads the local otherContactsList, which the callers have
            // already written to or from contactInfoOwner.
            listBoxOtherContactItems.ItemsSource = null;
            if (otherContactsList.Any())
            {
                VisualStateManager.GoToState(this, "ExpandedOtherContact", true);
                isOtherContactListExpanded = true;
                listBoxOtherContactItems.ItemsSource = GetContactsOrderedByPriority(otherContactsList.ToArray());
            }
            else
            {
                VisualStateManager.GoToState(this, "CollapsedOtherContact", true);
                isOtherContactListExpanded = false;
            }
        }

        /// <summary>
        /// Initializes all contact types of the DataObject in read or edit mode
        /// based on the parameter
        /// </summary>
        /// <param name="referenceID"></param>
        /// <param name="isReadonlyMode"></param>
        private void InitializeContacts(String referenceID, bool isReadonlyMode)
        {
            // Called from the UI thread, the method reruns itself on a worker thread with the same
            // arguments; the else branch does the blocking service call.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(InitializeContacts, referenceID, isReadonlyMode);
            }
            else
            {
                // If the service returns null, nothing further happens: the lists and the list
                // boxes keep whatever they held before.
                this.contactInfoOwner = SilverServices.ContactInfoService.GetSecuredContactInfoForOwner(SilverServices.Context, referenceID, isReadonlyMode);

                if (contactInfoOwner != null)
                {
                    // Each list is a new copy of the owner's array, so later Adds change the list,
                    // not the array, until the array is reassigned from the list. A null array
                    // property would make the List constructor throw ArgumentNullException.
                    this.addressesList = new List<Address>(this.contactInfoOwner.Addresses);
                    this.phoneDetailsList = new List<Phone>(this.contactInfoOwner.Phones);
                    this.emailDetailsList = new List<EmailAddress>(this.contactInfoOwner.EmailAddresses);
                    this.imDetailsList = new List<InstantMessengerAddress>(this.contactInfoOwner.InstantMessengerAddresses);
                    this.otherContactsList = new List<OtherContact>(this.contactInfoOwner.OtherContacts);

                    // Runs on the UI thread and reads IsReadonly from the property rather than the
                    // isReadonlyMode argument.
                    Action action = new Action(() =>
                    {
                        RefreshAddressesList();
                        RefreshPhoneDetailsList();
                        RefreshEmailDetailsList();
                        RefreshIMDetailsList();
                        RefreshOtherContactsList();

                        // In edit mode, an empty category opens its inline form so that the first
                        // entry can be added at once. For example, an owner with one email and no
                        // addresses gets the address form open ("Hide Form") and the
                        // contact-detail form collapsed ("Add New").
                        if (!IsReadonly)
                        {
                            if (addressesList.Count != 0)
                            {
                                if (gridAddressesForm.Visibility == System.Windows.Visibility.Visible)
                                {
                                    gridAddressesForm.Visibility = System.Windows.Visibility.Collapsed;
                                    hyperlinkAddressesForm.Content = "Add New";
                                }
                            }
                            else
                            {
                                if (gridAddressesForm.Visibility == System.Windows.Visibility.Collapsed)
                                {
                                    gridAddressesForm.Visibility = System.Windows.Visibility.Visible;
                                    hyperlinkAddressesForm.Content = "Hide Form";
                                }
                            }
                            // The contact-detail form covers four lists, so it stays collapsed if
                            // any one of them has an entry.
                            if (phoneDetailsList.Count != 0 || emailDetailsList.Count != 0 || imDetailsList.Count != 0 || otherContactsList.Count != 0)
                            {
                                if (gridContactDetailsForm.Visibility == System.Windows.Visibility.Visible)
                                {
                                    gridContactDetailsForm.Visibility = System.Windows.Visibility.Collapsed;
                                    hyperlinkContactDetailsForm.Content = "Add New";
                                }
                            }
                            else
                            {
                                if (gridContactDetailsForm.Visibility == System.Windows.Visibility.Collapsed)
                                {
                                    gridContactDetailsForm.Visibility = System.Windows.Visibility.Visible;
                                    hyperlinkContactDetailsForm.Content = "Hide Form";
                                }
                            }
                        }
                    });

                    SilverDispatcher.Send(action);
                }
            }
        }

        /// <summary>
        /// Addresses have no expand or collapse state; the list is simply rebound in priority
        /// order.
        /// </summary>
        private void RefreshAddressesList()
        {
            listBoxAddresses.ItemsSource = null;
            listBoxAddresses.ItemsSource = GetContactsOrderedByPriority(addressesList.ToArray());
        }

        /// <summary>
        /// Initializes the contact detail types of the type combo box
        /// </summary>
        private void InitializeContactDetailTypeComboBox()
        {
            // The combo's built-in entries are the public static fields of ContactDetailType,
            // which for an enum are its members, keyed by name with a null value.
            Type contactDetailTypeList = typeof(ContactDetailType);
            Dictionary<string, OtherContactType> contactDetailTypes = new Dictionary<string, OtherContactType>();
            System.Reflection.FieldInfo[] fields = contactDetailTypeList.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            foreach (System.Reflection.FieldInfo f in fields) 
            {
                // The dictionary is bound directly, so each combo item is a KeyValuePair<string,
                // OtherContactType>, which is what the selection and click handlers cast to.
                contactDetailTypes.Add(f.Name, null);
            }

            // Other-contact types from the service are appended on a worker thread, and the combo
            // is populated on the UI thread afterwards, so it stays empty until the service call
            // completes.
            SilverDispatcher.StartThread(() =>
            {
                // get the other contact overrides
                OtherContactType[] allOtherContactTypes = SilverServices.OtherContactTypeService.GetAll(SilverServices.Context);
                if (allOtherContactTypes.Length > 0)
                {
                    foreach (OtherContactType otherContactType in allOtherContactTypes)
                    {
                        // Keyed by EntityName. Dictionary.Add throws ArgumentException if a name
                        // equals a ContactDetailType member name or another type's name.
                        contactDetailTypes.Add(otherContactType.EntityName, otherContactType);
                    }
                }

                // populate the combo box in the UI
                SilverDispatcher.Send(() =>
                {
                    comboBoxSelectType.ItemsSource = contactDetailTypes;
                });
            });
        }

        #region Private flags

        /// <summary>
        /// Enables Add when any one of the eleven address inputs has text. For example, typing only
        /// a postal code enables it, and clearing every field disables it again.
        /// </summary>
        private void SetAddAddressBtnStatus()
        {
            if (!string.IsNullOrEmpty(txtBoxAddress.Text)
                || !string.IsNullOrEmpty(txtBoxCity.Text)
                || !string.IsNullOrEmpty(txtBoxState.Text)
                || !string.IsNullOrEmpty(txtBoxZip.Text)
                || !string.IsNullOrEmpty(txtBoxCounty.Text)
                || !string.IsNullOrEmpty(txtBoxCountry.Text)
                || !string.IsNullOrEmpty(cbCountry.GetText())
                || !string.IsNullOrEmpty(cbState.GetText())
                || !string.IsNullOrEmpty(cbCity.GetText())
                || !string.IsNullOrEmpty(cbCounty.GetText())
                || !string.IsNullOrEmpty(txtBoxZipDetailMode.Text))
                btnAddNewAddress.IsEnabled = true;
            else
                btnAddNewAddress.IsEnabled = false;
        }

        /// <summary>
        /// Looks at the main value box only; txtBoxAuxValue_TextChanged handles the URL types,
        /// whose main box is hidden.
        /// </summary>
        private void SetAddContactDetailBtnStatus()
        {
            if (!string.IsNullOrEmpty(txtBoxContactDetailValue.Text))
                btnAddNewContactDetail.IsEnabled = true;
            else
                btnAddNewContactDetail.IsEnabled = false;

        }

        #endregion

        #region ClearDefaultForms

        /// <summary>
        /// Setting each Text raises its TextChanged handler, which turns the hints back on and
        /// disables Add; setting a selected combo item to null raises SelectionChanged, which
        /// restores that combo's full dependent list.
        /// </summary>
        private void ClearAddressForm()
        {
            txtBoxAddress.Text = txtBoxCity.Text = txtBoxState.Text = txtBoxZip.Text = txtBoxCounty.Text = txtBoxCountry.Text = txtBoxZipDetailMode.Text = string.Empty;
            // The selection and the typed text are held separately in these combos, so both are
            // reset.
            cbCountry.SelectedItem = cbState.SelectedItem = cbCity.SelectedItem = cbCounty.SelectedItem = null;
            cbCountry.ClearText(); cbState.ClearText(); cbCity.ClearText(); cbCounty.ClearText();
        }

        /// <summary>
        /// Setting SelectedItem to null runs the null-selection branch of
        /// comboBoxSelectType_SelectionChanged, which disables the value box.
        /// </summary>
        private void ClearContactDetailForm()
        {
            comboBoxSelectType.SelectedItem = null;
            txtHintSelectType.Visibility = System.Windows.Visibility.Visible;
            ClearContactDetailValues();
        }

        private void ClearContactDetailValues()
        {
            txtBoxContactDetailValue.Text = string.Empty;
            // The hint text is blanked as well; the type-selection handler sets it again to fit
            // the next type.
            txtHintContactDetailValue.Text = string.Empty;
            chkBoxSMSCapable.IsChecked = false;
            chkBoxHasExt.IsChecked = false;
            txtBoxExtension.Text = string.Empty;
            txtBoxAuxValue.Text = string.Empty;
        }

        #endregion


        #region Action Popup Methods

        /// <summary>
        /// Called on the UI thread, the method reruns itself on a worker thread to fetch the action
        /// headers for this entity type and ID, then builds and shows the menu back on the UI
        /// thread.
        /// </summary>
        private void BuildActionsAndShowContextMenu(FrameworkElement frameworkElement, String entityTypeName, String entityID, bool showAtRight = false)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(BuildActionsAndShowContextMenu, frameworkElement, entityTypeName, entityID, showAtRight);
            }
            else
            {
                ActionHeader[] actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(SilverServices.Context, new EntityActionType[1], entityTypeName, entityID);

                SilverDispatcher.Send(() =>
                {
                    // No actions, or no menu items built from them, means no menu is shown; a
                    // click on such a row does nothing visible.
                    if (actions == null || actions.Length == 0)
                        return;

                    ContextMenuItem[] menuItems = Actions.ContextMenuItemsBuilder.BuildActions(actions ?? new ActionHeader[] {}, entityTypeName, entityID);

                    if (menuItems == null || menuItems.Length == 0)
                        return;

                    ContextMenuView view = new ContextMenuView(menuItems);
                    view.Highlighted = true;
                    // The menu closes after an item is chosen and hides on its own, so the code
                    // keeps no reference to it.
                    view.AutoCloseMenu = view.AutoHideMenu = true;

                    if (showAtRight)
                        view.ShowAtRight(frameworkElement );
                    else
                        view.ShowAtLeft(frameworkElement);
                });
            }
        }

        #endregion

        #region Get Object Methods

        /// <summary>
        /// Each new address gets a fresh GUID string as its ID before it goes to the property
        /// editor.
        /// </summary>
        private Address GetAddressObject()
        {
            Address address = new Address()
                {
                    AddressId = Guid.NewGuid().ToString()
                };

            String s = txtBoxAddress.Text;
            // Lines are split on "\r" only, and empty lines are dropped, so "A\r\rB" gives Line1
            // "A" and Line2 "B"; any "\n" stays inside the line text.
            String[] addressLines = s.Split(new string[] { "\r" }, StringSplitOptions.RemoveEmptyEntries);
            int length = addressLines.Length;
            if (length > 0)
                address.AddressLine1 = addressLines[0];
            if (length > 1)
                address.AddressLine2 = addressLines[1];
            // Lines from the third onwards are joined into AddressLine3. For "A\rB\rC\rD" the loop
            // starts from null, which String.Format renders as empty, giving " C" and then " C D"
            // (with a leading space).
            if (length > 2)
            {
                for (int i = 2; i < length; i++)
                {
                    address.AddressLine3 = String.Format("{0} {1}", address.AddressLine3,addressLines[i]);
                }
            }

            if (IsDetailedView)
            {
                if (portalSettings == null)
                    portalSettings = LocalServicesHelper.PortalSettingsService;

                // With AllowAutoAdd on, the typed combo text is saved, even when it matches no
                // list item; with it off, only actual selections are copied, and a typed value
                // without a selection is dropped.
                if (portalSettings.PortalSettings.AllowAutoAdd)
                {
                    string city = cbCity.GetText();
                    address.City = city;

                    string county = cbCounty.GetText();
                    address.County = county;

                    string state = cbState.GetText();
                    address.State = state;

                    string country = cbCountry.GetText();
                    address.Country = country;
                }
                else
                {
                    if (cbCity.SelectedItem != null)
                        address.City = cbCity.SelectedItem.ToString();
                    if (cbState.SelectedItem != null)
                        address.State = cbState.SelectedItem.ToString();
                    if (cbCounty.SelectedItem != null)
                        address.County = cbCounty.SelectedItem.ToString();
                    if (cbCountry.SelectedItem != null)
                        address.Country = cbCountry.SelectedItem.ToString();
                }

                // Detailed view takes the postal code from its own box; txtBoxZip is used only in
                // the plain view.
                if (!string.IsNullOrEmpty(txtBoxZipDetailMode.Text))
                    address.PostalCode = txtBoxZipDetailMode.Text;
            }
            else
            {
                // In plain view, empty text boxes leave their properties unset rather than setting
                // them to empty strings.
                if (!string.IsNullOrEmpty(txtBoxCity.Text))
                    address.City = txtBoxCity.Text;
                if (!string.IsNullOrEmpty(txtBoxState.Text))
                    address.State = txtBoxState.Text;
                if (!string.IsNullOrEmpty(txtBoxZip.Text))
                    address.PostalCode = txtBoxZip.Text;
                if (!string.IsNullOrEmpty(txtBoxCounty.Text))
                    address.County = txtBoxCounty.Text;
                if (!string.IsNullOrEmpty(txtBoxCountry.Text))
                    address.Country = txtBoxCountry.Text;
            }

            return address;
        }

        /// <summary>
        /// Builds the phone from the inline form with a new GUID ID; a missing check-box value
        /// counts as false.
        /// </summary>
        private Phone GetPhoneObject(PhoneType type)
        {
            return new Phone()
            {
                PhoneId = Guid.NewGuid().ToString(),
                PhoneNumber = txtBoxContactDetailValue.Text,
                AcceptSMS = chkBoxSMSCapable.IsChecked.GetValueOrDefault(),
                HasExtension = chkBoxHasExt.IsChecked.GetValueOrDefault(),
                Extension = txtBoxExtension.Text,
                TypeOfPhone = chkBoxHasExt.IsChecked.GetValueOrDefault() ? PhoneType.Work : type
            };
        }

        /// <summary>
        /// The email value is taken as typed, with no format check.
        /// </summary>
        private EmailAddress GetEmailAddressObject()
        {
            return new EmailAddress()
            {
                EmailId = Guid.NewGuid().ToString(),
                Address = txtBoxContactDetailValue.Text,
            };
        }

        private InstantMessengerAddress GetInstantMessengerObject(InstantMessengerNetwork network)
        {
            return new InstantMessengerAddress()
            {
                InstantMessengerId = Guid.NewGuid().ToString(),
                InstantMessengerUserName = txtBoxContactDetailValue.Text,
                Network = network,
            };
        }

        /// <summary>
        /// The Account value comes from the main box, falling back to the aux box when the main box
        /// is empty, which is the case for Link, Blog and Website, whose value is a URL in the aux
        /// box. The type argument must not be null.
        /// </summary>
        private OtherContact GetOtherContactObject(OtherContactType otherContactType)
        {
            return new OtherContact()
            {
                OtherContactId = Guid.NewGuid().ToString(),
                OtherContactTypeId = otherContactType.OtherContactTypeId,
                OtherContactTypeName = otherContactType.EntityName,
                Account = string.IsNullOrEmpty(txtBoxContactDetailValue.Text) ? txtBoxAuxValue.Text : txtBoxContactDetailValue.Text,
            };
        }

        #endregion

        /// <summary>
        /// Called on the UI thread, the method reruns itself on a worker thread to create the edit
        /// context and register an editor, then opens the dialog on the UI thread.
        /// </summary>
        private void ShowPropertyEditor(object outputValue, EventHandler dlgClosedHandler)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ShowPropertyEditor, outputValue, dlgClosedHandler);
            }
            else
            {
                // The object is wrapped in a DataPair named "Input", which becomes the data the
                // dialog edits.
                string contextId = formEditService.GetEditObjectContext(SilverServices.Context, new DataPair()
                {
                    Name = "Input",
                    OutputValue = outputValue
                });

                // Overwrites editorId, which the dialog-closed handler reads later.
                editorId = contextProviderService.RegisterEditor(SilverServices.Context, contextId);

                SilverDispatcher.Send(() =>
                {
                    // If no dialog is returned, no handler is attached, so nothing is added and
                    // the form stays as it is.
                    SilverChildWindow silverChildWindow = LocalServicesHelper.EditObjectService.GetEditObjectDialog(contextId, PropertyEditorType.DefaultDialog, "Advanced", new System.Windows.Size(200, 350));
                    if (silverChildWindow != null)
                    {
                        // The handler is attached before Show, so the close cannot happen before
                        // it is wired.
                        silverChildWindow.Closed += dlgClosedHandler;
                        silverChildWindow.Show();
                    }
                });
            }
        }

        /// <summary>
        /// Loads the four full dropdown lists from the provider on a worker thread and binds them
        /// together on the UI thread. The cascade handlers later narrow these lists.
        /// </summary>
        private void InitializeAddressDetailLists()
        {
            // Need to get the full address dropdown lists based on the detailed view settings from the portal

            if (this.ContactInfoDetailsProvider == null)
                return;

            DecisionsFramework.SL.SilverDispatcher.StartThread(() =>
            {
                String[] countries = this.ContactInfoDetailsProvider.GetCountries();
                String[] states = this.ContactInfoDetailsProvider.GetStates();
                String[] cities = this.ContactInfoDetailsProvider.GetCities();
                String[] counties = this.ContactInfoDetailsProvider.GetCounties();

                DecisionsFramework.SL.SilverDispatcher.Send(() =>
                {
                    this.cbCountry.ItemsSource = countries;
                    this.cbState.ItemsSource = states;
                    this.cbCity.ItemsSource = cities;
                    this.cbCounty.ItemsSource = counties;
                });
            }
            );
        }

        /// <summary>
        /// Turns typeahead on or off for all four address combos as a group, based on AllowAutoAdd;
        /// typeahead stays on when no portal settings service is available.
        /// </summary>
        private void SetIncrementalSearch()
        {
            if (portalSettings == null)
                portalSettings = LocalServicesHelper.PortalSettingsService;

            bool portalAllowAutoAdd = true;
            if (portalSettings != null)
                portalAllowAutoAdd = portalSettings.PortalSettings.AllowAutoAdd;
            if (portalAllowAutoAdd)
            {
                cbCountry.EnableIncrementalSearch = true;
                cbState.EnableIncrementalSearch = true;
                cbCity.EnableIncrementalSearch = true;
                cbCounty.EnableIncrementalSearch = true;
            }
            else
            {
                cbCountry.EnableIncrementalSearch = false;
                cbState.EnableIncrementalSearch = false;
                cbCity.EnableIncrementalSearch = false;
                cbCounty.EnableIncrementalSearch = false;
            }
        }

        /// <summary>
        /// Lists entries that have a ContactPriorityID first, sorted by ContactPriorityOrder, and
        /// then the rest in their original order. For example, A(no ID), B(order 2), C(order 1),
        /// D(no ID) become C, B, A, D.
        /// </summary>
        private IEnumerable<AbstractContactEntity> GetContactsOrderedByPriority(AbstractContactEntity[] contactEntities)
        {
            return (from c in contactEntities ?? new AbstractContactEntity[] { }
                    group c by !string.IsNullOrEmpty(c.ContactPriorityID) into g
                    orderby !g.Key
                    select g.Key ? g.OrderBy(c => c.ContactPriorityOrder).ToList() : g.ToList())
                    .SelectMany(x => x.Select(i => i));
        }

        /// <summary>
        /// Called on the UI thread, the method reruns itself on a worker thread to search for the
        /// active actions named "Set Contact Order" on this owner, then runs the first match on the
        /// UI thread; with no match, nothing happens.
        /// </summary>
        private void ExecuteSetPreferenceOrderAction(String referenceID)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(ExecuteSetPreferenceOrderAction, referenceID);
            }
            else
            {
                BaseActionType[] actions = SilverServices.FolderService.SearchForActionsForAnyEntity(SilverServices.Context, new EntityActionType[1],
                    typeof (ContactInfoOwner).FullName, referenceID, new string[] { "Set Contact Order" }, ActionSearchType.ActionActive);

                if (actions != null && actions.Length > 0)
                    SilverDispatcher.Send(NorbeTix.UI.Actions.ActionHelper.ExecuteCommand, actions[0], SilverServices.Context,
                        typeof(ContactInfoOwner).FullName, referenceID, string.Empty);
            }

        }



        #endregion

        #region MV - VM structure
        /// <summary>
        /// Applies the portal's ShowContactOrder setting to the order link; it is called once from
        /// the default constructor.
        /// </summary>
        private void SetModelData()
        {
            if (portalSettings.PortalSettings.ShowContactOrder)
                ShowContactOrderLink = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for XAML bindings; the IsReadonly, ShowCloseButton and
        /// ShowContactOrderLink setters call it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
