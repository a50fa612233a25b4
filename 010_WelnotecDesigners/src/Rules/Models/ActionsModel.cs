/*
 * Keeps two lists of action models, one for the true branch and one for the false branch, in step
 * with a rule step model's display data. The constructor subscribes to the step model's
 * PropertyChanged and builds the lists; each later DisplayData change rebuilds them. A rebuild
 * reuses models whose id is still present, creates the rest, raises ItemRemoved and ItemAdded for
 * the difference, and then raises change notifications for HasActions, TrueActions and
 * FalseActions. A context menu lets the user add an action through a service call made off the UI
 * thread.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Service;
using NorbeTix.UI.Controls;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Rules.Models
{
	public sealed class ActionsModel : INotifyPropertyChanged, IRuleCollection, IRuleItem
	{
		/// <summary>
		/// Source of display data, session id and step id; the constructor rejects null, so it is
		/// set from then on.
		/// </summary>
		private RuleModelBase stepModel;

		private ActionModel[] trueActions = null;
		private ActionModel[] falseActions = null;

		public ActionsModel( RuleModelBase stepModel )
		{
			if ( stepModel == null )
				throw new ArgumentNullException( "stepModel" );

			this.stepModel = stepModel;
			this.stepModel.PropertyChanged += OnStepModelPropertyChanged;

			// Builds the initial lists so the arrays are populated before any DisplayData change
			// arrives.
			UpdateActions();
		}

		private void UpdateActions()
		{
			RuleActionDisplayData[] trueData = null;
			RuleActionDisplayData[] falseData = null;

			if ( stepModel != null && stepModel.DisplayData != null )
			{
				trueData = stepModel.DisplayData.TrueActions;
				falseData = stepModel.DisplayData.FalseActions;
			}

			// The ref overload below expects an array to reconcile against, so a first run starts
			// from an empty one.
			if ( trueActions == null )
				trueActions = new ActionModel[ 0 ];

			UpdateActions( ref trueActions, trueData ?? new RuleActionDisplayData[ 0 ], ActionType.TrueAction );

			if ( falseActions == null )
				falseActions = new ActionModel[ 0 ];

			UpdateActions( ref falseActions, falseData ?? new RuleActionDisplayData[ 0 ], ActionType.FalseAction );

			OnPropertyChanged( "HasActions" );
			OnPropertyChanged( "TrueActions" );
			OnPropertyChanged( "FalseActions" );

		}

		/// <summary>
		/// Reconciles by id: with old models [A, B] and data [B, C], A is removed (ItemRemoved), B
		/// is kept and updated, C is created, giving [B, C]. Kept models stay in their old order,
		/// and new ones are appended in data order.
		/// </summary>
		private void UpdateActions( ref ActionModel[] models, RuleActionDisplayData[] newData, ActionType actionType )
		{
			if ( newData == null )
				newData = new RuleActionDisplayData[ 0 ];

			List<ActionModel> newModels = new List<ActionModel>();
			foreach ( ActionModel m in ( models ?? new ActionModel[ 0 ] ) )
			{
				RuleActionDisplayData matchingData =
					newData.FirstOrDefault( d => d.RuleActionId == m.Id );

				if ( matchingData == null )
				{
					// Raised during the loop, before the field is reassigned, so handlers still
					// see the old array through Children.
					OnItemRemoved( m );
					continue;
				}

				newModels.Add( m );
				m.UpdateDisplayData( matchingData );
			}

			List<ActionModel> added = new List<ActionModel>();
			foreach ( RuleActionDisplayData data in newData )
			{
				if ( !newModels.Any( m => m.Id == data.RuleActionId ) )
				{
					// ParentGroup points back at this object so each child can reach its
					// containing collection.
					ActionModel newModel = new ActionModel( actionType, stepModel.RuleSessionId, data ) { ParentGroup = this };
					newModels.Add( newModel );
					added.Add( newModel );
				}
			}

			// Assigned before ItemAdded is raised, so handlers that read Children already see the
			// new models.
			models = newModels.ToArray();

			foreach ( var m in added )
				OnItemAdded( m );
		}

		#region Event Handlers

		private void OnStepModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// Other property changes on the step model are ignored.
			if ( e.PropertyName == "DisplayData" )
			{
				UpdateActions();
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets whether or not the step has any true or false actions.
		/// </summary>
		public bool HasActions
		{
			get
			{
				return ( stepModel != null && stepModel.DisplayData != null &&
					stepModel.DisplayData.HasActions );
			}
		}

		/// <summary>
		/// Gets all True actions.
		/// </summary>
		public ActionModel[] TrueActions
		{
			get
			{
				// Returns null, not an empty array, whenever the display data reports no actions,
				// even if the stored array still holds models.
				return ( HasActions ) ? ( trueActions ?? new ActionModel[ 0 ] ) : null;
			}
		}

		/// <summary>
		/// Gets all False actions.
		/// </summary>
		public ActionModel[] FalseActions
		{
			get
			{
				return ( HasActions ) ? ( falseActions ?? new ActionModel[ 0 ] ) : null;
			}
		}

		#endregion

		#region INotifyPropertyChanged

		/// <summary>
		/// Called when a property changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		private void OnPropertyChanged( string propertyName )
		{
			if ( PropertyChanged != null )
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
		}

		#endregion

		#region Context Menu

		internal void ShowActionsMenu( System.Windows.UIElement stickTo, ActionType actionType )
		{
			var settings = NorbeTix.UI.LocalServices.LocalServicesHelper.DesignerSettingsService.DesignerSettings;
			// closeOnExit is true only when settings exist and AutoShowRightClickMenu is off. In
			// that case the menu auto-closes and auto-hides with no title or close button;
			// otherwise it stays open, titled "Actions", with a close button.
			bool closeOnExit = ( settings != null && !settings.AutoShowRightClickMenu );

			ContextMenuView contextMenuView =
				new ContextMenuView( new ContextMenuItem[] {
                    new ContextMenuItem( "Add", OnAddMenuItemClick ) { Tag = actionType },
                } )
				{
					Highlighted = true,
					AutoCloseMenu = closeOnExit,
					AutoHideMenu = closeOnExit,
					HasCloseButton = !closeOnExit,
					Title = ( !closeOnExit ) ? "Actions" : string.Empty
				};

			// Only the sticky variant has a close button, so only it needs a hide handler.
			if ( !closeOnExit )
				contextMenuView.MenuClosedFromButton += ( mv ) => { mv.Hide(); };

			contextMenuView.ShowAtRight( stickTo );
		}

		private void OnAddMenuItemClick( ContextMenuItem menuItem )
		{
			// The menu item's Tag carries the branch chosen in ShowActionsMenu; any other tag is
			// ignored.
			if ( !( menuItem.Tag is ActionType ) )
				return;

			AddNewRule( (ActionType)menuItem.Tag );
		}

		#endregion

		#region Add New Rule

		internal void AddNewRule( ActionType actionType )
		{
			// On the UI thread the method re-invokes itself on a background thread, so the
			// blocking service call never runs on the UI thread.
			if ( SilverDispatcher.IsOnUIThread )
			{
				SilverDispatcher.StartSafeThread<ActionType>( AddNewRule, actionType );
			}
			else
			{
				var client = new RuleEditServiceClient();

				// An ActionType that matches neither branch makes no service call, but GetNow
				// still runs.
				if ( actionType == ActionType.TrueAction )
					client.AddTrueAction( NorbeTix.UI.SilverServices.Context, stepModel.RuleSessionId, stepModel.Id ); 
				else if ( actionType == ActionType.FalseAction )
					client.AddFalseAction( NorbeTix.UI.SilverServices.Context, stepModel.RuleSessionId, stepModel.Id ); 

				NorbeTix.UI.Core.ClientEventsHandler.GetNow();
			}
		}

		#endregion

		#region IRuleCollection

		public IEnumerable<IRuleItem> Children
		{
			get
			{
				// True actions come first, then false actions; a null array counts as empty.
				return ( trueActions ?? new ActionModel[ 0 ] )
					.Concat( falseActions ?? new ActionModel[ 0 ] )
					.OfType<IRuleItem>();
			}
		}

		public IEnumerable<IRuleItem> AllChildren
		{
			get
			{
				return this.Children;
			}
		}

		/// <summary>
		/// Ordering queries return fixed answers for any item, so position within this collection
		/// is not tracked.
		/// </summary>
		public bool IsLast( IRuleItem item )
		{
			return false;
		}

		public bool IsFirst( IRuleItem item )
		{
			return false;
		}

		public int IndexOf( IRuleItem item )
		{
			return -1;
		}

		public event Action<IRuleCollection, IRuleItem> ItemAdded;
		public event Action<IRuleCollection, IRuleItem> ItemRemoved;

		private void OnItemAdded( IRuleItem item )
		{
			if ( ItemAdded != null )
				ItemAdded( this, item );
		}

		private void OnItemRemoved( IRuleItem item )
		{
			if ( ItemRemoved != null )
				ItemRemoved( this, item );
		}
		#endregion

		#region IRuleItem

		public string Id
		{
			get
			{
				// The container has no id of its own and always reports an empty string.
				return string.Empty;
			}
		}

		public IRuleCollection ParentGroup { get; set; }

		public DecisionsFramework.ValidationIssue[] ValidationIssues
		{
			get
			{
				return new DecisionsFramework.ValidationIssue[ 0 ];
			}
		}

		/// <summary>
		/// Does nothing; menus for this container come from ShowActionsMenu.
		/// </summary>
		public void ShowContextMenu( System.Windows.UIElement stickTo, bool simple )
		{
		}
		#endregion

		#region ISilverStepModel Members

		public bool IsInDebugMode
		{
			get
			{
				// Debug mode is read from the step model; the Debug flags below are plain stored
				// values and are not forwarded.
				return ( stepModel != null && stepModel.IsInDebugMode );
			}
		}

		public NorbeTix.UI.Contexts.ISilverContext Context
		{
			get
			{
				return ( stepModel == null ) ? null : stepModel.Context;
			}
		}

		public bool DebugSuccess { get; set; }

		public bool DebugFailure { get; set; }

		public bool DebugCompleted { get; set; }

		public bool DebugCurrent { get; set; }

		public bool DebugCurrentPath { get; set; }

		#endregion
	}
}
