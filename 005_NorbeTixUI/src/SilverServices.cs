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

		private static DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient folderService;
		private static DecisionsFramework.ServiceLayer.Actions.Common.CommonActionServiceClient commonActionService;
		private static DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient configService;
		private static DecisionsFramework.ServiceLayer.Services.Tagging.TaggingServiceClient taggingService;
		private static DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient clientEventsService;
		private static DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient accountService;
		private static DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient assignmentService;
		private static DecisionsFramework.Design.Text.TextMergeEditServiceClient textMergeEditService;
		private static DecisionsFramework.ServiceLayer.Services.Reporting.ReportingServiceClient reportingService;
		private static DecisionsFramework.ServiceLayer.Services.FullTextSearch.FullTextSearchServiceClient fullTextSearchService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.AddressServiceClient addressService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.PhoneServiceClient phoneService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.EmailAddressServiceClient emailAddressService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.InstantMessengerServiceClient instantMessengerService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.OtherContactServiceClient otherContactService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.OtherContactTypeServiceClient otherContactTypeService;
		private static DecisionsFramework.ServiceLayer.Services.Organization.ContactInfoServiceClient contactInfoService;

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
				folderService = null;
				commonActionService = null;
				configService = null;
				taggingService = null;
				clientEventsService = null;
				accountService = null;
				assignmentService = null;
				textMergeEditService = null;
				reportingService = null;
				fullTextSearchService = null;
				addressService = null;
				phoneService = null;
				emailAddressService = null;
				instantMessengerService = null;
				otherContactService = null;
				otherContactTypeService = null;
				contactInfoService = null;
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
				clientEventsService = null;
			}
		}

		private static T Get<T>(ref T client) where T : class, new()
		{
			lock (sync)
			{
				if (client == null)
					client = new T();
				return client;
			}
		}

		public static DecisionsFramework.ServiceLayer.Services.Folder.FolderServiceClient FolderService { get { return Get(ref folderService); } }
		public static DecisionsFramework.ServiceLayer.Actions.Common.CommonActionServiceClient CommonActionService { get { return Get(ref commonActionService); } }
		public static DecisionsFramework.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageServiceClient ConfigSerivce { get { return Get(ref configService); } }
		public static DecisionsFramework.ServiceLayer.Services.Tagging.TaggingServiceClient TaggingService { get { return Get(ref taggingService); } }
		public static DecisionsFramework.ServiceLayer.Services.ClientEvents.ClientEventsServiceClient ClientEventsService { get { return Get(ref clientEventsService); } }
		public static DecisionsFramework.ServiceLayer.Services.Accounts.AccountServiceClient AccountService { get { return Get(ref accountService); } }
		public static DecisionsFramework.ServiceLayer.Services.Assignments.AssignmentServiceClient AssignmentService { get { return Get(ref assignmentService); } }
		public static DecisionsFramework.Design.Text.TextMergeEditServiceClient TextMergeEditService { get { return Get(ref textMergeEditService); } }
		public static DecisionsFramework.ServiceLayer.Services.Reporting.ReportingServiceClient ReportingService { get { return Get(ref reportingService); } }
		public static DecisionsFramework.ServiceLayer.Services.FullTextSearch.FullTextSearchServiceClient FullTextSearchService { get { return Get(ref fullTextSearchService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.AddressServiceClient AddressService { get { return Get(ref addressService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.PhoneServiceClient PhoneService { get { return Get(ref phoneService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.EmailAddressServiceClient EmailAddressService { get { return Get(ref emailAddressService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.InstantMessengerServiceClient InstantMessengerService { get { return Get(ref instantMessengerService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.OtherContactServiceClient OtherContactService { get { return Get(ref otherContactService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.OtherContactTypeServiceClient OtherContactTypeService { get { return Get(ref otherContactTypeService); } }
		public static DecisionsFramework.ServiceLayer.Services.Organization.ContactInfoServiceClient ContactInfoService { get { return Get(ref contactInfoService); } }
	}
}
