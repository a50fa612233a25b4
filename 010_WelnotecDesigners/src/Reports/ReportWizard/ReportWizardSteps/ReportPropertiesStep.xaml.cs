/*
 * Runs the report-properties page of a report wizard. The constructor copies the settings from the
 * wizard context's Preview object into check boxes, combo boxes, text boxes and a date picker.
 * Each control's Click, SelectionChanged or LostFocus handler then writes its value back to
 * Preview. Next puts an options step in wizard slot 12, moves forward and calls Save, which moves
 * itself onto a worker thread and sends Preview's values and view flags to the reporting service.
 * A separate helper renders an element into a full-size PNG and a scaled PNG thumbnail.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Welnotec.Designers.Reports.Controls;
using DecisionsFramework.Data.ORMapper;
using NorbeTix.UI.Controls.PropertyGrid;
using static NorbeTix.UI.SilverServices;
using SilverServices = NorbeTix.UI.SilverServices;
using DecisionsFramework.Design.Report.Service.Comunication;
using System.Windows.Media.Imaging;
using ImageTools.IO.Png;
using ImageTools;
using DecisionsFramework.SL;
using DecisionsFramework;
using NorbeTix.UI.Core;
using DecisionsFramework.Utilities.Messaging;
using NorbeTix.UI.Dialogs;
using System.Windows.Media;
using System.Collections.Generic;
using DecisionsFramework.Utilities;
using Welnotec.Editors.Controls;
using System.IO;
using NorbeTix.UI.Controls;

namespace Welnotec.Designers.Reports.ReportWizard.ReportWizardSteps
{
    public partial class ReportPropertiesStep : UserControl
    {
        /// <summary>
        /// Bounding box for thumbnails. The rendered image is scaled to fit inside 250 by 175
        /// pixels while keeping its aspect ratio.
        /// </summary>
        private const int THUMBNAIL_WIDTH = 250, THUMBNAIL_HEIGHT = 175;

        /// <summary>
        /// The owning wizard screen. Its Context.Preview holds every value this step shows and
        /// edits, and Save reads from it, so the screen must have a non-null Context.
        /// </summary>
        ReportWizardScreen rptWizardScreen;
        /// <summary>
        /// Reading this property can change the UI. When the type-name box is empty, the getter
        /// fills it with "Run" plus the preview's name (for example "Sales" becomes "RunSales") and
        /// returns that text.
        /// </summary>
        public string GeneratedDataTypeName
        {
            get
            {
                if (string.IsNullOrEmpty(txtTypeName.Text))
                    txtTypeName.Text = "Run" + rptWizardScreen.Context.Preview.Name;
                return this.txtTypeName.Text;
            }
            set
            {
                if (this.txtTypeName.Text != value)
                    this.txtTypeName.Text = value;

                // The stored text has characters that are not allowed in language names removed
                // (also when the box already holds the value, as when it is left), so the box may
                // end up differing from the value assigned.
                if (txtTypeName.Text != null)
                    this.txtTypeName.Text = StringUtils.StripInvalidCharactersFromLanguageName(this.txtTypeName.Text);

            }
        }
        /// <summary>
        /// The fallback name is used only when the box's Text is null. An empty box returns an
        /// empty string.
        /// </summary>
        public string GeneratedReportApiName
        {
            get
            {
                return this.txtAPIName.Text ?? "Run" + rptWizardScreen.Context.Preview.Name;
            }
            // Every assignment, even one with an unchanged value, also copies the API name into
            // the type-name box. This overwrites any type name typed there.
            set
            {
                if (this.txtAPIName.Text == value)
                {
                    this.txtTypeName.Text = this.txtAPIName.Text;
                    return;
                }
                this.txtAPIName.Text = value;
                this.txtTypeName.Text = this.txtAPIName.Text;


            }
        }
        protected ContextEditor ContextEditor;

        /// <summary>
        /// Created fresh in the constructor. It is the element that GetPreview renders.
        /// </summary>
        public ReportLayout rptLayout;
        public ReportPropertiesStep()
        {

        }
        /// <summary>
        /// Preview is created first when it is missing, so the reads that follow cannot hit null.
        /// Each combo box gets its ItemsSource before its SelectedItem, so the stored value can be
        /// matched against the items.
        /// </summary>
        public ReportPropertiesStep(ReportWizardScreen rptWizardScreen)
        {
            InitializeComponent();
            this.rptLayout = new ReportLayout();
            this.rptWizardScreen = rptWizardScreen;
            if (this.rptWizardScreen.Context.Preview == null)
            {
                this.rptWizardScreen.Context.Preview = new DesignReportResultData();
            }


            cbOrder.ItemsSource = new ORMResultOrder[] {ORMResultOrder.Ascending, ORMResultOrder.Descending};
            // The order-by list holds display-name strings. A stored OrderByField is shown as
            // selected only if it equals one of these names.
            cbOrderBy.ItemsSource = this.rptWizardScreen.Context.AvailableFields.Select(f => f.DisplayName).ToArray();
            cbOrder.SelectedItem = this.rptWizardScreen.Context.Preview.Order;
            if (this.rptWizardScreen.Context.Preview.OrderByField != null)
                cbOrderBy.SelectedItem = this.rptWizardScreen.Context.Preview.OrderByField;
            checkUsePaging.IsChecked = this.rptWizardScreen.Context.Preview.UsePaging;
            checkGenerateAPItoRunReport.IsChecked = this.rptWizardScreen.Context.Preview.GenerateRunApi;

            checkGenerateSteptoRunReport.IsChecked = this.rptWizardScreen.Context.Preview.GenerateRunStep;
            // Writing the box directly, not through GeneratedReportApiName, avoids that setter
            // copying the API name over the type name. The type name is loaded last, at the end of
            // the constructor.
            this.txtAPIName.Text = this.rptWizardScreen.Context.Preview.GeneratedReportApiName ?? string.Empty;
            checkSpecifyOutputTypeName.IsChecked = this.rptWizardScreen.Context.Preview.SpecifyOutputTypeName;
            this.checkEnableSnapshot.IsChecked = this.rptWizardScreen.Context.Preview.EnableSnapshot;
            this.checkRunSnapshotOnSchedule.IsChecked = this.rptWizardScreen.Context.Preview.TakeSnapshotOnSchedule;
            this.checkStartImmediately.IsChecked = this.rptWizardScreen.Context.Preview.SnapshotScheduleStartImmediately;
            this.dpStartOn.SelectedDate = this.rptWizardScreen.Context.Preview.SnapshotScheduleStartOn;
            txtHours.Text = this.rptWizardScreen.Context.Preview.SnapshotScheduleHours.ToString() ?? string.Empty;
            txtMins.Text = this.rptWizardScreen.Context.Preview.SnapshotScheduleMinutes.ToString() ?? string.Empty;
            txtDays.Text = this.rptWizardScreen.Context.Preview.SnapshotScheduleDays.ToString() ?? string.Empty;
            this.txtRowsPerPage.Text = this.rptWizardScreen.Context.Preview.RowsPerPage.ToString() ?? string.Empty;
            txtTypeName.Text = this.rptWizardScreen.Context.Preview.GeneratedDataTypeName ?? string.Empty;



        }

        /// <summary>
        /// The order matters. Slot 12 gets a new OptionsStep built from this screen and becomes the
        /// current step. CurrentStep is then replaced by whatever NavigateToNextVisibleStep(true)
        /// returns. Save runs last and leaves the UI thread at once, so saving continues while the
        /// next step is shown.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Send over the step options. 
            this.rptWizardScreen.ReportWizard.Steps[12].UI = new OptionsStep(this.rptWizardScreen);

            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.Steps[12];
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToNextVisibleStep(true);

            this.Save();
        }

        #region UI Printing

        /// <summary>
        /// The out arguments are passed in signature order (thumbnail, then preview), but the
        /// returned Storage holds the preview first and the thumbnail second.
        /// </summary>
        private Storage<byte[], byte[]>GetPreview()
        {
            byte[] preview, thumbnail;
            GetPreviewAndThumbnail(rptLayout, out thumbnail, out preview);
            return new Storage<byte[], byte[]>(preview, thumbnail);
        }
        /// <summary>
        /// Produces two PNGs. The first is the container at its actual size, rounded up to whole
        /// pixels. The second is the same content scaled to fit the thumbnail box. Any extra views
        /// are drawn over the container in both images.
        /// </summary>
        void GetPreviewAndThumbnail(FrameworkElement container, out byte[] thumb, out byte[] preview, params FrameworkElement[] views)
        {
            var pngEncoder = new PngEncoder();
            int width = (int)Math.Ceiling(container.ActualWidth);
            int height = (int)Math.Ceiling(container.ActualHeight);
            // Very large content yields two empty arrays instead of images. For example, 4000 by
            // 3000 is 12,000,000 pixels, which is over the limit.
            if (width * height > 10000000)
            {
                thumb = new byte[0];
                preview = new byte[0];
                return;
            }

            // At 96 dpi, one device-independent unit maps to one bitmap pixel, so the bitmap
            // matches the container's size.
            var wb = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
            var bg = new Rectangle
            {
                Fill = new SolidColorBrush(Colors.White),
                Width = container.ActualWidth,
                Height = container.ActualHeight
            };

            // A white rectangle is drawn first so that transparent areas of the container come out
            // white in the PNG.
            wb.Render(bg, null);
            wb.Render(container, null);
            foreach (FrameworkElement element in views ?? new FrameworkElement[0])
            {
                wb.Render(element, null);
            }
            // Invalidate pushes the rendered elements into the bitmap's pixels before they are
            // copied out by ToImage.
            wb.Invalidate();
            ImageTools.ExtendedImage img = wb.ToImage();

            using (var stream = new MemoryStream())
            {
                pngEncoder.Encode(img, stream);
                preview = stream.ToArray();
            }
            // A zero-sized image gives a 0 by 0 bitmap, which is still encoded below as the
            // thumbnail.
            if (img.PixelWidth == 0 || img.PixelHeight == 0)
            {
                wb = new WriteableBitmap(0, 0, 96, 96, PixelFormats.Pbgra32, null);
            }
            else
            {
                int thumbWidth;
                int thumbHeight;

                thumbWidth = THUMBNAIL_WIDTH;
                // The image is fitted to the width first and then capped by the height, using
                // integer division. For example, a 1000 by 800 image gives a height of
                // 800*250/1000 = 200, which exceeds 175. The height becomes 175 and the width
                // 1000*175/800 = 218.
                thumbHeight = img.PixelHeight * THUMBNAIL_WIDTH / img.PixelWidth;
                if (thumbHeight > THUMBNAIL_HEIGHT)
                {
                    thumbHeight = THUMBNAIL_HEIGHT;
                    thumbWidth = (img.PixelWidth * THUMBNAIL_HEIGHT) / img.PixelHeight;
                }
                var matrix = new ScaleTransform
                {
                    ScaleX = (double)(thumbWidth) / container.ActualWidth,
                    ScaleY = (double)(thumbHeight) / container.ActualHeight
                };
                // Both axes use the smaller scale so the aspect ratio is kept. Truncation can make
                // the two scales differ slightly: 218/1000 = 0.218 and 175/800 = 0.21875, so 0.218
                // is used.
                matrix.ScaleX = Math.Min(matrix.ScaleX, matrix.ScaleY);
                matrix.ScaleY = matrix.ScaleX;

                Transform transform = matrix;
                // When the container carries a matrix render transform, its X and Y scale factors
                // are divided out before the thumbnail scale is applied. For example, M11 = 2
                // gives a reverse scale of 0.5. The group applies the reverse scale first and the
                // thumbnail scale second.
                if (container.RenderTransform is MatrixTransform)
                {
                    
                    ScaleTransform reversed = new ScaleTransform
                    {
                        ScaleX = 1d / ((MatrixTransform)container.RenderTransform).Matrix.M11,
                        ScaleY = 1d / ((MatrixTransform)container.RenderTransform).Matrix.M22,
                    };
                    TransformGroup tg = new TransformGroup();
                    tg.Children.Add(reversed);
                    tg.Children.Add(matrix);
                    transform = tg;
                }
                wb = new WriteableBitmap(Convert.ToInt32(thumbWidth), Convert.ToInt32(thumbHeight), 96, 96, PixelFormats.Pbgra32, null);
                var bgThumb = new Rectangle
                {
                    Width = thumbWidth,
                    Height = thumbHeight,
                    StrokeThickness = 0,
                    Fill = new SolidColorBrush(Colors.White)

                };
                // The white background is again drawn before the content, now at thumbnail size,
                // so the thumbnail also has no transparent areas.
                wb.Render(bgThumb, null);
                wb.Render(container, transform);

                foreach (FrameworkElement element in views)
                {
                    wb.Render(element, transform);
                }
                wb.Invalidate();
            }
            // At this point wb is either the rendered thumbnail or the empty 0 by 0 bitmap. Its
            // PNG bytes become the thumbnail output.
            img = wb.ToImage();
            using (var stream = new MemoryStream())
            {
                pngEncoder.Encode(img, stream);
                thumb = stream.ToArray();
            }
        }
        #endregion UI Printing

        /// <summary>
        /// When called on the UI thread, Save starts itself again on a new thread and returns. The
        /// service calls therefore never block the UI, and Preview is read from that worker thread.
        /// </summary>
        void Save()
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(Save);
                return;
            }

            try
            {
                NotificationBusRepository.Send("ReportWizard Notification Bus", "Saving");
                // Each view flag on the screen chooses whether that view's merge data is sent.
                // Views that are not selected send null, or an empty array for the grouped
                // columns.
                ReportClientData clientData = null;
                /* Set Row Render Information */

                clientData = new ReportClientData
                {
                    GroupedCols = rptWizardScreen.IsGrid ? rptWizardScreen.GroupedColumns.ToArray() : new string[] { },
                    TextMergeData = rptWizardScreen.IsText ? rptWizardScreen.PreviewMergeTextData : null,
                    BlurbMergeData = rptWizardScreen.IsList ? rptWizardScreen.PreviewMergeListData : null,
                    SummaryMergeData = rptWizardScreen.IsPreview ? rptWizardScreen.PreviewMergeData : null,
                    ShowDataView = rptWizardScreen.IsGrid,
                    ShowMatrixView = rptWizardScreen.IsMatrix,
                    ShowTextSummaryView = rptWizardScreen.IsText,
                    ShowBlurbSummaryView = rptWizardScreen.IsList,
                    ShowRowSummaryView = rptWizardScreen.IsPreview
                };
                // This check runs inside the try block, so a missing context ends up in the error
                // popup, and "Saved" is not sent.
                if (rptWizardScreen.Context == null)
                    throw new InvalidOperationException("No report context loaded.");

                ReportPropertyData rptProperties = null;
                rptProperties = new ReportPropertyData()
                {
                    EnableSnapshot = rptWizardScreen.Context.Preview.EnableSnapshot,
                    GenerateRunApi = rptWizardScreen.Context.Preview.GenerateRunApi,
                    GeneratedReportApiName = rptWizardScreen.Context.Preview.GeneratedReportApiName,
                    GenerateRunStep = rptWizardScreen.Context.Preview.GenerateRunStep,
                    SpecifyOutputTypeName = rptWizardScreen.Context.Preview.SpecifyOutputTypeName,
                    GeneratedDataTypeName = rptWizardScreen.Context.Preview.GeneratedDataTypeName,
                    UsePaging = rptWizardScreen.Context.Preview.UsePaging,
                    RowsPerPage = rptWizardScreen.Context.Preview.RowsPerPage,
                    Order = rptWizardScreen.Context.Preview.Order,
                    OrderByField = rptWizardScreen.Context.Preview.OrderByField,
                    TakeSnapshotOnSchedule = rptWizardScreen.Context.Preview.TakeSnapshotOnSchedule,
                    SnapshotScheduleStartImmediately = rptWizardScreen.Context.Preview.SnapshotScheduleStartImmediately,
                    SnapshotScheduleStartOn = rptWizardScreen.Context.Preview.SnapshotScheduleStartOn,
                    SnapshotScheduleHours = rptWizardScreen.Context.Preview.SnapshotScheduleHours,
                    SnapshotScheduleMinutes = rptWizardScreen.Context.Preview.SnapshotScheduleMinutes,
                    SnapshotScheduleDays = rptWizardScreen.Context.Preview.SnapshotScheduleDays,

                };
                // The context ID returned here, rather than the screen's ReportContextID, is used
                // for the next two calls. The order is: properties first, then client data, then
                // the save.
                string contextID = ReportingService.SaveReportProperties(SilverServices.Context, this.rptWizardScreen.ReportContextID, rptProperties);
                ReportingService.UpdateClientData(SilverServices.Context, contextID, clientData);
                ReportingService.SaveReport(SilverServices.Context, contextID);
                ClientEventsHandler.GetNow();
                NotificationBusRepository.Send("ReportWizard Notification Bus", "Saved");
            }
            catch (Exception exc)
            {
                // Any failure in the service calls is shown to the user instead of being rethrown.
                // The "Saving" notice has already gone out, but "Saved" does not.
                SilverErrorPopup.ShowExeption(exc);
            }
        }

        /// <summary>
        /// Going back does not save. Values already written to Preview by the handlers remain
        /// there.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.CurrentStep = this.rptWizardScreen.ReportWizard.NavigateToPreviousVisibleStep();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The wizard closes only on Yes. WindowCloseState is set before Close is called.
            MessageDialog.Show("ReportWizard Cancellation", "Are you sure you want to cancel the ReportWizard", MessageDialogButton.YesNo, MessageDialogIcon.Error, (s, a) =>
            {
                if (a.MessageDialogResult == MessageDialogButton.Yes)
                {
                    this.rptWizardScreen.WindowCloseState = true;
                    this.rptWizardScreen.Close();
                }
            });
        }

        /// <summary>
        /// IsChecked is a nullable bool, and an indeterminate state is stored as false. The other
        /// check-box handlers below follow the same pattern.
        /// </summary>
        private void checkGenerateAPItoRunReport_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.GenerateRunApi = this.checkGenerateAPItoRunReport.IsChecked ?? false;
        }

        private void checkGenerateSteptoRunReport_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.GenerateRunStep = this.checkGenerateSteptoRunReport.IsChecked ?? false;
        }

        private void checkSpecifyOutputTypeName_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.SpecifyOutputTypeName = this.checkSpecifyOutputTypeName.IsChecked ?? false;
        }

        private void checkEnableSnapshot_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.EnableSnapshot = this.checkEnableSnapshot.IsChecked ?? false;
        }

        private void checkUsePaging_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.UsePaging = this.checkUsePaging.IsChecked ?? false;
        }

        private void txtRowsPerPage_LostFocus(object sender, RoutedEventArgs e)
        {
            // Blank or non-numeric input leaves the previous row count in place.
            int rowsPerPage;
            if (int.TryParse(txtRowsPerPage.Text, out rowsPerPage))
                this.rptWizardScreen.Context.Preview.RowsPerPage = rowsPerPage;
        }

        /// <summary>
        /// A null selection, as when the selection is cleared, leaves the stored order unchanged.
        /// </summary>
        private void cbOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbOrder.SelectedItem != null)
                this.rptWizardScreen.Context.Preview.Order = (ORMResultOrder)cbOrder.SelectedItem;
        }

        /// <summary>
        /// The items are display-name strings, so the cast never fails for a selected item.
        /// Clearing the selection keeps the previous field.
        /// </summary>
        private void cbOrderBy_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbOrderBy.SelectedItem != null)
                this.rptWizardScreen.Context.Preview.OrderByField = cbOrderBy.SelectedItem as string;
        }

        /// <summary>
        /// Going through the setter also copies this name into the type-name box. However,
        /// Preview.GeneratedDataTypeName is not updated until that box loses focus.
        /// </summary>
        private void txtAPIName_LostFocus(object sender, RoutedEventArgs e)
        {
            this.GeneratedReportApiName = txtAPIName.Text;
            this.rptWizardScreen.Context.Preview.GeneratedReportApiName = this.GeneratedReportApiName;
        }

        /// <summary>
        /// Going through the property strips invalid characters, and the getter supplies a default.
        /// If the box is cleared and Preview.Name is "Sales", "RunSales" is stored.
        /// </summary>
        private void txtTypeName_LostFocus(object sender, RoutedEventArgs e)
        {
            this.GeneratedDataTypeName = txtTypeName.Text;
            this.rptWizardScreen.Context.Preview.GeneratedDataTypeName = this.GeneratedDataTypeName;
        }

        private void txtHours_LostFocus(object sender, RoutedEventArgs e)
        {
            // The hour, minute and day boxes accept only 0 to 255; empty or non-numeric text leaves
            // the previous value in place.
            byte hours;
            if (byte.TryParse(txtHours.Text, out hours))
                this.rptWizardScreen.Context.Preview.SnapshotScheduleHours = hours;
        }

        /// <summary>
        /// Values over 255, such as "300", fail to parse here and keep the previous minutes.
        /// </summary>
        private void txtMins_LostFocus(object sender, RoutedEventArgs e)
        {
            byte mins;
            if (byte.TryParse(txtMins.Text, out mins))
                this.rptWizardScreen.Context.Preview.SnapshotScheduleMinutes = mins;
        }

        private void txtDays_LostFocus(object sender, RoutedEventArgs e)
        {
            byte days;
            if (byte.TryParse(txtDays.Text, out days))
                this.rptWizardScreen.Context.Preview.SnapshotScheduleDays = days;
        }

        private void checkStartImmediately_Click(object sender, RoutedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.SnapshotScheduleStartImmediately = this.checkStartImmediately.IsChecked ?? false;
        }

        /// <summary>
        /// Clearing the picker stores default(DateTime) rather than leaving the previous start
        /// date.
        /// </summary>
        private void dpStartOn_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.rptWizardScreen.Context.Preview.SnapshotScheduleStartOn = this.dpStartOn.SelectedDate.GetValueOrDefault();
        }

    }
}
