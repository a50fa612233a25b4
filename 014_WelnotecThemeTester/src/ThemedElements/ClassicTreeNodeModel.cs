/*
 * Represents one labelled node of a tree model. Each node keeps its parent link and its own child
 * collection. It supplies fixed presentation values: null styles, empty theme and icon keys, and
 * one image URI. Nodes are built downward with AddChildren; the string overload creates the child
 * and links it back to this node.
 */
using NorbeTix.UI.Tree;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.ThemeTester.ThemedElements
{
    public class ClassicTreeNodeModel : ISilverNodeModel
    {
        public ClassicTreeNodeModel(string label)
        {
            this.label = label;
        }
        string label;
        #region ISilverNodeModel implementation
        ISilverNodeModel parentNode;

        public ISilverNodeModel ParentNode
        {
            get { return parentNode; }
            set { parentNode = value; }
        }

        /// <summary>
        /// Each node owns a separate TreeModel, which the Children property returns as
        /// ISilverTreeModel.
        /// </summary>
        protected TreeModel children = new TreeModel();
        public ISilverTreeModel Children
        {
            get
            {
                return children;
            }
        }

        /// <summary>
        /// Neither Style nor LeafStyle supplies a style; both always return null.
        /// </summary>
        public Style Style
        {
            get { return null; }
        }

        public Style LeafStyle
        {
            get { return null; }
        }

        public string StyleThemeKey
        {
            get { return string.Empty; }
        }

        public string LeafStyleThemeKey
        {
            get { return string.Empty; ; }
        }

        public string Label
        {
            get { return label; }
        }

        /// <summary>
        /// Virtual, so subclasses can supply another image while the base returns one packed
        /// resource path.
        /// </summary>
        public virtual string ImageURI
        {
            get
            {
                return "/welnotec.themetester;component/error.png";
            }
        }

        public string NodeIconStyleKey
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds an existing node as given; unlike the string overload, it does not assign that
        /// node's ParentNode.
        /// </summary>
        public void AddChildren(ISilverNodeModel children)
        {
            this.children.AddNode(children);
        }

        /// <summary>
        /// Creates a ClassicTreeNodeModel child, stores it, then points its ParentNode at this
        /// node. Subclasses can override it to build other node types.
        /// </summary>
        public virtual ISilverNodeModel AddChildren(string label)
        {
            var t = new ClassicTreeNodeModel(label);
            this.children.AddNode(t);
            t.ParentNode = this;
            return t;
        }

        /// <summary>
        /// Every node reports itself selectable unless a subclass overrides this.
        /// </summary>
        public virtual bool IsSelectable
        {
            get { return true; }
        }
        #endregion
    }
}
