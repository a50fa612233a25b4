/*
 * A button that carries a Folders array and exposes a Corners radius whose rounding follows its
 * position in a group. Setting IsFirst or IsLast raises PropertyChanged and rebuilds Corners
 * through UpdateCorners, which raises its own change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Components.Page
{
    public class FolderButton : Button, INotifyPropertyChanged
    {

        private GotoFolder[] folds;
        public GotoFolder[] Folders
        {
            get { return folds; }
            set { folds = value; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private bool isFirst = true;
        public bool IsFirst
        {
            get { return isFirst; }
            set
            {
                if (isFirst == value) return;
                isFirst = value;
                OnPropertyChanged("IsFirst");
                UpdateCorners();
            }
        }

        private bool isLast = true;
        public bool IsLast
        {
            get { return isLast; }
            set
            {
                if (isLast == value) return;
                isLast = value;
                OnPropertyChanged("IsLast");
                UpdateCorners();
            }
        }

        /// <summary>
        /// Starts at 6 on all corners to match IsFirst and IsLast both starting true, since
        /// UpdateCorners runs only on a change.
        /// </summary>
        private CornerRadius corners = new CornerRadius(6);
        public CornerRadius Corners
        {
            get { return corners; }
            set
            {
                if (corners.Equals(value)) return;
                corners = value;
                OnPropertyChanged("Corners");
            }
        }

        /// <summary>
        /// The first button rounds its left corners and the last its right ones, radius 6. Example:
        /// IsFirst false, IsLast true gives TopRight and BottomRight 6 and the others 0; a button
        /// that is neither is square.
        /// </summary>
        private void UpdateCorners()
        {
            var cr = new CornerRadius(0);
            double sz;
            if (IsFirst)
            {
                cr.TopLeft = sz = 6;
                cr.BottomLeft = sz;
            }
            if (IsLast)
            {
                cr.TopRight = sz = 6;
                cr.BottomRight = sz;
            }
            Corners = cr;
        }
    }
}
