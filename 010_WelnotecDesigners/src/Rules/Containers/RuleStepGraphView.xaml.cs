/*
 * Shows one rule step as a graph node whose look is driven by bindable booleans derived from the
 * step's model and its place in a sequence. IsFirst, IsLast and IsContainedInList are set from
 * outside, the sibling flags ask the model's parent group, and the debug flags combine the model's
 * Debug values. When the model reports a property whose name starts with Debug, every derived
 * debug flag is re-announced together. Initialize picks the debug or normal style from the model
 * before base initialization, then applies the template immediately.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Welnotec.Designers.Rules.Models;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using Color = System.Windows.Media.Color;


namespace Welnotec.Designers.Rules.Containers{
	public partial class RuleStepGraphView : RuleBuilderItem{
		#region positioning:
		private bool isFirst = false;
		public bool IsFirst{
			get{ return this.isFirst; }
			set{
				if (this.isFirst == value) return;
				this.isFirst = value;
				this.OnPropertyChanged("IsFirst");
				this.OnPropertyChanged("IsCurrentPathFirst");
			}
		}//IsFirst

		private bool isLast = false;
		public bool IsLast{
			get{ return this.isLast; }
			set{
				if (this.isLast == value) return;
				this.isLast = value;
				this.OnPropertyChanged("IsLast");
			}
		}//IsLast

		/// <summary>
		/// True when the step stands in a list of steps side by side (AllRuleGraphListContainer)
		/// rather than in a vertical group.
		/// </summary>
		private bool isContainedInList = false;
		public bool IsContainedInList{
			get{ return this.isContainedInList; }
			set{
				if (this.isContainedInList == value) return;
				this.isContainedInList = value;
				this.OnPropertyChanged("IsContainedInList");
			}
		}//IsContainedInList
		
		public bool IsNotLastAndHasCurrentPathConnector{
			get{ return this.HasCurrentPathConnector && !this.IsLast;}
		}
		#endregion
			
		#region Grouping:
		/// <summary>
		/// False when there is no model or the model has no parent group, so an ungrouped step
		/// counts as neither first nor last sibling.
		/// </summary>
		public bool IsFirstSibling{
			get { return this.Model != null && this.Model.ParentGroup != null && this.Model.ParentGroup.IsFirst(this.Model); }
		}//IsFirstSibling
		public bool IsLastSibling{
			get { return this.Model != null && this.Model.ParentGroup != null && this.Model.ParentGroup.IsLast(this.Model); }
		}//IsLastSibling

		private bool hasFrontLabel = false;
		public bool HasFrontLabel{
			get{ return hasFrontLabel; }
			set{
				if (this.hasFrontLabel == value) return;
				this.hasFrontLabel = value;
				this.OnPropertyChanged("HasFrontLabel");
			}
		}//HasFrontLabel
		#endregion
		
		#region Debugging:
		/// <summary>
		/// These read Model without a null check, so they hold only after Initialize has supplied a
		/// model. Failure outranks current: DebugCurrent and DebugFailure both true give
		/// HasExecutionFailedBackground, not HasCurrentBackground.
		/// </summary>
		public bool HasNormalBackground{
			get{ return !this.Model.DebugCurrent && !this.Model.DebugFailure && !this.Model.DebugSuccess;}
		}//HasNormalBackground
		public bool HasCurrentBackground{
			get{ return this.Model.DebugCurrent && !this.Model.DebugFailure; }
		}//HasCurrentBackground
		/// <summary>
		/// A completed, successful step gets the same background as a step on the current path.
		/// </summary>
		public bool HasCurrentPathBackground{
			get{ return this.Model.DebugCurrentPath || (this.Model.DebugCompleted && this.Model.DebugSuccess); }
		}//HasCurrentPathBackground
		public bool HasExecutionFailedBackground{
			get{ return (this.Model.DebugCompleted && this.Model.DebugFailure) || (this.Model.DebugCurrent && this.Model.DebugFailure); }
		}//HasExecutionFailedBackground
		
		
		public bool HasCurrentPathConnector{
			get{ return (this.Model.DebugCurrent || this.Model.DebugCurrentPath) && !this.IsFirst; }
		}//HasCurrentPathConnector
		/// <summary>
		/// True for a step that carries a success or failure result but is not completed, not
		/// current and not on the current path.
		/// </summary>
		public bool WasExecuted{
			get{ return !this.Model.DebugCompleted && !this.Model.DebugCurrent && !this.Model.DebugCurrentPath && (this.Model.DebugFailure || this.Model.DebugSuccess); }
		}//WasExecuted
		
		/// <summary>
		/// Each result flag is split by IsTextHighlighted, so a failed step on a highlighted
		/// background gets IsHighlightedFailure instead of IsFailure.
		/// </summary>
		public bool IsFailure{
			get{ return !this.IsTextHighlighted && this.Model.DebugFailure; }
		}//IsFailure
		public bool IsHighlightedFailure{
			get{ return this.IsTextHighlighted && this.Model.DebugFailure;}
		}//IsHighlightedFailure
		public bool IsSuccess{
			get{ return !this.IsTextHighlighted && this.Model.DebugSuccess;}
		}//IsSuccess
		public bool IsHighlightedSuccess{
			get{ return this.IsTextHighlighted && this.Model.DebugSuccess;}
		}//IsHighlightedSuccess
		
		public bool IsTextHighlighted{
			get{ return this.HasCurrentBackground || this.HasCurrentPathBackground || this.HasExecutionFailedBackground;}
		}//IsTextHighlighted
		#endregion
		
		public RuleStepGraphView(){}//RuleStepGraphView

		/// <summary>
		/// All three stick targets resolve to the same layoutRoot element.
		/// </summary>
		protected override UIElement AnchorStickTarget{
			get{ return this.layoutRoot; }
		}//AnchorStickTarget

		protected override UIElement VerbStickTarget{
			get{ return this.layoutRoot; }
		}//VerbStickTarget

		protected override UIElement ValueStickTarget{
			get{ return this.layoutRoot; }
		}//ValueStickTarget

		protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);
			// Every debug flag is raised at once because each combines several Debug values, and
			// raising only the changed name would leave the others stale.
			if(!string.IsNullOrWhiteSpace(e.PropertyName) && e.PropertyName.StartsWith("Debug")) {
				this.OnPropertyChanged("HasNormalBackground");
				this.OnPropertyChanged("HasCurrentBackground");
				this.OnPropertyChanged("HasCurrentPathBackground");
				this.OnPropertyChanged("HasExecutionFailedBackground");
				this.OnPropertyChanged("HasCurrentPathConnector");
				this.OnPropertyChanged("IsTextHighlighted");
				this.OnPropertyChanged("WasExecuted");
				this.OnPropertyChanged("IsFailure");
				this.OnPropertyChanged("IsHighlightedFailure");
				this.OnPropertyChanged("IsSuccess");
				this.OnPropertyChanged("IsHighlightedSuccess");
				this.OnPropertyChanged("IsNotLastAndHasCurrentPathConnector");
			}
		}
		public override void Initialize(IRuleItem model) {
			// The style is set before base.Initialize and ApplyTemplate, so the template built
			// right away already matches debug or normal mode. The model is dereferenced here, so
			// a null model is not accepted.
			base.Style = model.IsInDebugMode ? RuleStyles.Graph_RuleItem_DebugStyle : RuleStyles.Graph_RuleItem_Style;
            base.Initialize(model);
			base.ApplyTemplate();
		}
	}//RuleStepGraphView
}//Namespace
