/*
 * Hosts a form-run controller as a page-filling surface and places and sizes that surface from the
 * show parameters passed to the constructor. The constructor reads Location, SizeX, SizeY, Chrome,
 * Border and Background, applies them to the surface grid row, column and alignment, hands the
 * parameters to the controller's Initialize through SilverDispatcher.StartThread, and subscribes
 * to the controller's property changes. Later WindowSize changes drive UpdateWindowSize, and an
 * IsComplete change hides the surface. Close raises Closed and then asks the browser window to
 * close, but only for a true result when the HTML bridge is enabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.SL;
using System.ComponentModel;
using System.Xml;

namespace Welnotec.Designers.Flows.Executioner
{
    public partial class FormRunSurfaceBrowser : UserControl, ISilverWindow
    {
        #region Members

        /// <summary>
        /// Last window size taken from the controller. OnControllerPropertyChanged compares against
        /// it so that repeated notifications of the same size do no layout work.
        /// </summary>
        private Size size;
        /// <summary>
        /// True when the controller reports infinite width and height, or when Location is
        /// Maximized. While true, ShowTitle is false and UpdateWindowSize fills LayoutRoot.
        /// </summary>
        private bool isMaximized;
        /// <summary>
        /// Set by the constructor when a valid Location, SizeX or SizeY is parsed, and replaced
        /// with the result of every UpdateWindowSize pass.
        /// </summary>
        private bool formPositionSet = false;
        /// <summary>
        /// Location, width and height as configured by the show parameters. UpdateWindowSize reads
        /// them back to restore or interpret the grid sizes.
        /// </summary>
        private DisplayLocation configuredLocation;
        private GridLength configuredWidth;
        private GridLength configuredHeight;

        /// <summary>
        /// All three flags stay false unless their parameter is present.
        /// </summary>
        private bool showSmallChrome;
        private bool showBorder;
        private bool showBackground;

        // The controller is a resource of the XAML; Silverlight made a field of its x:Name.
        private FormRunSurfaceController controller { get { return (FormRunSurfaceController)Resources["controller"]; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Parameters must not be null, because the ContainsKey calls would throw.
        /// </summary>
        public FormRunSurfaceBrowser(IDictionary<string, string> parameters)
        {
            // Must run first, because the controller property reads a resource that the XAML load
            // fills in.
            InitializeComponent();
            // The controller shows each form of the run as its content, inside the form host.
            this.formHost.Children.Add(this.controller);

            // Center stays the location when Location is missing or cannot be parsed.
            configuredLocation = DisplayLocation.Center;

            // Load show parameters
            DisplayLocation location;
                         if (parameters.ContainsKey("Location"))
                         {
                             // Enum.TryParse is case-sensitive here, so an unmatched name leaves
                             // Center and does not set formPositionSet.
                             if(Enum.TryParse(parameters["Location"], out location)){
                             configuredLocation = location;

                    formPositionSet = true;
                             }}

            // The default of 1* lets the column take all of the available width.
            configuredWidth = new GridLength(1d, GridUnitType.Star);
            bool stretchedX = false;
            if (parameters.ContainsKey("SizeX"))
            {
                double result;
                string s = parameters["SizeX"];
                // Every percent sign is stripped before parsing, and parsing follows the current
                // culture. For example, "50%" becomes 0.5*, "100%" becomes 1* with stretchedX set,
                // and "300" becomes 300 pixels. Unparsable text keeps 1*.
                if (double.TryParse(s.Replace("%", string.Empty), out result))
                {
                    if (s.Contains("%"))
                    {
                        configuredWidth = new GridLength(result / 100d, GridUnitType.Star);
                        // Only exactly 100% counts as stretched, so 99% still uses the alignment
                        // derived from Location.
                        stretchedX = (configuredWidth == new GridLength(1d, GridUnitType.Star));
                    }
                    else
                    {
                        configuredWidth = new GridLength(result, GridUnitType.Pixel);
                    }
                    formPositionSet = true;
                }
            }
            configuredHeight = new GridLength(1d, GridUnitType.Star);
            bool stretchedY = false;
            // Height follows the same rules as width, applied to SizeY.
            if (parameters.ContainsKey("SizeY"))
            {
                double parsedHeight;
                string heightText = parameters["SizeY"];
                if (double.TryParse(heightText.Replace("%", string.Empty), out parsedHeight))
                {
                    if (heightText.Contains("%"))
                    {
                        configuredHeight = new GridLength(parsedHeight / 100d, GridUnitType.Star);
                        stretchedY = (configuredHeight == new GridLength(1d, GridUnitType.Star));
                    }
                    else
                    {
                        configuredHeight = new GridLength(parsedHeight, GridUnitType.Pixel);
                    }
                    formPositionSet = true;
                }
            }
            if (parameters.ContainsKey("Chrome"))
            {
                // Any Chrome value other than "small", ignoring case, leaves the flag false.
                showSmallChrome = (0 == string.Compare("small", parameters["Chrome"], StringComparison.InvariantCultureIgnoreCase));
            }
            if (parameters.ContainsKey("Border"))
            {
                // Lowercasing lets "True" parse. XmlConvert.ToBoolean accepts true, false, 1 or 0,
                // and any other value throws, so construction fails.
                showBorder = XmlConvert.ToBoolean(parameters["Border"].ToLower());
            }
            if (parameters.ContainsKey("Background"))
            {
                showBackground = XmlConvert.ToBoolean(parameters["Background"].ToLower());
            }
            SurfaceRowDefinition.Height = configuredHeight;
            SurfaceColumnDefinition.Width = configuredWidth;
            // A 100% size overrides Location on that axis. Otherwise the Location value picks the
            // alignment.
            if (stretchedX)
            {
                this.SurfaceLayoutRoot.HorizontalAlignment = HorizontalAlignment.Stretch;
            }
            else
            {
                UpdateHorizontalAlignment();
            }
            if (stretchedY)
            {
                this.SurfaceLayoutRoot.VerticalAlignment = VerticalAlignment.Stretch;
            }
            else
            {
                UpdateVerticalAlignment();
            }
            // The border stays collapsed unless the Border parameter is true.
            this.FormBorder.Visibility = (showBorder ? Visibility.Visible : Visibility.Collapsed);
            if (showBackground)
            {
                ThemeManager.SetStyleKey(this.LayoutRoot, "PageBackground");
                ThemeManager.SetStyleKey(this.BackgroundFiller, "PageBackgroundGradient");
            }
            // Initialize receives the parameters and a null callback. The size read and the
            // subscription that follow take in the WindowSize and IsComplete changes the
            // controller raises afterwards.
            SilverDispatcher.StartThread<IDictionary<string, string>, Action<FlowExecutionStateInstruction>>(
              new Action<IDictionary<string, string>, Action<FlowExecutionStateInstruction>>(this.controller.Initialize),
              parameters, null);
            // This baseline size means a first notification carrying the same size is ignored.
            this.size = this.controller.WindowSize;
            this.controller.PropertyChanged += new PropertyChangedEventHandler(this.OnControllerPropertyChanged);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The title is hidden while maximized, even when the controller has one.
        /// </summary>
        public bool ShowTitle
        {
            get
            {
                return (this.controller.HasWindowTitle && !isMaximized);
            }
        }

        #endregion

        #region Sizing

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WindowSize")
            {
                // An unchanged size returns early, leaving the layout as it is.
                if (this.size == this.controller.WindowSize)
                {
                    return;
                }
                else
                {
                    this.size = this.controller.WindowSize;
                    // Recomputed on every size change. A configured Maximized location keeps the
                    // value true whatever size is reported.
                    this.isMaximized = ((double.IsPositiveInfinity(this.size.Width) && double.IsPositiveInfinity(this.size.Height)) || configuredLocation == DisplayLocation.Maximized); // Silverlight seems to communicate Maximized size as infinity;
                    // An empty size leaves the current layout in place.
                    if (this.size != Size.Empty)
                    {
                        this.UpdateWindowSize();
                    }
                    return;
                }
            }
            else if (e.PropertyName == "IsComplete")
            {
                if (this.controller.IsComplete)
                {
                    // Once the run completes, the surface is collapsed, and nothing in this class
                    // makes it visible again.
                    this.SurfaceLayoutRoot.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Picks one of three paths: filling when maximized, restoring the configured grid sizes,
        /// or applying the reported size per axis.
        /// </summary>
        private void UpdateWindowSize()
        {
            bool sizeSet = false;
            if (isMaximized)
            {
                // When maximized, a pixel-configured axis sets the host to NaN (auto) so the pixel
                // column bounds it. A star axis sets the host to LayoutRoot's actual size.
                if (configuredWidth.GridUnitType == GridUnitType.Pixel)
                {
                    this.formHost.Width = double.NaN;
                }
                else
                {
                    this.formHost.Width = this.LayoutRoot.ActualWidth;
                }
                if (configuredHeight.GridUnitType == GridUnitType.Pixel)
                {
                    this.formHost.Height = double.NaN;
                }
                else
                {
                    this.formHost.Height = this.LayoutRoot.ActualHeight;
                }
                sizeSet = true;
            }
            else if (this.controller.CurrentFormInstruction.OwnWindowSetSizeOnlyIfNotSpecified &&
                (configuredHeight != new GridLength(1d, GridUnitType.Star) || configuredWidth != new GridLength(1d, GridUnitType.Star)))
            {
                // Taken when the current form sizes itself only if no size is given, and SizeX or
                // SizeY was set to something other than 1*. The host freezes at the surface's
                // current actual size, the configured grid sizes replace any pixel sizes applied
                // earlier, and sizeSet stays false.
                this.formHost.Width = this.SurfaceLayoutRoot.ActualWidth;
                this.formHost.Height = this.SurfaceLayoutRoot.ActualHeight;
                this.SurfaceColumnDefinition.Width = configuredWidth;
                this.SurfaceRowDefinition.Height = configuredHeight;
            }
            else
            {
                // An infinite width is skipped here, leaving the width unchanged while a finite
                // height may still apply.
                if (!double.IsInfinity(this.size.Width))
                {
                    // For non-FitContent dialogs, a pixel column takes the reported width, so
                    // SizeX "300" can become 640 pixels when the controller reports 640. Star
                    // columns keep their proportion. A Content size type leaves the host on auto
                    // width.
                    if (this.controller.DialogPositionType != FormPositionType.FitContent)
                    {
                        if (this.SurfaceColumnDefinition.Width.GridUnitType == GridUnitType.Pixel)
                        {
                            this.SurfaceColumnDefinition.Width = new GridLength(this.size.Width, GridUnitType.Pixel);
                        }
                        if (this.controller.CurrentFormInstruction.SizeTypeInOwnWindow == SizeType.Content)
                        {
                            this.formHost.Width = double.NaN;
                        }
                        else
                        {
                            this.formHost.Width = this.size.Width;
                        }
                        sizeSet = true;
                    }
                    else if (this.formHost.Width < this.LayoutRoot.ActualWidth)
                    {
                        // For FitContent, the host grows to the reported width only while it is
                        // narrower than LayoutRoot. When the host width is NaN the comparison is
                        // false, so the width is left untouched.
                        this.formHost.Width = this.size.Width;
                        sizeSet = true;
                    }
                }
                // Height mirrors the width logic, using the row definition and the reported
                // height.
                if (!double.IsInfinity(this.size.Height))
                {
                    if (this.controller.DialogPositionType != FormPositionType.FitContent)
                    {
                        if (this.SurfaceRowDefinition.Height.GridUnitType == GridUnitType.Pixel)
                        {
                            this.SurfaceRowDefinition.Height = new GridLength(this.size.Height, GridUnitType.Pixel);
                        }
                        if (this.controller.CurrentFormInstruction.SizeTypeInOwnWindow == SizeType.Content)
                        {
                            this.formHost.Height = double.NaN;
                        }
                        else
                        {
                            this.formHost.Height = this.size.Height;
                        }
                        sizeSet = true;
                    }
                    else if (this.formHost.Height < this.LayoutRoot.ActualHeight)
                    {
                        this.formHost.Height = this.size.Height;
                        sizeSet = true;
                    }
                }
            }
            // Replaces the value set in the constructor with whether this pass applied any size.
            this.formPositionSet = sizeSet;
        }

        #endregion

        #region Show/Hide

        public void Show()
        {
        }

        /// <summary>
        /// Only a true result with the HTML bridge enabled has any effect. Handlers of Closed run
        /// before window.close is invoked through the browser bridge.
        /// </summary>
        public void Close(bool? dialogResult)
        {
            if (dialogResult == true && HtmlPage.IsEnabled)
            {
                if (this.Closed != null)
                {
                    this.Closed(this, EventArgs.Empty);
                }
                HtmlPage.Window.Invoke("close");
            }
        }

        /// <summary>
        /// Always reports true.
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return true;
            }
        }

        public event EventHandler Closed;

        #endregion

        /// <summary>
        /// TopCenter, Center and BottomCenter map to Center, and TopRight and BottomRight map to
        /// Right. Maximized stretches, and every other location falls back to Left.
        /// </summary>
        private void UpdateHorizontalAlignment()
        {
            
            HorizontalAlignment alignment = HorizontalAlignment.Left;
            if (configuredLocation == DisplayLocation.TopCenter)
            {
                alignment = HorizontalAlignment.Center;
            }
            else if (configuredLocation == DisplayLocation.TopRight)
            {
                alignment = HorizontalAlignment.Right;
            }
            else if (configuredLocation == DisplayLocation.Center)
            {
                alignment = HorizontalAlignment.Center;
            }
            else if (configuredLocation == DisplayLocation.Maximized)
            {
                alignment = HorizontalAlignment.Stretch;
            }
            else if (configuredLocation == DisplayLocation.BottomCenter)
            {
                alignment = HorizontalAlignment.Center;
            }
            else if (configuredLocation == DisplayLocation.BottomRight)
            {
                alignment = HorizontalAlignment.Right;
            }
            this.SurfaceLayoutRoot.HorizontalAlignment = alignment;
        }

        /// <summary>
        /// Center maps to Center and the three bottom locations map to Bottom. Maximized stretches,
        /// and every other location stays at Top.
        /// </summary>
        private void UpdateVerticalAlignment()
        {
            
            VerticalAlignment alignment = VerticalAlignment.Top;
            if (configuredLocation == DisplayLocation.Center)
            {
                alignment = VerticalAlignment.Center;
            }
            else if (configuredLocation == DisplayLocation.Maximized)
            {
                alignment = VerticalAlignment.Stretch;
            }
            else if (configuredLocation == DisplayLocation.BottomLeft)
            {
                alignment = VerticalAlignment.Bottom;
            }
            else if (configuredLocation == DisplayLocation.BottomCenter)
            {
                alignment = VerticalAlignment.Bottom;
            }
            else if (configuredLocation == DisplayLocation.BottomRight)
            {
                alignment = VerticalAlignment.Bottom;
            }
            this.SurfaceLayoutRoot.VerticalAlignment = alignment;
        }

    }
}
