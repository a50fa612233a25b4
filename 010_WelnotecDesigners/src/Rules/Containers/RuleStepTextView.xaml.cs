/*
 * Shows one rule step as a line of text. Its look comes from the style chosen in Initialize, and
 * the template's bg element is the selection target. The debug, Info and sibling properties derive
 * from the model and are re-announced when the model reports a matching property name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Welnotec.Designers.Rules.Models;

namespace Welnotec.Designers.Rules.Containers {
	public sealed class RuleStepTextView : RuleBuilderItem {

		public RuleStepTextView()
			: this(false) {

		}
		
		private bool isSidebarView = false;
		/// <summary>
		/// Creates a rule step as a text view.
		/// </summary>
		/// <param name="sidebarView">True to use the stacked sidebar style</param>
		public RuleStepTextView(bool sidebarView) {
			this.isSidebarView = sidebarView;
		}

		#region IsDebug:
		/// <summary>
		/// Current outranks results: with DebugCurrent and DebugFailure both true, IsCurrentText is
		/// true and IsFailureText is false. IsNormalText is true only when none of the four flags
		/// applies.
		/// </summary>
		public bool IsNormalText{
			get{ return !this.IsCurrentText && !this.IsCurrentPathText && !this.IsSuccessText && !this.IsFailureText; }
		}//IsNormalText
		public bool IsCurrentText{
			get{ return this.Model != null && this.Model.DebugCurrent; }
		}//IsCurrentText
		public bool IsCurrentPathText{
			get{ return this.Model != null && this.Model.DebugCurrentPath; }
		}//IsCurrentPathText
		public bool IsSuccessText{
			get{ return this.Model != null && !this.Model.DebugCurrent && this.Model.DebugSuccess; }
		}//IsSuccessText
		public bool IsFailureText{
			get{ return this.Model != null && !this.Model.DebugCurrent && this.Model.DebugFailure; }
		}//IsFailureText
		#endregion
		
		#region Info:
		public string Info{
			get{ return this.Model == null ? "[no model]" : string.Format("{0} {1} {2}", this.Model.AnchorInfo, this.Model.VerbInfo, this.Model.ValueInfo);}
		}//Info
		#endregion
		
		#region IsSibling:
		public bool IsFirstSibling{
			get{ return this.Model != null && this.Model.ParentGroup != null && this.Model.ParentGroup.IsFirst(this.Model); }
		}//IsFirstSibling
		public bool IsLastSibling{
			get { return this.Model != null && this.Model.ParentGroup != null && this.Model.ParentGroup.IsLast(this.Model); }
		}//IsLastSibling
		#endregion
		#region Base:
		/// <summary>
		/// The checks run as an ordered else-if chain. A name starting with Debug never also raises
		/// Info, even if it ends with Info, and only the exact name Siblings refreshes the sibling
		/// flags.
		/// </summary>
		protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e){
			base.OnModelPropertyChanged(sender, e);
			if (!string.IsNullOrWhiteSpace(e.PropertyName) && e.PropertyName.StartsWith("Debug")){
				this.OnPropertyChanged("IsNormalText");
				this.OnPropertyChanged("IsCurrentText");
				this.OnPropertyChanged("IsCurrentPathText");
				this.OnPropertyChanged("IsSuccessText");
				this.OnPropertyChanged("IsFailureText");
			} else if (!string.IsNullOrWhiteSpace(e.PropertyName) && e.PropertyName.EndsWith("Info")){
				this.OnPropertyChanged("Info");
			}else if (e.PropertyName == "Siblings"){
				this.OnPropertyChanged("IsFirstSibling");
				this.OnPropertyChanged("IsLastSibling");
			}
		}//OnModelPropertyChanged

		public override void Initialize(IRuleItem model){
			// The sidebar style outranks debug mode. Otherwise a null model, or one not in debug
			// mode, gets the normal text style.
			base.Style = this.isSidebarView ? RuleStyles.Text_RuleItem_Stacked_Style : (model != null && model.IsInDebugMode) ? RuleStyles.Text_RuleItem_DebugStyle : RuleStyles.Text_RuleItem_Style;
			base.Initialize(model);
			base.ApplyTemplate();
		}//Initialize

		private UIElement selectionTarget = null;
		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			// GetTemplateChild returns null when the template has no bg element, which leaves
			// SelectionTarget null. Initialize calls ApplyTemplate, so this runs once the chosen
			// template is in place.
			this.selectionTarget = this.GetTemplateChild("bg") as UIElement;
		}//OnApplyTemplate

		public override UIElement SelectionTarget {
			get { return this.selectionTarget; }
		}//SelectionTarget
		#endregion
	}//RuleStepTextView
}//Namespace
