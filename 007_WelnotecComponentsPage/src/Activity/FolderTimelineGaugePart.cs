/*
 * Draws a circular progress gauge whose value is read from folder data for the page's folder. The
 * part subscribes to folder-change messages at construction, stores the folder id in
 * InitializePart, and then reloads the value whenever the folder changes. QuickRefresh fetches the
 * value on a worker thread and applies it back through SilverDispatcher.Send. It then calls
 * CalculateGaugeValues, which turns the percentage into points, sizes and visibilities for the
 * ellipse, the two arc paths and the straight line. Each geometry property raises a change
 * notification when set, so anything bound to it picks up the new value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorbeTix.UI;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;

namespace Welnotec.Components.Page.Activity
{
    public partial class FolderTimelineGaugePart : SilverPart
    {
        /// <summary>
        /// Key passed to FolderDataHelper.GetDataElement to look up the gauge value for the folder;
        /// the change notification lets the settings editor observe edits.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Data Name", new string[] { "Settings" })]
        public string DataName
        {
            get { return dataName; }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }
        private string dataName;

        private string folderId;

        /// <summary>
        /// The fill from the layout, kept so a previous 100% green fill can be undone on later
        /// recalculations.
        /// </summary>
        private Brush defaultEllipseFill;

        public FolderTimelineGaugePart()
        {
            InitializeComponent();

            defaultEllipseFill = outerEllipse.Fill;

            // Each folder change message triggers a fresh fetch for the stored folderId.
            NotificationBusUtils.AddListener<DecisionsFramework.ServiceLayer.Services.Folder.FolderChangedMessage>(this, KnownNotificationBuses.FolderNotificationBus, OnFolderChanged);

        }

        private void OnFolderChanged(DecisionsFramework.ServiceLayer.Services.Folder.FolderChangedMessage message)
        {
            this.QuickRefresh(folderId);
        }

        public override void InitializePart(PageContext context)
        {
            base.InitializePart(context);

            // Stored so later folder-change refreshes reuse the same folder.
            folderId = context.FolderId;

            HideTitleBar = true;

            // In design mode no data is fetched and the gauge ignores mouse input.
            if (!IsInDesignMode)
                InitializeUi(context.FolderId);
            else
                this.LayoutRoot.IsHitTestVisible = false;
        }

        private void InitializeUi(string folderId)
        {
            this.QuickRefresh(folderId);
        }

        private void QuickRefresh(string folderId)
        {
            
           
                // The data lookup runs off the UI thread; only the Send callback touches controls.
                SilverDispatcher.StartThread(() =>
                {
                    DecisionsFramework.ServiceLayer.Services.ContextData.DataPair percentagePair = FolderDataHelper.GetDataElement(folderId, DataName);
                    SilverDispatcher.Send(() =>
                    {
                        
                        this.Percentage = (percentagePair == null || percentagePair.OutputValue == null) ? 0 : Convert.ToDouble(percentagePair.OutputValue);
                        // A zero or negative value hides the whole gauge. Clamping happens later,
                        // so -5 stays hidden but is drawn as 0.
                        if (this.Percentage <= 0)
                            this.LayoutRoot.Visibility = Visibility.Collapsed;
                        else
                            this.LayoutRoot.Visibility = Visibility.Visible;
                       
                        CalculateGaugeValues();

                    });
                });
            
        }





        /// <summary>
        /// Recomputes all gauge geometry from ellipseGrid's current ActualHeight and ActualWidth,
        /// so the result is only meaningful after layout has given the grid a size.
        /// </summary>
        private void CalculateGaugeValues()
        {
            
            double gaugeHeight = ellipseGrid.ActualHeight;

            double gaugeWidth = ellipseGrid.ActualWidth;
            // The radius is half the smaller dimension, so the circle fits. For a 200x120 grid,
            // Center is 60 and the ellipse is 120x120.
            Center = gaugeHeight > gaugeWidth ? gaugeWidth / 2 : gaugeHeight / 2;
            this.outerEllipse.Height = this.outerEllipse.Width = Center * 2;
            Radius = new Point(Center, Center);
            ArcRadius = new Size(Center, Center);
            // The arc starts at the top centre of the circle.
            FirstLine = new Point(Center, 0.0);

            // Values outside 0..100 are clamped before the cases below; 150 is drawn as a full
            // green circle.
            if (Percentage > 100)
                Percentage = 100;
            if (Percentage < 0)
                Percentage = 0;
            outerEllipse.Fill = defaultEllipseFill;
            // At exactly 100 or 0, no arc is drawn; only the ellipse shows, green or default.
            if (Percentage == 100)
            {
                pathFirst.Visibility = pathSecond.Visibility = Visibility.Collapsed;
                
                outerEllipse.Fill = new SolidColorBrush(ColorUtilities.GetColorFromString("#0BD70B"));
            }
            else if (Percentage == 0)
            {
                pathFirst.Visibility =  pathSecond.Visibility =Visibility.Collapsed;

            }
            else
            {

                pathFirst.Visibility = pathSecond.Visibility = Visibility.Visible;
                // Maps 0..100 percent onto degrees measured from the positive x axis, shifted by
                // -90 so 0% sits at the top. With y pointing down, 25% gives 0 degrees, which is
                // the right edge.
                double angleInDegrees = (Percentage) * 3.6 - 90;

                
                // A single arc segment is capped at the bottom point (pi/2), so values over 50%
                // are split into two arcs.
                if (angleInDegrees > 90)
                {
                    Angle = Math.PI / 2;


                } else
                {
                    Angle = (Math.PI) * (angleInDegrees) / 180.0;
                }


                // Point on the circle at Angle. With Center 60 and 25%, this is (120, 60); when
                // capped it is the bottom, (60, 120).
                double x = Center + (Center) * Math.Cos(Angle);
                double y = Center + (Center) * Math.Sin(Angle);


                SecondLine = new Point(x, y);
                // Above 50%, the second path continues from the bottom of the circle to the real
                // end angle. With 75% the angle is 180 degrees and the end point is (0, 60).
                if (angleInDegrees > 90)
                {
                        pathSecond.Visibility = System.Windows.Visibility.Visible;
                        lineLast.Visibility = Visibility.Collapsed;
                        ArcRadius1 = new Size(Center, Center);
                        FirstLine1 = new Point(Center, Center * 2);

                        Angle = (Math.PI) * (angleInDegrees) / 180.0;

                        double xNew1 = Center + (Center) * Math.Cos(Angle);

                        double yNew1 = Center + (Center) * Math.Sin(Angle);


                        SecondLine1 = new Point(xNew1, yNew1);

                }else{
                    // Up to 50%, only the first arc is used, and lineLast runs from the centre to
                    // the arc's end point.
                    pathSecond.Visibility = System.Windows.Visibility.Collapsed;
                    lineLast.Visibility = System.Windows.Visibility.Visible;
                    lineLast.Y1 = lineLast.X1 = Center ;
                    lineLast.X2 = x;
                    lineLast.Y2 = y;
                }
            }


            // Places the percentage text roughly at the vertical middle of the circle, 10 units
            // above the centre.
            this.tbPercentage.Margin = new Thickness(5, Center - 10, 5, 5);

        }

        [PropertyHidden]
        public double Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                OnPropertyChanged("Percentage");
            }
        }
        private double percentage;

        [PropertyHidden]
        public Point Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                OnPropertyChanged("Radius");
            }
        }
        private Point radius;

        [PropertyHidden]
        public Size ArcRadius
        {
            get { return arcRadius; }
            set
            {
                arcRadius = value;
                OnPropertyChanged("ArcRadius");
            }
        }
        private Size arcRadius;

        [PropertyHidden]
        public Point FirstLine
        {
            get { return firstLine; }
            set
            {
                firstLine = value;
                OnPropertyChanged("FirstLine");
            }
        }
        private Point firstLine;

        [PropertyHidden]
        public Point SecondLine
        {
            get { return secondLine; }
            set
            {
                secondLine = value;
                OnPropertyChanged("SecondLine");
            }
        }
        private Point secondLine;

        [PropertyHidden]
        public double Center
        {
            get { return center; }
            set
            {
                center = value;
                OnPropertyChanged("Center");
            }
        }
        private double center;

        [PropertyHidden]
        public Size ArcRadius1
        {
            get { return arcRadius1; }
            set
            {
                arcRadius1 = value;
                OnPropertyChanged("ArcRadius1");
            }
        }
        private Size arcRadius1;

        [PropertyHidden]
        public Point FirstLine1
        {
            get { return firstLine1; }
            set
            {
                firstLine1 = value;
                OnPropertyChanged("FirstLine1");
            }
        }
        private Point firstLine1;

        [PropertyHidden]
        public Point SecondLine1
        {
            get { return secondLine1; }
            set
            {
                secondLine1 = value;
                OnPropertyChanged("SecondLine1");
            }
        }
        private Point secondLine1;

        [PropertyHidden]
        public double Angle
        {
            get { return angle; }
            set
            {
                angle = value;
                OnPropertyChanged("Angle");
            }
        }
        private double angle;




        /// <summary>
        /// Geometry depends on ellipseGrid's actual size, so any resize redraws the gauge.
        /// </summary>
        private void LayoutRoot_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            CalculateGaugeValues();
        }
    }
}
