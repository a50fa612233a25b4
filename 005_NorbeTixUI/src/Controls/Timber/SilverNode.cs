/*
 * Shows one ISilverNodeModel as a templated tree node and passes its mouse gestures (drag, click,
 * select, expand toggle, context actions) to the owning SilverTree. The constructor links the
 * model to this view and its parent, listens weakly to the model's property changes and picks a
 * style. OnApplyTemplate then re-hooks handlers on the named template parts and hands the model's
 * children to a SilverNodeContainer presenter, whose Nodes are the child views. The expanded,
 * selected and hovered fields feed UpdateVisualState. Line lengths and sibling flags are
 * recomputed on size changes and when the sibling collection changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Tree;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Controls.Timber
{
    /// <summary>
    /// OnApplyTemplate looks up each named part and checks every lookup for null, so a template may
    /// leave any of them out; a missing Presenter is replaced by a new container.
    /// </summary>
    [TemplatePart( Name = "Expander", Type=typeof(SilverCollapser) )]
    [TemplatePart( Name = "ActionsButton", Type = typeof(ButtonBase) )]
	[TemplatePart( Name = "Presenter", Type = typeof(SilverNodeContainer) )]
    [TemplatePart( Name = "ExpandToggler", Type = typeof(FrameworkElement) )]
	[TemplatePart( Name = "Selector", Type = typeof(FrameworkElement) )]
	[TemplatePart( Name = "VerticalLine", Type = typeof(Line) )]
	[TemplatePart( Name = "HorizontalLine", Type = typeof(Line) )]
	[TemplateVisualState( Name = "Hovered", GroupName = "Selection" )]
	[TemplateVisualState( Name = "Normal", GroupName = "Selection" )]
	[TemplateVisualState( Name = "Selected", GroupName = "Selection" )]
	[TemplateVisualState( Name = "Expanded", GroupName = "Expansion" )]
	[TemplateVisualState( Name = "Collapsed", GroupName = "Expansion" )]
	public sealed class SilverNode : ContentControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised (with true) when the node leaves its tree for good: its model node was removed,
		/// or the nodes above it were disposed.
		/// </summary>
		public event System.Action<SilverNode, bool> Disposing;

		/// <summary>
		/// Tells the Disposing handlers, then disposes the child nodes.
		/// </summary>
		public void Dispose()
		{
			// Handlers receive true as the second argument and run before the presenter disposes
			// the child nodes.
			if ( this.Disposing != null )
				this.Disposing( this, true );
			// The presenter is null until OnApplyTemplate runs, so a node whose template was never
			// applied only raises the event.
			if ( presenter != null )
				presenter.Dispose();
		}

		/// <summary>
		/// Set once in the constructor and also stored in NodeData so that bindings can reach the
		/// model.
		/// </summary>
		private ISilverNodeModel node;
		/// <summary>
		/// Null for a root node; Level, IsFirstLevel and Tree all walk up this chain.
		/// </summary>
		private SilverNode parentNode;
		/// <summary>
		/// Only a root gets a tree through the constructor; other nodes resolve it through the Tree
		/// property.
		/// </summary>
		private SilverTree parentTree;

	    public object NodeData
	    {
	        get { return GetValue(NodeDataProperty); }
	        set { SetValue(NodeDataProperty, value); }
	    }

        /// <summary>
        /// Registered without metadata, so its default is null until the constructor assigns the
        /// model.
        /// </summary>
        public static DependencyProperty NodeDataProperty = DependencyProperty.Register("NodeData", typeof(object), typeof(SilverNode), null);

		/// <summary>
		/// The template parts are cached so that OnApplyTemplate can detach handlers from the old
		/// parts when a new template replaces them.
		/// </summary>
		private SilverCollapser expander;
		private FrameworkElement selector;
		private FrameworkElement expandToggler;
		private Line verticalLine;
		private Line leafVerticalLine;
		private Line horizontalLine;
		private SilverNodeContainer presenter;
		private ButtonBase btnShowActions;

		/// <summary>
		/// These hold the last state names sent to VisualStateManager. OnApplyTemplate resets them
		/// to empty, so a fresh template receives both states.
		/// </summary>
		private string lastExpansionState;
		private string lastSelectionState;
		private bool expanded = false;
		private bool selected = false;
		private bool hovered = false;

		/// <summary>
		/// The model holds the listener's OnEvent rather than this node, and the listener forwards
		/// each event to OnNodeModelPropertyChanged.
		/// </summary>
		private WeakEventListener<SilverNode, Object, PropertyChangedEventArgs> weakPropertyChanged;

		/// <summary>
		/// The internal overloads pass either a parent node (child) or a tree (root), never both.
		/// </summary>
		private SilverNode( ISilverNodeModel node, SilverNode parentNode, SilverTree parentTree )
        {
            expanded = selected = false;

			this.parentNode = parentNode;
			this.parentTree = parentTree;
            NodeData = this.node = node;

			// UI-aware models get a reference back to this view.
			if ( this.node is ISilverUINodeModel )
				( (ISilverUINodeModel)this.node ).SetView( this );

	        // Mirrors the view hierarchy into the model: the model's ParentNode is the parent
	        // view's model, or null for a root.
	        this.node.ParentNode = parentNode == null ? null : parentNode.node;

            if ( this.node is INotifyPropertyChanged ) {
                weakPropertyChanged = new WeakEventListener<SilverNode, object, PropertyChangedEventArgs>( this );
				weakPropertyChanged.OnEventAction = ( instance, source, eventArgs ) => instance.OnNodeModelPropertyChanged( source, eventArgs );
                INotifyPropertyChanged notifyingModel = (INotifyPropertyChanged)this.node;
                // The detach action captures the model, so the listener can unsubscribe itself
                // from that model later.
                weakPropertyChanged.OnDetachAction = weakEventListener => notifyingModel.PropertyChanged -= weakEventListener.OnEvent;
                notifyingModel.PropertyChanged += weakPropertyChanged.OnEvent;
            }

			IsTabStop = false;

			// The style is chosen before any template exists. For a child node, Tree already works
			// at this point because it resolves through parentNode.
			UpdateStyle();

			// At this point there is no presenter or expander yet, so only the flag and visual
			// state change. OnApplyTemplate later pushes the flag into both.
			if ( Tree != null && Tree.AutoExpandNewNodes )
				Expanded = true;

			// The vertical line's end point comes from RenderSize.Height, so every resize
			// recomputes it.
			SizeChanged += delegate( object s, SizeChangedEventArgs a ) 
			{
				UpdateLines();
			};
		}

		/// <summary>
		/// Any of the four style properties re-runs style resolution. HasActions is re-raised as
		/// this view's own property, and other names are ignored.
		/// </summary>
		void OnNodeModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( e.PropertyName == "Style" || e.PropertyName == "StyleThemeKey"
				|| e.PropertyName == "LeafStyle" || e.PropertyName == "LeafStyleThemeKey" )
				UpdateStyle();
			else if ( e.PropertyName == "HasActions" )
				OnPropertyChanged( "HasActions" );
		}

		/// <summary>
		/// Constructor for a child node; its Tree comes from the parent.
		/// </summary>
		internal SilverNode( ISilverNodeModel node, SilverNode parentNode )
			: this( node, parentNode, null )
		{ }
		/// <summary>
		/// Constructor for a root node, which is bound directly to the tree.
		/// </summary>
		internal SilverNode( ISilverNodeModel node, SilverTree parentTree )
			: this( node, null, parentTree )
		{ }

        /// <summary>
        /// Registered with null metadata, so there is no default value and no change callback.
        /// </summary>
        public static readonly DependencyProperty ExpanderStyleProperty =
            DependencyProperty.Register("ExpanderStyle",
                                        typeof(Style),
                                        typeof(SilverNode),
                                        null);
        public Style ExpanderStyle
        {
            get { return (Style)GetValue(ExpanderStyleProperty); }
            set { SetValue(ExpanderStyleProperty, value); }
        }

        /// <summary>
        /// HasExpandedImage checks this only when the model has no ImageURI of its own.
        /// </summary>
        public static readonly DependencyProperty ExpandedImageSourceProperty =
            DependencyProperty.Register("ExpandedImageSource",
                                        typeof(string),
                                        typeof(SilverNode),
                                        null);
        public string ExpandedImageSource
        {
            get { return (string)GetValue(ExpandedImageSourceProperty); }
            set { SetValue(ExpandedImageSourceProperty, value); }
        }

        /// <summary>
        /// HasCollapsedImage checks this only when the model has no ImageURI of its own.
        /// </summary>
        public static readonly DependencyProperty CollapsedImageSourceProperty =
            DependencyProperty.Register("CollapsedImageSource",
                                        typeof(string),
                                        typeof(SilverNode),
                                        null);
        public string CollapsedImageSource
        {
            get { return (string)GetValue(CollapsedImageSourceProperty); }
            set { SetValue(CollapsedImageSourceProperty, value); }
        }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

            // Each name in TemplateChildren maps to its part or to null when the template lacks
            // it; a repeated name just overwrites the same key.
            if (node is ISilverNodeModelWithProcessOfTemplate )
            {
                ISilverNodeModelWithProcessOfTemplate curNode = node as ISilverNodeModelWithProcessOfTemplate;
                Dictionary<string, DependencyObject> templateChildren = new Dictionary<string, DependencyObject>();
                if (curNode.TemplateChildren != null)
                    curNode.TemplateChildren.ToList().ForEach(child => templateChildren[child] = GetTemplateChild(child) );

                curNode.ProcessTemplate(templateChildren);
            }

			// For each part, handlers move from the old instance to the new one only when the
			// instance changed, so reapplying the same template does not subscribe twice.
			FrameworkElement newExpandToggler = GetTemplateChild( "ExpandToggler" ) as FrameworkElement;
			if ( newExpandToggler != expandToggler ) 
			{
				if ( expandToggler != null ) 
				{
					expandToggler.MouseLeftButtonDown -= OnExpanderMouseDown;
					expandToggler.MouseLeftButtonUp -= OnExpanderMouseUp;
				}

				expandToggler = newExpandToggler;

				if ( expandToggler != null ) 
				{
					expandToggler.MouseLeftButtonDown += OnExpanderMouseDown;
					expandToggler.MouseLeftButtonUp += OnExpanderMouseUp;
				}
			}

			// The selector carries hover, drag, click and the right-click context menu.
			FrameworkElement newSelector = GetTemplateChild( "Selector" ) as FrameworkElement;
			if ( newSelector != selector ) 
			{
				if ( selector != null ) 
				{
					selector.MouseEnter -= OnSelectorMouseEnter;
					selector.MouseLeftButtonDown -= OnSelectorMouseDown;
					selector.MouseMove -= OnSelectorMouseMove;
					selector.MouseLeftButtonUp -= OnSelectorMouseUp;
					selector.MouseLeave -= OnSelectorMouseLeave;
					selector.MouseRightButtonUp -= OnselectorMouseRightButtonUp;

				}
				
				selector = newSelector;
				
				if ( selector != null ) 
				{
					selector.MouseEnter += OnSelectorMouseEnter;
					selector.MouseLeftButtonDown += OnSelectorMouseDown;
					selector.MouseMove += OnSelectorMouseMove;
					selector.MouseLeftButtonUp += OnSelectorMouseUp;
					selector.MouseLeave += OnSelectorMouseLeave;
					selector.MouseRightButtonUp += OnselectorMouseRightButtonUp;
				}
			}

			var newExpander = GetTemplateChild( "Expander" ) as SilverCollapser;
			if ( newExpander != expander ) 
			{
				if ( expander != null ) 
				{
					expander.Expanded -= OnExpanderExpanded;
					expander.Collapsed -= OnExpanderCollapsed;
				}

				expander = newExpander;

				if ( expander != null ) 
				{
					// The expander is synced to the current flag before its Expanded and Collapsed
					// events are hooked up.
					expander.IsExpanded = expanded;
					expander.Expanded += OnExpanderExpanded;
					expander.Collapsed += OnExpanderCollapsed;
				}
			}

			// The lines have no handlers, so they are simply looked up again.
			verticalLine = GetTemplateChild( "VerticalLine" ) as Line;
			leafVerticalLine = GetTemplateChild( "VerticalLeafLine" ) as Line;
			horizontalLine = GetTemplateChild( "HorizontalLine" ) as Line;

			UpdateLines();

			var newPresenter = GetTemplateChild( "Presenter" ) as SilverNodeContainer;
            // Without a Presenter part, every template application creates a new container. It
            // never equals the old one, so the old container is disposed and replaced each time.
            if ( newPresenter == null )
            {
                newPresenter = new SilverNodeContainer();
            }


			if ( newPresenter != presenter ) 
			{
				if ( presenter != null ) 
				{
					presenter.PropertyChanged -= OnPresenterPropertyChanged;
					presenter.Dispose();
				}

				presenter = newPresenter;

				if ( presenter != null ) 
				{
					// An already expanded node tells the presenter it is expanded before giving it
					// the children.
					if ( expanded )
						presenter.Expanded();
					presenter.Initialize( node.Children, this );
					presenter.PropertyChanged += OnPresenterPropertyChanged;
				}
			}

			var newBtnShowActions = GetTemplateChild( "ActionsButton" ) as ButtonBase;
			if ( newBtnShowActions != btnShowActions ) 
			{
				if ( btnShowActions != null ) 
				{
					btnShowActions.Click -= OnShowActionsButtonClick;
					btnShowActions.MouseRightButtonUp -= OnselectorMouseRightButtonUp;
				}

				btnShowActions = newBtnShowActions;

				if ( btnShowActions != null ) 
				{
					btnShowActions.Click += OnShowActionsButtonClick;
					btnShowActions.MouseRightButtonUp += OnselectorMouseRightButtonUp;
				}
			}

			// Empty strings never match a state name, so UpdateVisualState sends both groups to
			// the new template.
			lastExpansionState = String.Empty;
			lastSelectionState = String.Empty;

			UpdateVisualState();
		}

		void OnSelectorMouseEnter( object sender, MouseEventArgs e )
		{
			Hovered = true;
		}

		void OnSelectorMouseLeave( object sender, MouseEventArgs e )
		{
			Hovered = false;
		}

		void OnPresenterPropertyChanged( object sender, PropertyChangedEventArgs args )
		{
			// A change to the child list can turn a node into a leaf or back, which changes its
			// style choice and its line lengths.
			if ( sender == presenter && args.PropertyName == "Nodes" ) 
			{
				OnPropertyChanged( "IsLeaf" );
				UpdateStyle();
				UpdateLines();
			}
		}

		void UpdateVisualState()
		{
			string expansionState = expanded ? "Expanded" : "Collapsed";
			if ( expansionState != lastExpansionState ) 
			{
				lastExpansionState = expansionState;
				VisualStateManager.GoToState( this, lastExpansionState, true );
			}

			// Selection takes priority over hover: selected=true with hovered=true gives
			// "Selected"; selected=false with hovered=true gives "Hovered".
			string selectionState = selected ? "Selected" : ( hovered ? "Hovered" : "Normal" );
			if ( selectionState != lastSelectionState ) 
			{
				lastSelectionState = selectionState;
				VisualStateManager.GoToState( this, lastSelectionState, true );
			}
		}

		/// <summary>
		/// NB: Use Tree to query the tree instead of cached parentTree. 
		/// The parentTree is only the root's tree instead of any node's.
		/// </summary>
		public SilverTree Tree
		{
			// A root returns its own tree. A child recurses up, so a grandchild asks its parent,
			// which asks the root.
			get { return parentTree == null ? ( parentNode == null ? null : parentNode.Tree ) : parentTree; }
			internal set { parentTree = value; }
		}

		public SilverNode ParentNode
		{
			get { return parentNode; }
			internal set { parentNode = value; }
		}

		public SilverNode[] ChildNodes
		{
			// Returns a new array on each call, and an empty one before a presenter exists.
			get { return presenter == null ? new SilverNode[]{} : presenter.Nodes.ToArray(); }
		}

		private void UpdateLines()
		{
			// With lines off, or with no tree, all three lines are hidden. When lines are on, the
			// horizontal line is left as the template set it.
			if ( Tree == null || !Tree.EnableLines ) 
			{
				if ( verticalLine != null )
					verticalLine.Visibility = Visibility.Collapsed;
                if (leafVerticalLine != null)
                    leafVerticalLine.Visibility = Visibility.Collapsed;
				if ( horizontalLine != null )
					horizontalLine.Visibility = Visibility.Collapsed;
				return;
			}

			double height = RenderSize.Height;

			if ( verticalLine != null ) 
			{
				// The line starts 2 units above the node. The first child at the first level
				// starts at 10 instead.
				verticalLine.Y1 = -2;
				
				if ( IsFirstSibling && IsFirstLevel )
					verticalLine.Y1 = 10;

				// The end is rounded down to even when the height is a whole number: 25 gives 24.
				// A last sibling then halves it to 12, or uses 6 if it is an expanded non-leaf.
				verticalLine.Y2 = height % 2 == 0.0 ? height : height - 1;

				if ( IsLastSibling ) 
				{
                    verticalLine.Y2 = verticalLine.Y2 * 0.5;
					if ( !IsLeaf && Expanded )
						verticalLine.Y2 = 6;
				}

				//adjust line height to avoid negative height when node's height is 0
				if ( verticalLine.Y2 < verticalLine.Y1 )
					verticalLine.Y2 = verticalLine.Y1;


                // The leaf line copies the vertical line's computed ends.
                if (null != leafVerticalLine)
                {
                    leafVerticalLine.Y1 = verticalLine.Y1;
                    leafVerticalLine.Y2 = verticalLine.Y2;
                }
			}
		}

		public bool HasChildren
		{
			// This counts presenter nodes, not model children, so it is false before the template
			// has been applied.
			get { return ChildNodes.Length > 0; }
		}

		public Int32 SiblingIndex
		{
			get 
			{
				// A root reports 0. A node missing from its parent's list gets -1 from IndexOf.
				if ( ParentNode == null || null == ParentNode.ChildNodes )
					return 0;

				// Worked case for a root: SiblingIndex 0 and SiblingsCount 0, so IsFirstSibling is
				// true and IsLastSibling (0 == -1) is false.
				return ParentNode.ChildNodes.ToList().IndexOf( this );
			}
		}

		public Int32 SiblingsCount
		{
			get 
			{
				if ( ParentNode == null || null == ParentNode.ChildNodes )
					return 0;

				return ParentNode.ChildNodes.Length;
			}
		}

		public bool IsSelectable
		{
			get { return node.IsSelectable; }
		}


		/// <summary>
		/// Set on a left press over the selector and cleared on release; while it is set, every
		/// move is reported to the tree as a drag.
		/// </summary>
		private Point? mouseDownLocation;

		private void OnSelectorMouseDown( object sender, MouseButtonEventArgs e )
		{
			( (FrameworkElement)sender ).CaptureMouse();
			mouseDownLocation = e.GetPosition( this );
		}

		private void OnSelectorMouseMove( object sender, MouseEventArgs e )
		{
			if ( !mouseDownLocation.HasValue )
				return;

			InvokeDrag( mouseDownLocation.Value, e.GetPosition( this ) );
		}

		private void OnSelectorMouseUp( object sender, MouseButtonEventArgs e )
		{
			( (FrameworkElement)sender ).ReleaseMouseCapture();

			if ( !mouseDownLocation.HasValue )
				return;

			// The drag end is reported before any click handling, with the pointer position at
			// release.
			InvokeDragEnd( mouseDownLocation.Value, e.GetPosition( this ) );

			Point mousePosition = e.GetPosition( this );
			// The release counts as a click only inside the node: X in [0, ActualWidth) and Y in
			// [0, ActualHeight].
			if ( mousePosition.X >= 0 && mousePosition.Y >= 0
				&& mousePosition.X < ActualWidth && mousePosition.Y <= ActualHeight ) 
			{
				// When the template has an ExpandToggler, a click on the selector toggles
				// expansion instead of selecting.
				if ( expandToggler != null ) 
				{
					Expanded = !Expanded;
				}
				else 
				{
					// A click on the selected node skips reselection but still reports the click
					// to the tree.
					if ( Tree.SelectedNode != this )
						InvokeSelectNode();
					InvokeClick();
				}
			}

			mouseDownLocation = null;
		}

		private void InvokeDrag( Point start, Point current )
		{
			// Each Invoke helper does nothing when the node is not attached to a tree.
			SilverTree tree = Tree;
			if ( tree == null )
				return;

			tree.NodeDrag( this, start, current );
		}

		private void InvokeDragEnd( Point start, Point current )
		{
			SilverTree tree = Tree;
			if ( tree == null )
				return;

			tree.NodeDragEnd( this, start, current );
		}

		private void InvokeSelectNode()
		{
			SilverTree tree = Tree;
			if ( tree == null )
				return;

			tree.SelectNode( this );
		}

		private void InvokeClick()
		{
			SilverTree tree = Tree;
			if ( tree == null )
				return;

			tree.OnNodeClicked( this );
		}

		private void OnselectorMouseRightButtonUp( object sender, MouseButtonEventArgs e )
		{
			// Actions open only for a selected node. The event is marked handled either way, on
			// both the selector and the actions button.
			if ( Selected )
				ShowNodeActions();
			e.Handled = true;
		}

		/// <summary>
		/// The expander toggles only when the GlobalPoint made from the release equals the one made
		/// from the press.
		/// </summary>
		private GlobalPoint expanderMouseDownLocation = null;

		private void OnExpanderMouseDown( object sender, MouseButtonEventArgs e )
		{
			expanderMouseDownLocation = (GlobalPoint)e;
			( (UIElement)( e.OriginalSource ) ).CaptureMouse();
		}

		private void OnExpanderMouseUp( object sender, MouseButtonEventArgs e )
		{
			if ( expanderMouseDownLocation != null && expanderMouseDownLocation.Equals( (GlobalPoint)e ) )
				Expanded = !Expanded;

			expanderMouseDownLocation = null;
			( (UIElement)( e.OriginalSource ) ).ReleaseMouseCapture();
		}


		/// <summary>
		/// Set to this node's origin as a GlobalPoint on expand and cleared on collapse.
		/// </summary>
		GlobalPoint point;
        private void OnExpanderCollapsed( object sender, EventArgs e )
		{
			// The setter's equality check ends the loop: if Collapse() fires this event again, the
			// flag already matches and the setter returns.
			Expanded = false;	

			if (point != null)
			{
				point = null;
			}
		}

        private void OnExpanderExpanded( object sender, EventArgs e )
		{
			Expanded = true;

			point = new GlobalPoint(this, new Point(0, 0));
		}



		private bool isExpanding;
		/// <summary>
		/// A notifying flag only; this class never sets it itself.
		/// </summary>
		public bool IsExpanding
		{
			get { return isExpanding; }
			set
			{
				if ( isExpanding == value )
					return;

				isExpanding = value;

				OnPropertyChanged( "IsExpanding" );
			}
		}

		public bool Expanded
		{
			get { return expanded; }
			set
			{
				if ( expanded == value )
					return;

				expanded = value;

				// The presenter hears only about expansion, not collapse; the expander and visual
				// state follow both.
				if ( presenter != null && expanded )
					presenter.Expanded();
				if ( expander != null ) 
				{
					if ( expanded )
						expander.Expand();
					else
						expander.Collapse();
				}

				UpdateVisualState();
			}
		}

		public bool Selected
		{
			get { return selected; }
			set
			{
				if ( selected == value )
					return;

				selected = value;

				// A change is pushed to the tree's selection before the visuals update. No
				// PropertyChanged is raised for it.
				if ( Tree != null ) 
				{
					if ( selected )
					{
						Tree.SelectNode(this);
					}
					else
					{
						Tree.UnselectNode(this);
					}
				}

				UpdateVisualState();
			}
		}

		internal void UnselectNode()
		{
			// Writes the fields directly, bypassing the Selected setter so the tree is not called
			// back, and also clears hover without notifying.
			selected = hovered = false;
			UpdateVisualState();
		}


		internal bool Hovered
		{
			get { return hovered; }
			set
			{
				if ( hovered == value )
					return;

				hovered = value;

				OnPropertyChanged( "Hovered" );

				UpdateVisualState();
			}
		}

		public bool IsLeaf
		{
			get 
			{
				if ( node == null )
					throw new InvalidOperationException( "Invalid node model." );

				// Null children count as a leaf. An async child model that is not initialized yet
				// counts as a non-leaf.
				if ( node.Children == null ) return true;

				if ( node.Children is ISilverTreeAsyncModel ) 
				{
					if ( !( (ISilverTreeAsyncModel)node.Children ).IsInitialized ) return false;
				}

				ISilverNodeModel[] children = node.Children.Nodes;
				return children == null || children.Length == 0;
			}
		}

		internal void UpdateStyle()
		{
			if ( node == null ) 
				return;

			bool isLeaf = IsLeaf;

			// A leaf prefers LeafStyle and falls back to Style. A non-leaf uses Style only.
			Style style = isLeaf ? node.LeafStyle : null;
			if ( style == null )
				style = node.Style;

			if ( style != null ) 
			{
				if ( style != Style ) 
				{
					// An explicit style clears the template key, then gets applied, and
					// ApplyTemplate re-wires the parts at once.
					ThemeManager.SetTemplateKey( this, String.Empty );
					Style = style;

					ApplyTemplate();
				}
			}
			else 
			{
				// Theme key order for a leaf: LeafStyleThemeKey, then StyleThemeKey, then the
				// tree's DefaultLeafNodeStyleKey, then DefaultNodeStyleKey. A root uses
				// RootNodeStyleKey in place of the leaf or node default.
				string themeKey = isLeaf ? node.LeafStyleThemeKey : String.Empty;
				if ( String.IsNullOrEmpty( themeKey ) )
					themeKey = node.StyleThemeKey;

				if ( String.IsNullOrEmpty( themeKey ) && Tree != null ) 
				{
					themeKey = parentNode == null ? Tree.RootNodeStyleKey : ( isLeaf ? Tree.DefaultLeafNodeStyleKey : Tree.DefaultNodeStyleKey );
					if ( String.IsNullOrEmpty( themeKey ) )
						themeKey = Tree.DefaultNodeStyleKey;
				}

				// Null becomes empty so the comparison with the current key is consistent and no
				// needless re-template happens.
				themeKey = String.IsNullOrEmpty( themeKey ) ? String.Empty : themeKey;

				if ( ThemeManager.GetStyleKey( this ) != themeKey ) 
				{
					ThemeManager.SetStyleKey( this, themeKey );
					ApplyTemplate();
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged( string propertyName )
		{
			if ( PropertyChanged != null )
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
		}

		public Int32 Level
		{
			get
			{
				// Counted by walking up the parents: a root is 0, its child 1, a grandchild 2.
				if ( parentNode == null )
					return 0;

				return parentNode.Level + 1;
			}
		}

		public bool IsLevelOdd
		{
			// Level 3 gives true here, and IsLevelEven gives false.
			get { return Level % 2 == 1; }
		}

		public bool IsLevelEven
		{
			get { return Level % 2 == 0; }
		}

		public bool HasImage
		{
		    get
		    {
		        return node != null &&
		            !String.IsNullOrEmpty( node.ImageURI );
		    }
		}

        public bool HasCollapsedImage
        {
            get
            {
                // A model image takes precedence; the collapsed or expanded image only counts when
                // HasImage is false.
                return !HasImage && !String.IsNullOrEmpty(CollapsedImageSource);
            }
        }
        public bool HasExpandedImage
        {
            get
            {
                return !HasImage && !String.IsNullOrEmpty(ExpandedImageSource);
            }
        }

		public bool HasNodeIcon
		{
			get
			{
				return node != null &&
					!String.IsNullOrEmpty( node.NodeIconStyleKey );
			}
		}

		public bool HasActions
		{
			// Models without actions support always report false.
			get { return node is ISilverNodeActionModel ? ( (ISilverNodeActionModel)node ).HasActions : false; }
		}

		public bool IsLastSibling
		{
			get { return SiblingIndex == SiblingsCount - 1; }
			// The value is always computed from the sibling position; assigning does nothing.
			set { }
		}

		public bool IsFirstSibling
		{
			get { return SiblingIndex == 0; }
			set { }
		}

		public bool IsInnerSibling
		{
			get { return !IsFirstSibling && !IsLastSibling; }
			set { }
		}

		public bool IsFirstLevel
		{
			// True for a root and for the root's direct children.
			get { return parentNode == null ? true : parentNode.Level == 0; }
		}

		internal void SiblingCollectionChanged()
		{
		    // None of these derived values notify on their own, so a sibling change raises them
		    // all here and redraws the lines.
		    OnPropertyChanged( "SiblingIndex" );
		    OnPropertyChanged( "SiblingsCount" );
		    OnPropertyChanged( "IsLastSibling" );
		    OnPropertyChanged( "IsInnerSibling" );
		    OnPropertyChanged( "IsFirstSibling" );
		    OnPropertyChanged( "HasChildren" );
            OnPropertyChanged("HasCollapsedImage");
            OnPropertyChanged("HasExpandedImage");
			UpdateLines();
		}

		private void OnShowActionsButtonClick( object sender, RoutedEventArgs e )
		{
			ShowNodeActions();
		}

		private void ShowNodeActions()
		{
			// Any open menu is hidden first, even when this node then has nothing to show.
			ContextMenuView.HideMenu();

			var model = node as ISilverNodeActionModel;
			if ( model == null )
				return;

			// A node whose actions need a service call shows a placeholder its loader fills in.
			var asyncModel = model as ISilverNodeActionAsyncModel;
			// An async model with a loader gets a single placeholder item for its loader to fill;
			// otherwise the actions are fetched directly. An empty result shows nothing.
			ContextMenuItem[] items = asyncModel != null && asyncModel.Loader != null
				? new ContextMenuItem[] { new ContextMenuPlaceholderItem( asyncModel.Loader, "loading actions..." ) }
				: model.GetActions();
			if ( items == null || items.Length == 0 )
				return;

			new ContextMenuView( items ) {
				// The menu is anchored to this node at half the selector's height, with a right
				// offset taken from the tree.
				StickTo = GlobalRelativePoint.Create( this, Double.NaN,
				selector.ActualHeight / 2.0, Tree.GetNodeRightOffsetForContextMenu(this), Double.NaN ),
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center,
				HasLeftConnector = true,
				AutoHideMenu = true,
				AutoCloseMenu = true,
				Highlighted = true
			}.Show();
		}
	}
}
