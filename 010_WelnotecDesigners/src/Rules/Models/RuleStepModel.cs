/*
 * A view model for one rule step. The step is built from an anchor data path, a verb, a value and
 * an optional output override. Each part has a token object that acts as its editor, and the
 * step's selection flags decide which of them EditableItem exposes. The click methods move
 * selection along the parts and fall back to an earlier part when a later one has nothing to edit
 * yet. Data-path and verb choices made in the anchor and verb tokens are sent to the rule edit
 * service for this session and step. Update and the context-menu members keep bindings and menus
 * consistent with the current DisplayData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using NorbeTix.UI;
using Welnotec.Designers.Rules.Containers;
using Welnotec.Designers.Rules.Editors;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.Flow.Service;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Rules.Models
{
	public sealed class RuleStepModel : RuleModelBase, IRuleStep, IEditableRuleStep, IEditableRuleItem
	{
		#region Private Members

		/// <summary>
		/// Raw per-part flags; the public getters AND each one with isSelected, so no part reads as
		/// selected while the step itself is unselected.
		/// </summary>
		bool isSelected = false;
		bool isAnchorSelected = false;
		bool isVerbSelected = false;
		bool isValueSelected = false;
		bool isOverrideSelected = false;

		/// <summary>
		/// One token per part, created once in the constructor and handed out through EditableItem.
		/// </summary>
		RuleStepVariableToken tokenAnchor;
		RuleStepVerbToken tokenVerb;
		RuleStepValueToken tokenValue;
		RuleStepOverrideToken tokenOverride;

		#endregion

		#region public RuleStepModel(string ruleSessionId, RuleStepDisplayData displayData)

		public RuleStepModel(string ruleSessionId, RuleStepDisplayData displayData)
			: base(ruleSessionId, displayData)
		{
			// Only display data of type RuleStep is accepted; other step types throw
			// ArgumentException naming displayData.
			if (displayData.StepType != RuleStepType.RuleStep)
				throw new ArgumentException("Invalid rule step type.", "displayData");

			tokenAnchor = new RuleStepVariableToken(this);
			tokenVerb = new RuleStepVerbToken(this);
			tokenValue = new RuleStepValueToken(this);
			tokenOverride = new RuleStepOverrideToken(this);

			// The anchor token reports a chosen data path and the verb token reports a chosen
			// verb; both are forwarded to the rule edit service below.
			tokenAnchor.DataPathSelected += OnDataPathSelected;
			tokenVerb.VerbSelected += OnVerbSelected;

			tokenAnchor.PropertyChanged += TokenPropertyChanged;
			tokenVerb.PropertyChanged += TokenPropertyChanged;
			tokenValue.PropertyChanged += TokenPropertyChanged;
			tokenOverride.PropertyChanged += TokenPropertyChanged;
		}

		#endregion

		#region Private Event Handlers

		private void TokenPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Sends the new anchor path for this step (RuleSessionId plus Id) to the rule edit
		/// service; the helper is given the message to use if the call fails.
		/// </summary>
		private void OnDataPathSelected(string newDataPath)
		{
			RuleServiceHelper.ExecuteOnRuleEditService(
				client =>
				{
					client.SetStepAnchorData(SilverServices.Context, RuleSessionId, Id, newDataPath);
				},
				"Error selecting data path.", String.Empty);
		}

		/// <summary>
		/// Sends the chosen node path and step id for this step through the same service helper as
		/// the anchor path.
		/// </summary>
		private void OnVerbSelected(string[] node, string stepId)
		{
			RuleServiceHelper.ExecuteOnRuleEditService(
				client =>
				{
					client.SetStep(SilverServices.Context, RuleSessionId, Id, node, stepId);
				},
				"Error selecting verb.", String.Empty);
		}

		#endregion

		#region Public Properties

		#region public bool IsSelected

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				// The equality guard stops repeated change notifications when the value does not
				// change.
				if (isSelected == value)
					return;

				isSelected = value;

				OnPropertyChanged("IsSelected");

				// Any change of the step flag clears the anchor, verb and value flags. An anchor
				// that is still missing is then preselected, so a newly selected empty step opens
				// on its anchor. On deselect the raw anchor flag may be set too, but the getter
				// hides it until the step is selected again.
				IsAnchorSelected = IsVerbSelected = IsValueSelected = false;

                if (!IsAnchorSpecified)
                    IsAnchorSelected = true;

				// EditableItem depends on every selection flag, so it is raised after all of them
				// are settled.
				OnPropertyChanged("EditableItem");
			}
		}

		#endregion

		#region public bool IsAnchorSelected

		public bool IsAnchorSelected
		{
			get { return IsSelected && isAnchorSelected; }
			set
			{
				if (isAnchorSelected == value)
					return;

				isAnchorSelected = value;

				// IsSelected and Commands are also raised because part changes alter what bindings
				// on them show; Commands is built from the selected part.
				OnPropertyChanged("IsAnchorSelected");
				OnPropertyChanged("IsSelected");
				OnPropertyChanged("Commands");
			}
		}

		#endregion

		#region public bool IsVerbSelected

		public bool IsVerbSelected
		{
			get { return IsSelected && isVerbSelected; }
			set
			{
				if (isVerbSelected == value)
					return;

				isVerbSelected = value;

				OnPropertyChanged("IsVerbSelected");
				OnPropertyChanged("IsSelected");
				OnPropertyChanged("Commands");
			}
		}

		#endregion

		#region public bool IsValueSelected

		public bool IsValueSelected
		{
			get { return IsSelected && isValueSelected; }
			set
			{
				if (isValueSelected == value)
					return;

				isValueSelected = value;

				OnPropertyChanged("IsValueSelected");
				OnPropertyChanged("IsSelected");
				OnPropertyChanged("Commands");
			}
		}

		#endregion

		#region public bool IsOverrideSelected

		public bool IsOverrideSelected
		{
			get { return IsSelected && isOverrideSelected; }
			set
			{
				if (isOverrideSelected == value)
					return;

				isOverrideSelected = value;

				OnPropertyChanged("IsOverrideSelected");
				OnPropertyChanged("IsSelected");
				OnPropertyChanged("Commands");
			}
		}

		#endregion

		#region public string AnchorInfo

		public string AnchorInfo
		{
			get
			{
				return DisplayData.AnchorInfo;
			}
		}

		#endregion

		#region public string VerbInfo

		public string VerbInfo
		{
			get
			{
				return DisplayData.VerbInfo;
			}
		}

		#endregion

		#region public string ValueInfo

		public string ValueInfo
		{
			get
			{
				return DisplayData.ValueInfo;
			}
		}

		#endregion

		#region public bool IsAnchorSpecified

		public bool IsAnchorSpecified
		{
			get
			{
				// A missing DisplayData counts as "not specified", and the same holds for the verb
				// and value checks below.
				return DisplayData != null ? DisplayData.HasAnchor : false;
			}
		}

		#endregion

		#region public bool IsVerbSpecified

		public bool IsVerbSpecified
		{
			get
			{
				return DisplayData != null ? DisplayData.HasVerb : false;
			}
		}

		#endregion

		#region public bool HasValueInfo

		public bool HasValueInfo
		{
			get
			{
				return DisplayData != null ? DisplayData.HasValue : false;
			}
		}

		#endregion

		/// <summary>
		/// After base.Update, raises a change for every property derived from DisplayData so bound
		/// views re-read them.
		/// </summary>
		public override void Update(RuleStepDisplayData displayData)
		{
			base.Update(displayData);

			OnPropertyChanged("AnchorInfo");
			OnPropertyChanged("VerbInfo");
			OnPropertyChanged("ValueInfo");
			OnPropertyChanged("HasValueInfo");
			OnPropertyChanged("Label");
			OnPropertyChanged("IsAnchorSpecified");
			OnPropertyChanged("IsVerbSpecified");

			OnPropertyChanged("IsVerbSpecified");
			OnPropertyChanged("Commands");

			OnPropertyChanged("HasOverrideValueInfo");
			OnPropertyChanged("CanOverrideValueInfo");
			OnPropertyChanged("OverrideValueInfo");
		}

		public override string Label
		{
			get
			{
				// Joins the three parts with single spaces without trimming. For example "Age",
				// "is greater than" and "" give "Age is greater than " with a trailing space;
				// ToString trims it away.
				return String.Format("{0} {1} {2}", AnchorInfo, VerbInfo, ValueInfo);
			}
		}

        #endregion

        #region Methods

        public void AnchorClicked(UIElement view)
        {
            // IsSelected is set first because its setter clears the part flags; setting the anchor
            // flag afterwards keeps it from being wiped.
            IsSelected = true;
            IsAnchorSelected = true;

            IsOverrideSelected = IsValueSelected = IsVerbSelected = false;

            OnPropertyChanged("EditableItem");
        }
        /// <summary>
        /// Selects the verb, but while the anchor is missing the click is redirected to the anchor.
        /// </summary>
        public void VerbClicked(UIElement view)
        {
            if (!IsAnchorSpecified)
            {
                // If the anchor is not specified, use it instead.
                AnchorClicked(view);
            }
            else
            {
                IsSelected = true;
                IsVerbSelected = true;

                IsOverrideSelected = IsValueSelected = IsAnchorSelected = false;

                OnPropertyChanged("EditableItem");
            }
        }
        /// <summary>
        /// Selects the value. Without force, a missing verb redirects the click to VerbClicked,
        /// which may redirect again to the anchor. The EDIT VALUE command passes force = true.
        /// </summary>
        public void ValueClicked(UIElement view, bool force = false)
        {
            if (!force && !IsVerbSpecified)
            {
                // If the verb is not specified, use it instead.
                VerbClicked(view);
            }
            else
            {
                IsSelected = true;
                IsValueSelected = true;

                IsOverrideSelected = IsAnchorSelected = IsVerbSelected = false;

                OnPropertyChanged("EditableItem");
            }
        }
        /// <summary>
        /// When an override cannot be set, the value part is selected instead.
        /// </summary>
        public void OverrideClicked(UIElement view)
        {
            if (!CanOverrideValueInfo)
            {
                ValueClicked(view);
                return;
            }

            // As in the other click handlers, the step is selected before the part flag so the
            // reset in the IsSelected setter does not undo it.
            IsSelected = true;
            IsOverrideSelected = true;

            IsValueSelected = IsAnchorSelected = IsVerbSelected = false;

            OnPropertyChanged("EditableItem");
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Delegate field behind ShouldShowContextMenu; the custom add and remove combine handlers
        /// into it.
        /// </summary>
        private Action<Action<UIElement>> showMenu;
        public event Action<Action<UIElement>> ShouldShowContextMenu
        {
            add { showMenu += value; }
            remove { showMenu -= value; }
        }

        public override void ShowContextMenu(UIElement stickTo, bool simple, IEnumerable<ContextMenuItem> parentItems)
        {
			if (IsAnchorSelected || IsVerbSelected || IsValueSelected)
                return; // Can't show a menu when one of our items is in edit mode.

			ContextMenuView view;
			// When this step is the last RuleStepModel child of an AllGroupModel, the group builds
			// the menu items from parentItems; any other step passes parentItems through
			// unchanged.
			if (ParentGroup is AllGroupModel && this == ((AllGroupModel)ParentGroup).Children.OfType<RuleStepModel>().LastOrDefault())
				view = ShowContextMenuView(stickTo, true, ((AllGroupModel)ParentGroup).BuildMenuItems(simple, parentItems));
			else
				view = ShowContextMenuView(stickTo, true, parentItems);

            if (view != null)
            {
                // The shown menu is kept so OnMenuHidden can later detach from it.
                menu = view;
                menu.MenuHidden += OnMenuHidden;
            }
        }

        ContextMenuView menu = null;
        /// <summary>
        /// Builds the step's own menu: an Actions title and the validation-issues item, then Copy,
        /// Cut and Delete when the step has a parent group. Paste After is added only for the last
        /// step of an AllGroupModel. An object-editor placeholder is filled in asynchronously, and
        /// the group's own items are appended for that last step.
        /// </summary>
        internal ContextMenuView CreateContextMenu()
        {
            List<ContextMenuItem> items = new List<ContextMenuItem>();

            items.Add(ContextMenuItem.CreateSectionTitleItem("Actions"));
			items.Add(GetValidationIssuesMenuItem());

			if (ParentGroup != null)
			{
				items.Add(ContextMenuItem.SeparatorItem);
				if (this != null)
				{
					items.Add(new ContextMenuItem("Copy", OnCopyMenuItemClicked));
					items.Add(new ContextMenuItem("Cut", OnCutMenuItemClicked));
				}
				items.Add(new ContextMenuItem("Delete", OnDeleteMenuItemClicked));
				// Paste After carries the parent group's id in Tag.
				if (ParentGroup is AllGroupModel && this != null && this == ((AllGroupModel)ParentGroup).Children.OfType<RuleStepModel>().LastOrDefault())
					items.Add(new ContextMenuItem("Paste After", OnPasteMenuItemClicked) { Tag = ParentGroup.Id });
			}

			// This will edit the parameters of the associated rule step.
			items.Add(new ContextMenuPlaceholderItem(new RuleStepModelObjectEditorsLoader(this), "loading object editors..."));
			
			// Paste in the last rule step will be last.
			if (ParentGroup is AllGroupModel && this == ((AllGroupModel)ParentGroup).Children.OfType<RuleStepModel>().LastOrDefault())
			{
				items.Add(ContextMenuItem.SeparatorItem);
				items.AddRange(((AllGroupModel)ParentGroup).BuildMenuItems(true, new ContextMenuItem[0]));
			}

            ContextMenuView context = new ContextMenuView(items);
            context.Highlighted = true;
			// Automatic closing and hiding are both turned off on the returned menu.
			context.AutoCloseMenu = context.AutoHideMenu = false;
            return context;
        }

        private void CloseMenu()
        {
            if (menu != null)
                menu.Hide();
        }

        private void OnMenuHidden(object sender, EventArgs e)
        {
            // Ignores hide events from any menu other than the one currently held, such as an
            // earlier menu that closes after a newer one was shown.
            if (menu == null || sender != menu)
                return;

            menu.MenuHidden -= OnMenuHidden;
            menu = null;
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Unlike Label, the joined text is trimmed, and a missing DisplayData gives an empty
            // string.
            return DisplayData == null ? String.Empty : String.Format("{0} {1} {2}", DisplayData.AnchorInfo, DisplayData.VerbInfo, DisplayData.ValueInfo).Trim();
        }

        #endregion

		internal void SiblingsUpdated()
		{
			// Lets bindings on Siblings re-read after the parent changes this step's neighbours.
			OnPropertyChanged("Siblings");
		}

		#region IEditableRuleStep Members

		public IEditableRuleItem EditableItem
		{
			get
			{
				// Checked in the order anchor, verb, value, override. Because each part getter
				// requires IsSelected, an unselected step always returns itself.
				if (IsAnchorSelected)
					return tokenAnchor;
				else if (IsVerbSelected)
					return tokenVerb;
				else if (IsValueSelected)
					return tokenValue;
				else if (IsOverrideSelected)
					return tokenOverride;
				else
					return this;
			}
		}

		public UIElement CreateHeaderView()
		{
			RuleStepTextView view = new RuleStepTextView(true);
			view.Initialize(this);
			return view;
		}

		public void DisposeHeaderView(UIElement view)
		{
			// Initializing with null detaches a RuleStepTextView from this model; other element
			// types are left alone.
			if (view is RuleStepTextView)
				((RuleStepTextView)view).Initialize(null);
		}

		public EditableRuleItemCommand[] Commands
		{
			get
			{
				// Builds one forward command for the selected part, then the delete command. For
				// example, with the verb selected and DisplayData.HasValue true the result is EDIT
				// VALUE then DELETE RULE; without a value it is DONE then DELETE RULE.
				List<EditableRuleItemCommand> commands = new List<EditableRuleItemCommand>();

				if (IsAnchorSelected)
				{
					// The action is null while the anchor is missing, so EDIT VERB has nothing to
					// run until an anchor is chosen.
					commands.Add(new EditableRuleItemCommand("EDIT VERB", "Next", HorizontalAlignment.Right, VerticalAlignment.Bottom, IsAnchorSpecified ? (Action)(() => VerbClicked(null)) : null));
				}
				else if (IsVerbSelected)
				{
					// ValueClicked is forced so it opens the value even in cases where it would
					// otherwise redirect to the verb.
					if (DisplayData != null && DisplayData.HasValue)
						commands.Add(new EditableRuleItemCommand("EDIT VALUE", "Next", HorizontalAlignment.Right, VerticalAlignment.Bottom, IsVerbSpecified ? (Action)(() => ValueClicked(null, true)) : null));
					else
						commands.Add(new EditableRuleItemCommand("DONE", "Done", HorizontalAlignment.Right, VerticalAlignment.Bottom, UnselectRuleStep));
				}
				else if (IsValueSelected)
				{
					commands.Add(new EditableRuleItemCommand("DONE", "Done", HorizontalAlignment.Right, VerticalAlignment.Bottom, UnselectRuleStep));
				}
				else
				{
					// With no part selected only a CLOSE command marked CloseLayer is offered, and
					// it has no action of its own.
					commands.Add(new EditableRuleItemCommand("CLOSE", "Close", HorizontalAlignment.Right, VerticalAlignment.Bottom, null) { SpecialType = EditableRuleItemCommandType.CloseLayer });
				}

				// Add delete rule step at the end.
				commands.Add(new EditableRuleItemCommand("DELETE RULE", "Delete Rule Phrase", HorizontalAlignment.Left, VerticalAlignment.Bottom, this.DeleteRuleStep, "Are you sure you want to delete this rule step?"));

				return commands.ToArray();
			}
		}

		/// <summary>
		/// Clears the anchor, verb and value flags but keeps the step selected. EditableItem then
		/// falls through to the override token if that is selected, otherwise to the step itself.
		/// </summary>
		private void UnselectRuleStep()
		{
			IsAnchorSelected = false;
			IsVerbSelected = false;
			IsValueSelected = false;
			OnPropertyChanged("EditableItem");
		}

		#endregion

        #region public bool HasOverrideValueInfo

        public bool HasOverrideValueInfo
        {
            get
            {
                // Both override properties read the rule-result fields of DisplayData and are
                // false when DisplayData is null; CanOverrideValueInfo decides whether
                // OverrideClicked selects the override.
                return DisplayData != null && DisplayData.HasRuleResultInfo;
            }
        }

        #endregion

        #region public bool CanOverrideValueInfo

        public bool CanOverrideValueInfo
        {
            get
            {
                return DisplayData != null && DisplayData.CanSetRuleResultInfo;
            }
        }

        #endregion

        #region public string OverrideValueInfo

        public string OverrideValueInfo
        {
			get
			{
				return DisplayData == null ? String.Empty : DisplayData.RuleResultInfo;
			}
		}

		#endregion	
		
		/// <summary>
		/// Returns null, so the editor is not tied to any element.
		/// </summary>
		public UIElement StickToTarget
		{
			get 
			{
				return null;
			}
		}

		#region IEditableRuleItem Members

		public UIElement CreateEditor()
		{
			// The editor for the whole step, used when EditableItem returns the model itself;
			// DisposeEditor disposes only a RuleStepEditPanel.
			return new RuleStepEditPanel(this);
		}

		public void DisposeEditor(UIElement rawEditor)
		{
			RuleStepEditPanel ret = rawEditor as RuleStepEditPanel;
			if (ret != null)
				ret.Dispose();
		}

		#endregion
	}
}
