/*
 * Draws and maintains one Arrow per linked mapping category node, connecting it to the data-tree
 * node its data path resolves to, and turns mouse input on those arrows into drag starts and
 * context menus. Each node is held as a triple of category node, data path and arrow. Initialize
 * hooks both trees' layout events so that OnMappingLinkViewLayoutUpdated recomputes every arrow's
 * four points whenever either tree moves, collapses or resizes. CategoryNodeChanged and UpdateLink
 * create or remove arrows as links change. After each layout pass, data-tree nodes are flagged as
 * linked or as having linked children.
 */
namespace Welnotec.Designers.Common.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
	using System.Windows.Media;

	using DecisionsFramework.Utilities;
	using DecisionsFramework.SL;
	using NorbeTix.UI.Controls;
	using NorbeTix.UI.Controls.Timber;
	using NorbeTix.UI.Providers;
	using NorbeTix.UI;
	using NorbeTix.UI.Themes;
	using NorbeTix.UI.Tree;
    using NorbeTix.UI.Actions;

    using Welnotec.Designers.Common.Mapping.Models;

    public sealed class MappingLinkView : Panel, IMappingView, IDisposable
    {
        /// <summary>
        /// Sideways shift that NormalizePoint applies to an arrow end it clamps to the panel's top
        /// or bottom edge. Callers pass it with a sign, and NormalizePoint flips that sign again
        /// when the data tree is on the right.
        /// </summary>
        private const double OVERFLOW_OFFSET = 30d;

		private IMappingContext context = null;
        private SilverTree dataTree = null;
        private SilverTree mappingTree = null;
        /// <summary>
        /// Chooses which side the data end of each arrow is anchored on and the order in which the
        /// four arrow points are filled.
        /// </summary>
        private bool dataTreeOnLeft = false;

		/// <summary>
		/// First is the category node, Second its data path (empty on registration, null when the
		/// node is not linkable), and Third its arrow, which stays null while the node is unlinked.
		/// </summary>
		private StorageList<MappingCategoryNode, String, Arrow> nodes = null;
        
		/// <summary>
		/// Set by OnMouseDown and cleared by OnMouseMove once a drag starts, or by OnMouseUp; a
		/// non-null value means a press on an arrow has not yet moved.
		/// </summary>
		private MappingCategoryNode mouseDownNode = null;
        private GlobalPoint mouseDownNodeLocation = null;
        /// <summary>
        /// Refilled each time a menu is built, so it only ever holds the converter types of the
        /// node whose menu was opened last.
        /// </summary>
        private String[] converterMappingTypes = null;

        public MappingLinkView()
        {
            // Only move and release are attached here; OnMouseDown is internal and is not attached
            // by this class.
            this.MouseMove += OnMouseMove;
            this.MouseLeftButtonUp += OnMouseUp;

            this.nodes = new StorageList<MappingCategoryNode, String, Arrow>();
        }

        /// <summary>
        /// Raised once per press, with the pressed arrow's category node and the mouse event, when
        /// the pointer moves after pressing on an arrow.
        /// </summary>
        internal event Action<MappingCategoryNode, GlobalPoint> ArrowDragStart;

        /// <summary>
        /// Hit-tests every arrow's polyline with a 5-pixel tolerance and remembers the first
        /// arrow's node. The press location is stored even when no arrow was hit.
        /// </summary>
        internal void OnMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (this.nodes == null)
                return;

            Point point = e.GetPosition(this);

            Storage<MappingCategoryNode, String, Arrow> arrow = this.nodes.FirstOrDefault(n => n.Third != null && n.Third.Points.IndexOfSegment(point, 5) > -1);
            this.mouseDownNode = (arrow == null) ? null : arrow.First;
            this.mouseDownNodeLocation = ((GlobalPoint)e).GetPointOnElement(this);
        }

        internal void OnMouseMove(Object sender, MouseEventArgs args)
        {
			if( this.nodes == null )
				return;
			
			if( this.mouseDownNode != null )
			{
				GlobalPoint location = ((GlobalPoint)args).GetPointOnElement( this );
				
				// An unmoved pointer does not start a drag, so a plain click still reaches
				// OnMouseUp and its menu.
				if( location == this.mouseDownNodeLocation )
					return;
				
                if (this.ArrowDragStart != null)
                    this.ArrowDragStart(this.mouseDownNode, args);

				// Clearing the pressed node makes the drag event fire only once per press, and
				// later moves fall through to hover tracking.
				this.mouseDownNode = null;
			}
			else
			{
			    Point point = args.GetPosition(this);
			    // Without a pending press, each arrow's hover state follows whether the pointer
			    // lies within 5 pixels of one of its segments.
			    foreach (Storage<MappingCategoryNode, String, Arrow> node in this.nodes)
			    {
			        if (node.Third == null)
			            continue;

			        if (-1 == node.Third.Points.IndexOfSegment(point, 5))
			            node.Third.IsHovered = false;
			        else
			            node.Third.IsHovered = true;
			    }
			}
        }

        internal void OnMouseUp(Object sender, MouseButtonEventArgs e)
        {
            if (this.nodes == null)
                return;

            // Press state is cleared first, so the next move can never start a drag from this
            // press.
            this.mouseDownNode = null;
            this.mouseDownNodeLocation = null;

            Point point = e.GetPosition(this);
            // Only the first arrow under the pointer gets a menu; overlapping arrows further down
            // the list are ignored.
            foreach (Storage<MappingCategoryNode, String, Arrow> node in this.nodes)
            {
                if (node.Third == null)
                    continue;

                if (-1 == node.Third.Points.IndexOfSegment(point, 5))
                    continue;

                this.ShowContextMenu(node);
                break;
            }
        }

        /// <summary>
        /// Builds a menu with a delete item and, after a separator, one item per converter mapping
        /// type of the node. The arrow stays selected while the menu is visible.
        /// </summary>
        private void ShowContextMenu(Storage<MappingCategoryNode, String, Arrow> node)
        {
            List<ContextMenuItem> items = new List<ContextMenuItem>();

            this.converterMappingTypes = (node.First.MappingTypes ?? new String[0]).
                Where(s => s != null && (s.StartsWith("Select Value+Use Converter:") || s.StartsWith("Change Value+Use Converter:"))).
                ToArray();

			items.Add( new ContextMenuItem( "delete", OnDeleteLinkMenuClick ) { Tag = node.First } );
            
            if (this.converterMappingTypes != null && this.converterMappingTypes.Length > 0)
            {
                items.Add(ContextMenuItem.SeparatorItem);
                foreach (String type in this.converterMappingTypes)
                {
                    String name = type;
                    // The label drops everything up to the first '+', so "Select Value+Use
                    // Converter:X" is shown as "Use Converter:X", while the tag keeps the full
                    // type string for SetMappingType.
                    if (name.Contains('+'))
                    {
                        name = name.Substring(name.IndexOf('+') + 1);
                    }

                    items.Add(new ContextMenuItem(name, OnConverterMenuItemClick)
                    {
                        Tag = new Tuple<String, MappingCategoryNode>(type, node.First)
                    });
                }
            }

            ContextMenuView contextMenu = new ContextMenuView(items);
            // The menu is pinned to the middle of segment 1–2. When points 1 and 2 coincide, as
            // they do for an arrow without a data node on a right-hand data tree, segment 2–3 is
            // used instead.
            contextMenu.StickTo = (node.Third.Points[1] == node.Third.Points[2]) ? new GlobalPoint(node.Third, new Point((node.Third.Points[2].X + node.Third.Points[3].X) / 2, (node.Third.Points[2].Y + node.Third.Points[3].Y) / 2)) : new GlobalPoint(node.Third, new Point((node.Third.Points[1].X + node.Third.Points[2].X) / 2, (node.Third.Points[1].Y + node.Third.Points[2].Y) / 2));
            contextMenu.HorizontalAlignment = HorizontalAlignment.Left;
            contextMenu.VerticalAlignment = VerticalAlignment.Center;
            contextMenu.HasLeftConnector = true;
            contextMenu.AutoHideMenu = contextMenu.AutoCloseMenu = true;

            node.Third.Selected = true;
            // Deselection is tied to the menu hiding, so it also happens when the menu auto-closes
            // without a choice.
            contextMenu.MenuHidden += (s, a) => node.Third.Selected = false;

            contextMenu.Show();
        }

        private void OnConverterMenuItemClick(ContextMenuItem item)
        {
            // Items without a tuple tag, without a node or with a blank type are ignored.
            Tuple<String, MappingCategoryNode> tag = (item == null) ? null : item.Tag as Tuple<String, MappingCategoryNode>;
            if (tag == null || tag.Item2 == null || String.IsNullOrWhiteSpace(tag.Item1))
                return;
            tag.Item2.SetMappingType(tag.Item1);
        }

        private void OnDeleteLinkMenuClick(ContextMenuItem item)
        {
            // Delete resets the node's mapping. The arrow itself is removed by UpdateLink once the
            // node reports that change back through CategoryNodeChanged.
            MappingCategoryNode node = (item == null) ? null : item.Tag as MappingCategoryNode;
            if (node == null)
                return;
            node.ResetMapping();
        }

        /// <summary>
        /// Each tree's LayoutUpdated and root-node SizeChanged handlers move only when that tree
        /// reference changes. The root node is read at swap time, so a root that is still null at
        /// that point is not hooked. Passing nulls, as Dispose does, detaches both trees.
        /// </summary>
        internal void Initialize(IMappingContext context, SilverTree dataTree, SilverTree mappingTree, bool dataTreeOnLeft)
        {
            this.context = context;

            this.dataTreeOnLeft = dataTreeOnLeft;

            if (this.dataTree != dataTree)
            {
                if (this.dataTree != null)
                {
                    this.dataTree.LayoutUpdated -= this.OnMappingLinkViewLayoutUpdated;
                    if (this.dataTree.RootNode != null)
                        this.dataTree.RootNode.SizeChanged -= this.OnMappingLinkViewLayoutUpdated;
                }

                this.dataTree = dataTree;

                if (this.dataTree != null)
                {
                    this.dataTree.LayoutUpdated += this.OnMappingLinkViewLayoutUpdated;
                    if (this.dataTree.RootNode != null)
                        this.dataTree.RootNode.SizeChanged += this.OnMappingLinkViewLayoutUpdated;
                }
            }

            if (this.mappingTree != mappingTree)
            {
                if (this.mappingTree != null)
                {
                    this.mappingTree.LayoutUpdated -= this.OnMappingLinkViewLayoutUpdated;
                    if (this.mappingTree.RootNode != null)
                        this.mappingTree.RootNode.SizeChanged -= this.OnMappingLinkViewLayoutUpdated;
                }

                this.mappingTree = mappingTree;

                if (this.mappingTree != null)
                {
                    this.mappingTree.LayoutUpdated += this.OnMappingLinkViewLayoutUpdated;
                    if (this.mappingTree.RootNode != null)
                        this.mappingTree.RootNode.SizeChanged += this.OnMappingLinkViewLayoutUpdated;
                }
            }
        }

        public String FlowSessionId
        {
            // Reads the context given to Initialize, so this needs a non-null context, which is no
            // longer there after Dispose.
            get { return this.context.SessionId; }
        }

        public String FlowComponentId
        {
            get { return this.context.InitialStepId; }
        }

        /// <summary>
        /// Duplicates are ignored. A new node starts with an empty path and no arrow until
        /// CategoryNodeChanged reports it as linked.
        /// </summary>
        public void RegisterCategoryNode(MappingCategoryNode node)
        {
            if (this.nodes.FirstOrDefault(x => x.First == node) != null)
                return;

            this.nodes.Add(node, String.Empty, null);
        }

        public void UnRegisterCategoryNode(MappingCategoryNode node)
        {
        }

		public void CategoryNodeChanged( MappingCategoryNode node, Boolean isLinkable, String dataPath, Boolean initialLoad )
		{

			// Nodes never registered are ignored.
			Storage<MappingCategoryNode, String, Arrow> storage = this.nodes.FirstOrDefault(x => x.First == node);
			if (storage == null)
				return;
			
			// A non-linkable node keeps a null path, so GetDataDefinitionNode finds nothing and
			// its arrow (if linked) takes the short form with no data end.
			storage.Second = (!isLinkable) ? null : dataPath;
			this.UpdateLink(storage, initialLoad);
		}

        public void DataNodeAdded(IDataDefinitionNode node)
        {
            // A new data node can change where existing paths resolve, so all arrows are
            // recomputed.
            this.OnMappingLinkViewLayoutUpdated(this, EventArgs.Empty);
        }

        private void UpdateLink(Storage<MappingCategoryNode, String, Arrow> storage, Boolean initialLoad)
        {
            // An unlinked node loses its arrow. A linked node gets one lazily, and every arrow is
            // then relaid.
            if (!storage.First.IsLinked && storage.Third != null)
            {
                this.Children.Remove(storage.Third);
                storage.Third = null;
            }
            else if (storage.First.IsLinked)
            {
                if (storage.Third == null)
                {
                    storage.Third = new Arrow();
                    ThemeManager.SetStyleKey(storage.Third, "MappingArrow");
                    this.Children.Add(storage.Third);
                }

                this.OnMappingLinkViewLayoutUpdated(this, EventArgs.Empty);
                this.InvalidateMeasure();
                this.InvalidateArrange();
				
                // Only converter mapping types are kept for the menu. This field is refreshed for
                // whichever node's menu is opened, so the menu shows that node's converters.
                this.converterMappingTypes = (storage.First.MappingTypes ?? new String[0]).
                    Where(s => s != null && (s.StartsWith("Select Value+Use Converter:") || s.StartsWith("Change Value+Use Converter:"))).
                    ToArray();

                // On user-made links (not the initial load) the converter menu opens right away
                // when the node offers converters.
                if (!initialLoad && this.converterMappingTypes != null && this.converterMappingTypes.Length > 0)
                    this.ShowContextMenu(storage);
            }
        }
        
		/// <summary>
		/// Infinite available dimensions start at 0 and grow to the largest arrow. For example,
		/// available (∞, 300) with one arrow wanting 200×100 returns (200, 300).
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
        {
            Size returnSize = availableSize;
            if (Double.IsInfinity(returnSize.Height))
                returnSize.Height = 0;
            if (Double.IsInfinity(returnSize.Width))
                returnSize.Width = 0;

            foreach (Storage<MappingCategoryNode, String, Arrow> node in this.nodes)
            {
                if (node.Third == null)
                    continue;

                node.Third.Measure(availableSize);
                
                if (!Double.IsInfinity(node.Third.DesiredSize.Width))
                    returnSize.Width = Math.Max(node.Third.DesiredSize.Width, returnSize.Width);
                if (!Double.IsInfinity(node.Third.DesiredSize.Height))
                    returnSize.Height = Math.Max(node.Third.DesiredSize.Height, returnSize.Height);
            }

			return returnSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Every arrow is arranged over the whole panel, because its points are already in this
            // panel's coordinates, from GlobalRelativePoint.GetPoint(this).
            Rect finalRect = new Rect(0, 0, finalSize.Width, finalSize.Height);
            foreach (Storage<MappingCategoryNode, String, Arrow> node in this.nodes)
            {
                if (node.Third == null || node.Third.Visibility == Visibility.Collapsed)
                    continue;

                node.Third.Arrange(finalRect);
            }

            return finalSize;

        }

        private void OnMappingLinkViewSizeChanged(Object sender, EventArgs e)
        {
            foreach (Storage<MappingCategoryNode, String, Arrow> node in this.nodes)
            {
				if( node.Third == null )
					continue;
				
                node.Third.InvalidateArrange();
			}
        }
        
		/// <summary>
		/// Recomputes all arrows in one pass. The linkable lists are filled by GetSourcePoint
		/// during the loop and are then applied to the whole data tree.
		/// </summary>
		private void OnMappingLinkViewLayoutUpdated(Object sender, EventArgs e)
        {
            StorageList<MappingCategoryNode, String, Arrow> offScreen = new StorageList<MappingCategoryNode, String, Arrow>();

            List<ISilverLinkableNode> nodesToLink = new List<ISilverLinkableNode>();
            List<ISilverLinkableNode> parentNodesToLink = new List<ISilverLinkableNode>();

			foreach( Storage<MappingCategoryNode, String, Arrow> node in this.nodes )
			{
                if( node.Third == null )
					continue;

                UIElement targetElement = node.First.LinkTarget;

                // Arrows whose category target has left the visual tree are collapsed after the
                // loop instead of being positioned.
                if (!this.IsInVisualTree(targetElement))
                {
                    offScreen.Add(node);
                    continue;
                }
                else
                {
                    if (node.Third.Visibility != Visibility.Visible)
                        node.Third.Visibility = Visibility.Visible;
				}

                IDataDefinitionNode dataNode = this.GetDataDefinitionNode(node.Second);

                UIElement elementTarget = (dataNode == null) ? null : dataNode.LinkTarget;

                // The head and tail flags that GetTargetPoint, GetSourcePoint and NormalizePoint
                // set are all set between this read and the write at the end of the iteration.
                node.Third.ReadTempArrowValues();

                /////////////////   Target (source element) Point     /////////////////
                GlobalRelativePoint pointTarget = this.GetTargetPoint(node.Third, targetElement);

                // GetSourcePoint is given the target point because, without a data node, the
                // source is placed 40 pixels to the left of it.
                GlobalRelativePoint pointSource = this.GetSourcePoint(nodesToLink, parentNodesToLink, node.Second, node.Third, dataNode, elementTarget, pointTarget);
				
                // Points always run left to right. Here point 0 is the data end, 3 is the category
                // end, and 1 and 2 are 12-pixel horizontal stubs beside them. Because
                // NormalizePoint runs after GetTargetPoint with this arrow, its head flag replaces
                // the one GetTargetPoint set.
                if( dataTreeOnLeft )
                {
                    Point targetPoint = this.NormalizePoint(pointTarget, -OVERFLOW_OFFSET, node.Third);
                    Point sourcePoint = this.NormalizePoint(pointSource, (dataNode == null) ? -OVERFLOW_OFFSET : OVERFLOW_OFFSET, null);
                    
                    Point begin = new Point(targetPoint.X - 12, targetPoint.Y);
                    Point begin2 = new Point(sourcePoint.X + 12, sourcePoint.Y);

                    node.Third.SetPoint(0, sourcePoint);
                    node.Third.SetPoint(1, begin2);
                    node.Third.SetPoint(2, begin);
                    node.Third.SetPoint(3, targetPoint);
                }
                else
                {
                    // With the data tree on the right, left and right offsets are swapped and
                    // negated so both anchors mirror to the opposite edges.
                    Double tempOffset = pointSource.OffsetRight;
                    pointSource.OffsetRight = -pointSource.OffsetLeft;
                    pointSource.OffsetLeft = -tempOffset;

                    tempOffset = pointTarget.OffsetRight;
                    pointTarget.OffsetRight = -pointTarget.OffsetLeft;
                    pointTarget.OffsetLeft = -tempOffset;


                    Point targetPoint;
                    Point begin;
                    Point begin2;
                    Point sourcePoint;
                    // Without a data node, points 0–2 collapse onto the category end, leaving one
                    // segment, and the tail is turned off.
                    if (dataNode == null)
                    {
                        targetPoint = this.NormalizePoint(pointTarget, OVERFLOW_OFFSET, null);
                        begin = begin2 = targetPoint;
                        sourcePoint = this.NormalizePoint(pointSource, OVERFLOW_OFFSET, node.Third);
                        node.Third.TempHasArrowTail = false;
                    }
                    else 
                    {
                        targetPoint = this.NormalizePoint(pointTarget, -OVERFLOW_OFFSET, null);
                        sourcePoint = this.NormalizePoint(pointSource, OVERFLOW_OFFSET, node.Third);
                        begin = new Point(targetPoint.X + 12, targetPoint.Y);
                        begin2 = new Point(sourcePoint.X - 12, sourcePoint.Y);
                    }

                    // Point 0 is now the category end and point 3 the data end, so the
                    // left-to-right order still holds.
                    node.Third.SetPoint(3, sourcePoint);
                    node.Third.SetPoint(2, begin2);
                    node.Third.SetPoint(1, begin);
                    node.Third.SetPoint(0, targetPoint);
                }

                node.Third.Valid = node.First.IsValid;
                node.Third.WriteTempArrowValues();
            }

            // Collapsed arrows are skipped by ArrangeOverride, and LayoutUpdated makes them
            // visible again once their target is back in the tree.
            foreach (Storage<MappingCategoryNode, String, Arrow> node in offScreen)
            {
                if ((node.Third != null) && (node.Third.Visibility != Visibility.Collapsed))
                    node.Third.Visibility = Visibility.Collapsed;
            }

            // Update loop for the data tree
            Stack<SilverNode> stack = new Stack<SilverNode>();
            if (this.dataTree != null)
				stack.Push( this.dataTree.RootNode );
				
            // Depth-first walk over every data node. Only nodes collected in this pass stay
            // flagged, so nodes of off-screen or removed arrows are cleared.
            while (stack.Count > 0)
            {
                SilverNode node = stack.Pop();
                if (node == null)
                    continue;

                if (node.NodeData is ISilverLinkableNode)
                {
                    ISilverLinkableNode linkableNode = (ISilverLinkableNode)node.NodeData;
                    linkableNode.IsLinked = nodesToLink.Contains(linkableNode);
                    linkableNode.HasLinkedChildren = parentNodesToLink.Contains(linkableNode);
                }
                
                foreach (SilverNode child in node.ChildNodes)
                    stack.Push(child);
            }
        }

        /// <summary>
        /// Points above or below the panel are clamped to its edge and shifted sideways, and the
        /// arrow loses its head. For example, with height 400, (100, 520), the data tree on the
        /// left and offset −30, the result is (70, 400) with no head.
        /// </summary>
        private Point NormalizePoint(GlobalRelativePoint point, Double offset, Arrow arrow)
        {
            if (!this.dataTreeOnLeft)
                offset = -offset;

            Point pos = point.GetPoint(this);
            if (pos.Y < 0 || pos.Y > this.RenderSize.Height)
            {
                pos.Y = Math.Max(0, Math.Min(pos.Y, this.RenderSize.Height));
                pos.X += offset;

                if (arrow != null)
                    arrow.TempHasArrowHead = false;
            }
            else if (arrow != null)
                arrow.TempHasArrowHead = true;

            return pos;
        }

        /// <summary>
        /// An exact path match anchors at the element's right edge and marks the node linked. A
        /// partial match anchors 15 pixels down on its tree node and marks it as a parent of linked
        /// data. No data node gives a point 40 pixels left of the target and turns the tail on.
        /// </summary>
        private GlobalRelativePoint GetSourcePoint(List<ISilverLinkableNode> nodesToLink, List<ISilverLinkableNode> parentNodesToLink, String dataPath, Arrow arrow, IDataDefinitionNode dataNode, UIElement elementSource, GlobalRelativePoint targetPoint)
        {
            if (dataNode == null)
            {
                arrow.TempHasArrowTail = true;
                return new GlobalRelativePoint(targetPoint.Rectangle, targetPoint.OffsetLeft - 40, targetPoint.OffsetTop, targetPoint.OffsetRight, targetPoint.OffsetBottom);
            }
            else
            {
                arrow.TempHasArrowTail = false;
                GlobalRelativePoint sourcePoint = null;
				
                if (dataNode.DataPath != dataPath )
				{
					SilverNode sourceNode = elementSource.GetProvidedStuff<SilverNode>();
					if( sourceNode != null )
						elementSource = sourceNode;
				    sourcePoint = GlobalRelativePoint.Create(sourceNode ?? elementSource, double.NaN, 15, 1, double.NaN );

                    if (!parentNodesToLink.Contains(dataNode))
                        parentNodesToLink.Add(dataNode);
                }
                else if (dataNode.DataPath == dataPath)
				{
                    sourcePoint = GlobalRelativePoint.Create(elementSource, double.NaN, double.NaN, 0, double.NaN);

                    if (!nodesToLink.Contains(dataNode))
                        nodesToLink.Add(dataNode);
                }

                return sourcePoint;
            }
        }

        /// <summary>
        /// A hidden target is replaced by its nearest visible tree ancestor, offset 15 pixels down
        /// and without a head. If no ancestor is visible, the arrow points at this panel's origin.
        /// </summary>
        private GlobalRelativePoint GetTargetPoint(Arrow arrow, UIElement elementTarget)
        {
			if( !this.IsElementVisible( elementTarget ) )
			{
                SilverNode node = elementTarget.GetProvidedStuff<SilverNode>();
                while (node != null && !this.IsElementVisible(node))
				    node = node.ParentNode;

                if (node == null)
                    return GlobalRelativePoint.Create((UIElement)this, 0, 0, double.NaN, double.NaN);
				
                arrow.TempHasArrowHead = false;
                return GlobalRelativePoint.Create(node, -1, 15, double.NaN, double.NaN);
            }
            else
			{
                arrow.TempHasArrowHead = true;
                return GlobalRelativePoint.Create(elementTarget, -1, double.NaN, double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Returns the exact path match, or else the deepest node whose path plus '.' prefixes
        /// dataPath. For example, "Order.Customer.Name" with nodes "Order" and "Order.Customer"
        /// gives "Order.Customer" (length 14).
        /// </summary>
        private IDataDefinitionNode GetDataDefinitionNode(String dataPath)
        {
            if (String.IsNullOrEmpty(dataPath))
                return null;

            Int32 longestPath = 0;
            IDataDefinitionNode longestPathNode = null;

            SilverNode node = (this.dataTree == null) ? null : this.dataTree.FindNode(m =>
                {
                    if (!(m is IDataDefinitionNode))
                        return false;

                    IDataDefinitionNode dnode = (IDataDefinitionNode)m;
                    if (dnode.DataPath == dataPath)
                        return true;

                    if (dataPath.StartsWith(dnode.DataPath) && dataPath[dnode.DataPath.Length] == '.' && dnode.DataPath.Length > longestPath)
                    {
                        longestPath = dnode.DataPath.Length;
                        longestPathNode = dnode;
                    }
                    return false;
                });
			
            IDataDefinitionNode dataNode = (node == null) ? longestPathNode : (node.NodeData as IDataDefinitionNode);
            // A hidden match climbs to its nearest visible ancestor that is a data node, so links
            // into collapsed branches attach to the visible parent.
            while (dataNode != null && !this.IsElementVisible(dataNode.LinkTarget))
            {
                node = dataNode.LinkTarget.GetProvidedStuff<SilverNode>();
                do
                {
                    node = node.ParentNode;
                } while (node != null && !(node.NodeData is IDataDefinitionNode));

                if (node == null)
                    dataNode = null;
                else
                    dataNode = (IDataDefinitionNode)node.NodeData;
            }

            return dataNode;
        }

        /// <summary>
        /// Visible means not null, not collapsed, no collapsed visual ancestor, and reachable from
        /// the application's root visual.
        /// </summary>
        private Boolean IsElementVisible(UIElement element)
        {
			if( element == null || element.Visibility == Visibility.Collapsed )
                return false;

            DependencyObject parent = VisualTreeHelper.GetParent( element );
            if( parent is UIElement && !this.IsElementVisible( (UIElement) parent ) )
                return false;

            return this.IsInVisualTree(element);
        }

        private Boolean IsInVisualTree(DependencyObject element)
        {
            // Elements detached from the application root walk up to null and are reported as
            // off-tree.
            UIElement root = Application.Current.RootVisual;
            while (element != null && element != root)
                element = VisualTreeHelper.GetParent(element);
            return element == root;
        }

        public void Dispose()
        {
            // Teardown is marshalled to the UI thread, because it detaches event handlers and
            // clears child elements.
            if( !SilverDispatcher.IsOnUIThread )
            {
                SilverDispatcher.Send( this.Dispose );
                return;
            }

            this.Initialize( null, null, null, false );
            this.nodes.Clear();
            this.Children.Clear();
        }

		}

}
