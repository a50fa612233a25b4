/*
 * Pops up an edit panel beside a matrix dimension. EditDimensionConfiguration creates the editor,
 * asks for a remote edit context on a background thread and, only when a context id comes back,
 * sends Show to the UI thread. Show delays matrix events and opens the drop-down. While it is
 * open, every layout pass scrolls the dimension into view and tells the content where the
 * dimension sits. Close confirms or cancels the dimension's edits, unhooks the layout handler and
 * resumes events, so it must follow a Show that created the content.
 */
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using NorbeTix.UI.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Linq;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Welnotec.Designers.Reports.Matrix.Editors;
using NorbeTix.UI;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
  public class MatrixElementEditor : SilverDropDown
  {
    #region fields
    private MatrixConfig matrixConfig;
    private MatrixEditorContent content;
    private string remoteContextId;
    #endregion

    #region ctor
    protected override void InitializeContent()
    {
      base.InitializeContent();
      // The panel stays open until Close is called rather than closing by itself.
      this.autoClose = false;
      this.offsetRight = 3;
      this.offsetTop = -24;
      this.offsetLeft = this.offsetBottom = double.NaN;
      this.verticalAlignment = VerticalAlignment.Top;
      this.horizontalAlignment = HorizontalAlignment.Left;
    }
    #endregion

    #region dependencies
    /// <summary>
    /// Anchors the drop-down to the edited dimension, falling back to the editor itself when none
    /// is set.
    /// </summary>
    protected override FrameworkElement RootElement => EditedDimension ?? this as FrameworkElement;
    protected override FrameworkElement ContentElement => content;

    DimensionConfig editedDimension;
    public DimensionConfig EditedDimension
    {
      get
      {
        return editedDimension;
      }
      set
      {
        editedDimension = value;
      }
    }

    internal string RemoteContextId => remoteContextId;
    #endregion methods
    /// <summary>
    /// Silently does nothing when the config, its report context id or its element id is null, or
    /// when the edit context call returns null.
    /// </summary>
    public static void EditDimensionConfiguration(DimensionConfig config)
    {
      if(config == null)
        return;

      MatrixElementEditor editor = new MatrixElementEditor();
      editor.EditedDimension = config;
      editor.matrixConfig = config.MatrixConfig;

      string reportContextId = config.ReportContextId;
      string objectContextId = config.ElementId;
      if(reportContextId != null && objectContextId != null)
      {
        SilverDispatcher.StartThread(() =>
        {
          // The context function runs on the background thread started above; only showing the
          // panel is sent back to the UI thread.
          editor.remoteContextId = config.GetEditContextFunction()(SilverServices.Context, reportContextId, objectContextId);
          if(editor.remoteContextId != null)
          {
            SilverDispatcher.Send(editor.Show);
          }
        });
      }
    }

    #region methods
    /// <summary>
    /// The content is created once per editor and reused on later calls; event delaying starts
    /// before InitializeEditor runs.
    /// </summary>
    public void Show()
    {
      if(EditedDimension == null)
        return;

      if(content == null)
      {
        content = new MatrixEditorContent()
        {
          Owner = this
        };
      }

      if(matrixConfig != null)
        matrixConfig.EventsAreDelayed = true;
      content.InitializeEditor();

      this.OpenDropDown();
      // Each Show adds one handler and each Close removes one, so the two calls are expected in
      // pairs.
      this.content.LayoutUpdated += OnContentLayoutUpdated;
    }


    /// <summary>
    /// Passing true keeps the dimension's edits through Confirm, false discards them through
    /// Cancel; the drop-down closes either way.
    /// </summary>
    public void Close(bool commit)
    {
      if(EditedDimension != null)
      {
        if(commit)
          EditedDimension.Confirm();
        else
          EditedDimension.Cancel();
      }
      
      this.CloseDropDown();
      this.content.LayoutUpdated -= OnContentLayoutUpdated;

      if(matrixConfig != null)
        matrixConfig.EventsAreDelayed = false;
    }

    internal void OnEditGotDirty()
    {
      if(matrixConfig != null)
        matrixConfig.IsDirty = true;
    }

    /// <summary>
    /// After the scroll, converts the dimension's top-left corner into the content's coordinates so
    /// the panel can place itself against it.
    /// </summary>
    private void OnContentLayoutUpdated(object sender, EventArgs e)
    {
      EnsureDimensionVisibility();

      GeneralTransform transform = this.EditedDimension.TransformToVisual(content);
      Point attachedElementTopLeft = transform.Transform(new Point(0, 0));
      content.SetAttachedElementOffset(attachedElementTopLeft);
    }

    /// <summary>
    /// Scrolls the nearest scroll presenter so the dimension fits, giving the left and top edges
    /// priority. Example: viewport 400 wide, bounds 50 to 600: extraRight is 200, the offset grows
    /// by 200, then Left minus 200 is -150, so the offset drops by 150, a net shift of 50 that
    /// brings the left edge to the viewport's edge.
    /// </summary>
    private void EnsureDimensionVisibility()
    {
      var scroller = this.EditedDimension.GetVisualAncestors()
                      .FirstOrDefault(obj => obj is ScrollContentPresenter)
                      as ScrollContentPresenter;
      if(scroller == null)
        return;

      Rect? dimensionBounds = this.EditedDimension.GetBoundsRelativeTo(scroller);
      if(!dimensionBounds.HasValue)
        return;

      ScrollViewer sv = scroller.ScrollOwner;
      double viewportWidth = sv.ViewportWidth;
      double horizontalOffset = sv.HorizontalOffset;
      double extraRight = 0;
      if(viewportWidth < dimensionBounds.Value.Right)
      {
        extraRight = dimensionBounds.Value.Right - viewportWidth;
        horizontalOffset += extraRight;
      }
      if(dimensionBounds.Value.Left - extraRight < 0)
      {
        horizontalOffset -= extraRight - dimensionBounds.Value.Left;
      }

      double viewportHeight = sv.ViewportHeight;
      double verticalOffset = sv.VerticalOffset;
      double extraBottom = 0;
      if(viewportHeight < dimensionBounds.Value.Bottom)
      {
        extraBottom = dimensionBounds.Value.Bottom - viewportHeight;
        verticalOffset += extraBottom;
      }
      if(dimensionBounds.Value.Top - extraBottom < 0)
      {
        verticalOffset -= extraBottom - dimensionBounds.Value.Top;
      }

      // A scroll call is made only when the target offset differs, so a dimension already in view
      // causes none.
      if(horizontalOffset != sv.HorizontalOffset)
        sv.ScrollToHorizontalOffset(horizontalOffset);

      if(verticalOffset != sv.VerticalOffset)
        sv.ScrollToVerticalOffset(verticalOffset);
    }
    #endregion methods

  }
}
