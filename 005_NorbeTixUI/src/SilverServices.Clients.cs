/*
 * Creates and caches the service clients of the partial SilverServices class, one per client type.
 * Every property calls Client<T>. Under the sync lock, Client<T> looks the type up in clients and
 * builds a new instance only when none is stored. Initialize clears the cache and
 * ResetClientEventsService removes one entry, and both take the same lock. A client fetched before
 * either call is no longer the one the cache returns, so reading the property again gives the
 * fresh one.
 */
using System;
using System.Collections.Generic;

namespace NorbeTix.UI
{
	/// <summary>
	/// The further service clients, one per server service, created on first use and dropped by
	/// Initialize like the others.
	/// </summary>
	public static partial class SilverServices
	{
		/// <summary>
		/// Keyed by the client's type, so there is one entry per type. Two properties of the same
		/// type share one instance, as DataStructureService and DataStuctureService do.
		/// </summary>
		private static readonly Dictionary<Type, object> clients = new Dictionary<Type, object>();

		/// <summary>
		/// The new() constraint lets this build any client with its parameterless constructor.
		/// Initialize sets ServiceClientFactory.BaseUrl inside the same lock before it clears the
		/// cache, so a client built after Initialize returns is built after that address is set.
		/// </summary>
		private static T Client<T>() where T : class, new()
		{
			// The lookup, creation and store happen as one step under sync. Two threads asking for
			// the same type at once get the same instance, and no lookup runs while Initialize is
			// in the middle of clearing. Constructors run while the lock is held, so a slow one
			// also delays Context and every other client lookup.
			lock (sync)
			{
				object client;
				// A miss means this type is used for the first time, or for the first time since
				// Initialize or ResetClientEventsService dropped it.
				if (!clients.TryGetValue(typeof(T), out client))
				{
					// If the constructor throws, nothing is stored and the exception leaves
					// through the lock, so the next call tries again.
					client = new T();
					clients[typeof(T)] = client;
				}
				// Entries are only added here, each under its own type's key, so the cast matches
				// the stored object.
				return (T)client;
			}
		}

		/// <summary>
		/// Each property below is a plain Client&lt;T&gt; call. Reading one twice returns the same
		/// object until the cache is cleared.
		/// </summary>
		public static DecisionsFramework.ServiceLayer.Services.Chat.ChatServiceClient ChatService { get { return Client<DecisionsFramework.ServiceLayer.Services.Chat.ChatServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient DocumentService { get { return Client<DecisionsFramework.ServiceLayer.Services.Document.DocumentServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Image.ImageServiceClient ImageService { get { return Client<DecisionsFramework.ServiceLayer.Services.Image.ImageServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Excel.ExcelServiceClient ExcelServiceClient { get { return Client<DecisionsFramework.ServiceLayer.Services.Excel.ExcelServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Folder.EntityPickerServiceClient EntityPickerService { get { return Client<DecisionsFramework.ServiceLayer.Services.Folder.EntityPickerServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Folder.RecentPickedEntityServiceClient RecentPickedEntityService { get { return Client<DecisionsFramework.ServiceLayer.Services.Folder.RecentPickedEntityServiceClient>(); } }
		public static DecisionsFramework.Design.Text.TextMergeServiceClient TextMergeService { get { return Client<DecisionsFramework.Design.Text.TextMergeServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseServiceClient DatabaseService { get { return Client<DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.QueryDefinitionServiceClient QueryDefinitionService { get { return Client<DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.QueryDefinitionServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseViewDefinitionServiceClient DatabaseViewDefinitionService { get { return Client<DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseViewDefinitionServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseTableDefinitionServiceClient DatabaseTableDefinitionService { get { return Client<DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseTableDefinitionServiceClient>(); } }
		public static DecisionsFramework.Design.Report.Service.ReportViewServiceClient ReportViewService { get { return Client<DecisionsFramework.Design.Report.Service.ReportViewServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Notifications.NotificationServiceClient NotificationService { get { return Client<DecisionsFramework.ServiceLayer.Services.Notifications.NotificationServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.KnowledgeBase.KnowledgeBaseServiceClient KnowledgeBaseService { get { return Client<DecisionsFramework.ServiceLayer.Services.KnowledgeBase.KnowledgeBaseServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.PopularEntities.PopularEntitiesServiceClient PopularEntitiesService { get { return Client<DecisionsFramework.ServiceLayer.Services.PopularEntities.PopularEntitiesServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient CommentService { get { return Client<DecisionsFramework.ServiceLayer.Services.Comment.CommentServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.Accounts.GroupServiceClient GroupService { get { return Client<DecisionsFramework.ServiceLayer.Services.Accounts.GroupServiceClient>(); } }
		public static DecisionsFramework.ServiceLayer.Services.FileReference.FileReferenceServiceClient FileReferenceService { get { return Client<DecisionsFramework.ServiceLayer.Services.FileReference.FileReferenceServiceClient>(); } }
		/// <summary>
		/// DataStuctureService reads this property instead of calling Client itself, so both names
		/// always return one instance.
		/// </summary>
		public static DecisionsFramework.Design.DataStructure.DataStructureServiceClient DataStructureService { get { return Client<DecisionsFramework.Design.DataStructure.DataStructureServiceClient>(); } }

		/// <summary>
		/// The same client as DataStructureService, under the name some callers use.
		/// </summary>
		public static DecisionsFramework.Design.DataStructure.DataStructureServiceClient DataStuctureService { get { return DataStructureService; } }
		public static DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseProcedureDefinitionServiceClient DatabaseProcedureDefinitionService { get { return Client<DecisionsFramework.ServiceLayer.Services.DatabaseIntegration.DatabaseProcedureDefinitionServiceClient>(); } }
	}
}
