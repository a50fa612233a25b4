using System;
using System.Windows;
using DecisionsFramework.ServiceLayer.Utilities;

namespace NorbeTix.UI
{
	/// <summary>
	/// The client's entry point to the server: the user context every call runs as, and one
	/// service client per server service, created on first use. The clients' calls are blocking,
	/// so callers run them off the UI thread (SilverDispatcher.StartThread).
	/// </summary>
	public static partial class SilverServices
	{
		private static readonly object sync = new object();
		private static AbstractUserContext context;

		/// <summary>
		/// The base address of the server, from the host parameter "baseURL"; set by Initialize.
		/// </summary>
		public static string BaseUrl { get; private set; }

		/// <summary>
		/// Prepares the client side for the current host: reads the server address, hands it to the
		/// service client factory, and drops any client created before, so the next use builds it
		/// against that address.
		/// </summary>
		public static void Initialize()
		{
			lock (sync)
			{
				BaseUrl = SilverUtils.GetHostParameter("baseURL", BaseUrl);
				DecisionsFramework.SL.ServiceClientFactory.BaseUrl = BaseUrl;
				clients.Clear();
			}
		}

		/// <summary>
		/// The user context every service call runs as. Until one is set, it is the session the
		/// host page passed ("sessionId"), or null when the host passed none.
		/// </summary>
		public static AbstractUserContext Context
		{
			get
			{
				lock (sync)
				{
					if (context == null)
					{
						string sessionId = SilverUtils.GetHostParameter("sessionId", null);
						if (!string.IsNullOrEmpty(sessionId))
							context = new SessionUserContext() { SessionValue = sessionId };
					}
					return context;
				}
			}
			set
			{
				lock (sync)
				{
					context = value;
				}
			}
		}

		/// <summary>
		/// The client events channel holds a session on the server; this drops the client so the
		/// next call opens a fresh one.
		/// </summary>
		public static void ResetClientEventsService()
		{
			lock (sync)
			{
				clients.Remove(typeof(DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient));
			}
		}

		public static DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient FolderService { get { return Client<DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Actions.Common.CommonActionServiceClient CommonActionService { get { return Client<DecisionsFramework.ServiceLayer.Actions.Common.CommonActionServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient ConfigSerivce { get { return Client<DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Tagging.TaggingServiceClient TaggingService { get { return Client<DecisionsFramework.ServiceLayer.Services.Tagging.TaggingServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient ClientEventsService { get { return Client<DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient AccountService { get { return Client<DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient AssignmentService { get { return Client<DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient>(); } }
		public static DecisionsFramework.Design.Text.TextMergeEditServiceClient TextMergeEditService { get { return Client<DecisionsFramework.Design.Text.TextMergeEditServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Reporting.ReportingServiceClient ReportingService { get { return Client<DecisionsFramework.ServiceLayer.Services.Reporting.ReportingServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.FullTextSearch.FullTextSearchServiceClient FullTextSearchService { get { return Client<DecisionsFramework.ServiceLayer.Services.FullTextSearch.FullTextSearchServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.AddressServiceClient AddressService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.AddressServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.PhoneServiceClient PhoneService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.PhoneServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.EmailAddressServiceClient EmailAddressService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.EmailAddressServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.InstantMessengerServiceClient InstantMessengerService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.InstantMessengerServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.OtherContactServiceClient OtherContactService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.OtherContactServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.OtherContactTypeServiceClient OtherContactTypeService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.OtherContactTypeServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.ContactInfoServiceClient ContactInfoService { get { return Client<DecisionsFramework.ServiceLayer.Services.Organization.ContactInfoServiceClient>(); } }
	}
}
