/*
 * Runs a one-off toolbox step search for a flow session and keeps the resulting step nodes in step
 * with favorite changes. The constructor registers two listeners on the favorites notification
 * bus, whose ids Dispose later removes. Initialize moves the search off the UI thread, builds the
 * node array from the service reply and sends Initialized or InitializeError back through the
 * dispatcher. Favorite added and removed messages for flow steps update the pin state of every
 * node with the matching step id.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.Design.Flow;
using NorbeTix.UI;
using System.Collections.Generic;
using NorbeTix.UI.Tree;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Folder;

namespace Welnotec.Designers.Flows.Toolbox
{
	public sealed class FlowToolboxSearchModel : ISilverTreeAsyncModel, IDisposable
	{
        private string searchString;

        private string flowSessionId;

        public FlowToolboxSearchModel(string flowSessionId, string searchString)
        {
            // Whitespace-only ids are rejected too, but with ArgumentNullException.
            if (String.IsNullOrWhiteSpace(flowSessionId))
            {
                throw new ArgumentNullException("flowSessionId");
            }

            this.flowSessionId = flowSessionId;
            this.searchString = searchString;

            // The returned listener ids are kept so Dispose can unregister both handlers from the
            // same bus.
            listenerIDs = new string[] {
                NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus)
                    .AddListener<FavoriteEntityAdded>(OnEntityAddedToFavorites, MessageThreadOption.Asynchronous),
                NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus)
                    .AddListener<FavoriteEntityRemoved>(OnEntityRemovedFromFavorites, MessageThreadOption.Asynchronous)
            };
        }

        void OnEntityAddedToFavorites(DecisionsFramework.ServiceLayer.Services.Folder.FavoriteEntityAdded message)
        {
            // Messages without an entity, or for favorites of other types, are ignored.
            if (message.Entity != null && message.Entity.TypeOfFavorite == DecisionsFramework.ServiceLayer.Services.FavoriteReferenceType.FlowStep)
                RefreshFavoriteStatus(message.Entity.ReferenceId, message.Entity.IsPinned);
        }

        void OnEntityRemovedFromFavorites(DecisionsFramework.ServiceLayer.Services.Folder.FavoriteEntityRemoved message)
        {
            // Removal passes the message's IsPinned value as well, rather than a fixed false.
            if (message.Entity != null && message.Entity.TypeOfFavorite == DecisionsFramework.ServiceLayer.Services.FavoriteReferenceType.FlowStep)
                RefreshFavoriteStatus(message.Entity.ReferenceId, message.Entity.IsPinned);
        }

        private void RefreshFavoriteStatus(string referenceId, bool isPinned)
        {
            // The array reference is read once; before a search completes it is null, so the
            // message has no effect.
            ISilverNodeModel[] targets = this.nodes ?? new ISilverNodeModel[0];
            for(int i = 0; i < targets.Length; i++)
            {
                ISilverNodeModel n = targets[i];
                if(n is IFlowStepInformationNode)
                {
                    var stepNode = (IFlowStepInformationNode)n;
                    // Nodes whose Information is null never match, and every node sharing the step
                    // id is updated, not just the first.
                    if(stepNode.Information != null && stepNode.Information.StepId == referenceId)
                        stepNode.UpdateFavoriteStatus(isPinned);
                }
            }
        }

		public void Initialize()
		{
			// Only InitializeAsync assigns initialized, and only on success, so a call after a
			// failed search runs the search again.
			if (this.initialized.HasValue)
			{
				/* Already initialized or is initializing now. */
				return;
			}

			InitializeAsync();
		}

        void InitializeAsync()
        {
            // Called on the UI thread, the method re-enters itself through StartThread, so the
            // service call only runs when IsOnUIThread is false.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                DecisionsFramework.SL.SilverDispatcher.StartThread(InitializeAsync);
            }
            else
            {
                try
                {
                    var elementService = new FlowEditServiceClient();
                    var result = elementService.SearchToolboxStepsInformation(SilverServices.Context, this.flowSessionId, this.searchString, 50);
                    // Null entries in the reply are dropped, a null reply yields an empty node
                    // array, and the whole array is swapped in at once.
                    this.nodes = (result ?? new FlowStepToolboxInformation[0])
                            .Where(info => info != null)
                            .Select(info => new FlowToolboxStepNodeModel(info, true))
                            .ToArray();
                    this.initialized = true;
                    if (this.Initialized != null)
                    {
                        // Both events are delivered through SilverDispatcher.Send rather than
                        // invoked directly.
                        DecisionsFramework.SL.SilverDispatcher.Send(() => this.Initialized(this, EventArgs.Empty));
                    }
                }
                catch (Exception e)
                {
                    if (this.InitializeError != null)
                    {
                        // The exception is handed to Send as a state argument and wrapped in
                        // SilverTreeAsyncModelErrorArgs by the callback.
                        DecisionsFramework.SL.SilverDispatcher.Send(ex => this.InitializeError(this, new SilverTreeAsyncModelErrorArgs(ex)), e);
                    }
                }
            }
        }

        public event EventHandler Initialized;
        public event EventHandler<SilverTreeAsyncModelErrorArgs> InitializeError;

		public bool IsInitialized
		{
			get { return this.initialized.GetValueOrDefault(); }
		}

		System.Nullable<bool> initialized = null;
        private ISilverNodeModel[] nodes = null;
        private string[] listenerIDs = null;

		public ISilverNodeModel[] Nodes
		{
			// Before a successful search this returns an empty array.
			get { return nodes ?? new ISilverNodeModel[0]; }
		}

        #region IDisposable

        public void Dispose()
        {
            if (this.listenerIDs != null && this.listenerIDs.Length > 0)
            {
                foreach (string id in this.listenerIDs)
                {
                    NotificationBusRepository.GetBus(KnownNotificationBuses.FavoritesNotificationBus).RemoveListener(id);
                }
                // Clearing the ids makes a second Dispose a no-op.
                this.listenerIDs = null;
            }
        }

        #endregion
    }
}
