/*
 * Hosts a data tree beside a merge rich-text editor so the user can drag a tree node into the text
 * to insert a merge field. Drag start builds a floating TextBlock that carries the node's label,
 * data field and node type. Drag moves place it at the pointer's position in LayoutRoot, and drag
 * end passes the stored field and type to the editor's InsertField before removing the block. The
 * text, formatting and loader properties pass through to the inner editor, and the tree and the
 * editor share one root node built from the assigned loader.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Controls.RichText.Internal;
using NorbeTix.UI.Controls.Timber;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class MergeEditor : ContentControl
    {
        /// <summary>
        /// Non-null only from a drag start on a field node until the drag ends; DataContext holds
        /// the field name and Tag holds the node type.
        /// </summary>
        TextBlock dragThing = null;
        MergeEditorNodeModel rootDataNode = null;

        public MergeEditor()
        {
            this.InitializeComponent();
            this.tvwData.RootModelNode = this.rich.DataModelRoot = ( rootDataNode = null ); 
            this.rich.rte.TextChanged += OnRichTextChanged;
        }

        void OnDataTreeDragStart( object sender, SilverTreeDragEventArgs args )
        {
            var node = args.NodeModel as MergeEditorNodeModel;

            // Null and Category nodes start no drag, and any block already present is left as it
            // is.
            if ( node == null || node.NodeType == MergeEditorNodeType.Category )
                return;

            // Clears a block left over from an earlier drag that never ended, so at most one
            // floating block exists at a time.
            RemoveDragThing();

            this.LayoutRoot.Children.Add( this.dragThing = new TextBlock()
            {
                Text = node.Label,
                DataContext = node.DataField,
                Tag = node.NodeType,
            } );
            Grid.SetColumnSpan( this.dragThing, 2 );
            Grid.SetRowSpan( this.dragThing, 2 );
            this.dragThing.RenderTransformOrigin = new Point( 0.5, 0.5 );
            this.rich.Focus();
        }

        void OnDataTreeDragMove( object sender, SilverTreeDragEventArgs args )
        {
            if ( this.dragThing == null )
                return;

            // The pointer position relative to LayoutRoot becomes the block's offset: a pointer at
            // (120, 40) moves the block 120 right and 40 down.
            Point p = args.GetCurrentLocation( this.LayoutRoot );
            this.dragThing.RenderTransform = new TranslateTransform()
            {
                X = p.X,
                Y = p.Y,
            };
        }

        void OnDataTreeDragEnd( object sender, SilverTreeDragEventArgs args )
        {
            if ( this.dragThing == null )
                return;

            // Tag always holds the MergeEditorNodeType stored at drag start, so the unboxing cast
            // matches; DataContext is null if the node's data field was not a string.
            this.rich.InsertField( this.dragThing.DataContext as string, (MergeEditorNodeType)this.dragThing.Tag );
            RemoveDragThing();
        }

        void RemoveDragThing()
        {
            if ( this.dragThing != null )
            {
                if ( this.LayoutRoot.Children.Contains( this.dragThing ) )
                    this.LayoutRoot.Children.Remove( this.dragThing );
                this.dragThing = null;
            }
        }

        public event EventHandler RichTextChanged;

        void OnRichTextChanged( object sender, C1.Silverlight.RichTextBox.C1TextChangedEventArgs e )
        {
            // Changes raised while the editor reports IsParsing are not forwarded; all others
            // reach listeners with the inner box as the sender and empty args.
            if ( this.rich.IsParsing )
                return;
            if ( this.RichTextChanged != null )
            {
                this.RichTextChanged( sender, EventArgs.Empty );
            }
        }

        public string Text
        {
            get { return this.rich.XmlText; }
            set { this.rich.XmlText = value; }
        }

        public string PlainText
        {
            get { return this.rich.PlainText; }
        }

        public bool AllowFormatting
        {
            get { return this.rich.AllowFormatting; }
            set { this.rich.AllowFormatting = value; }
        }

        public bool AllowWrapping
        {
            get { return this.rich.AllowWrapping; }
            set { this.rich.AllowWrapping = value; }
        }

        public string PortableText
        {
            get { return this.rich.GetPortableText(); }
        }

        public IMergeDataLoader DataLoader
        {
            set
            {
                // Null with an existing root clears the tree and the editor, and null with no root
                // does nothing; any non-null loader, even the current one, gets a fresh root
                // shared by both.
                if ( this.rootDataNode != null && value == null )
                    this.tvwData.RootModelNode = this.rich.DataModelRoot = ( this.rootDataNode = null );
                else if ( value != null )
                    this.tvwData.RootModelNode = this.rich.DataModelRoot = ( this.rootDataNode = new RootMergeEditorNodeModel( value ) );
            }
            get
            {
                // Null until a loader has been assigned.
                return this.rootDataNode == null ? null : this.rootDataNode.DataLoader;
            }
        }

        public void SetTextMergeSession( string sessionId )
        {
            this.rich.TextMergeSessionId = sessionId;
        }

        public Action<string> OnFieldExtensionSelected
        {
            set { this.rich.OnFieldExtensionSelected = value; }
            get { return this.rich.OnFieldExtensionSelected; }
        }

        public FrameworkElement GetPreviewControl()
        {
            return this.rich.rte;
        }
    }
}
