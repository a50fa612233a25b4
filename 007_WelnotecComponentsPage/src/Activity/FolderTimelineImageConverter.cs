/*
 * Converts a FolderTimelineImageType into a BitmapImage loaded from a relative image path, so a
 * binding can show the icon for a timeline entry. It converts one way only: ConvertBack always
 * returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Welnotec.Components.Page.Activity {
    public class FolderTimelineImageConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null value yields null, so no image is shown.
            if (value != null) {
                // The boxed value is unboxed to the enum, so a value of an unrelated type throws
                // here rather than falling through to the default icon.
                FolderTimelineImageType imageType = (FolderTimelineImageType)value;
                string path;
                switch (imageType) {
                    case FolderTimelineImageType.Current:
                        path = "Images/type-task_current.png";
                        break;
                    case FolderTimelineImageType.Late:
                        path = "Images/type-task_late.png";
                        break;
                    case FolderTimelineImageType.Pending:
                        path = "Images/type-task_pending.png";
                        break;
                    case FolderTimelineImageType.Completed:
                        path = "Images/type-task_completed.png";
                        break;
                    case FolderTimelineImageType.Comment:
                        path = "Images/type-comment.png";
                        break;
                    case FolderTimelineImageType.Document:
                        path = "Images/type-document.png";
                        break;
                    case FolderTimelineImageType.StateChange:
                        path = "Images/type-state_change.png";
                        break;
                    // Any value not listed above, including an undefined numeric value, gets the
                    // generic info icon.
                    default:
                        path = "Images/type-info.png";
                        break;
                }
                // A new BitmapImage is created on every call; nothing is cached. The relative URI
                // is resolved by the framework against the application's base location.
                return new BitmapImage(new Uri(path, UriKind.Relative));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
