using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorbeTix.UI;

namespace Welnotec.Designers.Rules.Containers
{
    /// <summary>
    /// The "any" marker of the graph view: a small block under an "all" group from which its
    /// alternatives hang, with connector lines to either side. Its template (Graph_AnyBlock_Style)
    /// reads the flags below; a click on the template's LayoutRoot raises Click.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(FrameworkElement))]
    public sealed class AnyInfoBlock : ContentControl
    {
        private GlobalPoint mouseDownLocation = null;

        public event Action<AnyInfoBlock> Click;

        /// <summary>
        /// The template's LayoutRoot; menus opened from the block are placed next to it.
        /// </summary>
        public FrameworkElement HitTarget { get; private set; }

        public static readonly DependencyProperty ShowRightConnectorProperty =
            DependencyProperty.Register("ShowRightConnector", typeof(bool), typeof(AnyInfoBlock), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowLeftConnectorProperty =
            DependencyProperty.Register("ShowLeftConnector", typeof(bool), typeof(AnyInfoBlock), new PropertyMetadata(false));
        public static readonly DependencyProperty HasFrontLabelProperty =
            DependencyProperty.Register("HasFrontLabel", typeof(bool), typeof(AnyInfoBlock), new PropertyMetadata(false));
        public static readonly DependencyProperty IsOnCurrentPathProperty =
            DependencyProperty.Register("IsOnCurrentPath", typeof(bool), typeof(AnyInfoBlock), new PropertyMetadata(false));
        public static readonly DependencyProperty IsFailureProperty =
            DependencyProperty.Register("IsFailure", typeof(bool), typeof(AnyInfoBlock), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSuccessProperty =
            DependencyProperty.Register("IsSuccess", typeof(bool), typeof(AnyInfoBlock), new PropertyMetadata(false));

        public bool ShowRightConnector
        {
            get { return (bool)GetValue(ShowRightConnectorProperty); }
            set { SetValue(ShowRightConnectorProperty, value); }
        }

        public bool ShowLeftConnector
        {
            get { return (bool)GetValue(ShowLeftConnectorProperty); }
            set { SetValue(ShowLeftConnectorProperty, value); }
        }

        /// <summary>
        /// True when the block stands first in its group and takes the group's front label.
        /// </summary>
        public bool HasFrontLabel
        {
            get { return (bool)GetValue(HasFrontLabelProperty); }
            set { SetValue(HasFrontLabelProperty, value); }
        }

        /// <summary>
        /// Debug run: the any branch is on the path being executed.
        /// </summary>
        public bool IsOnCurrentPath
        {
            get { return (bool)GetValue(IsOnCurrentPathProperty); }
            set { SetValue(IsOnCurrentPathProperty, value); }
        }

        public bool IsFailure
        {
            get { return (bool)GetValue(IsFailureProperty); }
            set { SetValue(IsFailureProperty, value); }
        }

        public bool IsSuccess
        {
            get { return (bool)GetValue(IsSuccessProperty); }
            set { SetValue(IsSuccessProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.HitTarget != null)
            {
                this.HitTarget.MouseLeftButtonDown -= this.OnHitTargetMouseLeftButtonDown;
                this.HitTarget.MouseLeftButtonUp -= this.OnHitTargetMouseLeftButtonUp;
            }

            this.HitTarget = this.GetTemplateChild("LayoutRoot") as FrameworkElement;

            if (this.HitTarget != null)
            {
                this.HitTarget.MouseLeftButtonDown += this.OnHitTargetMouseLeftButtonDown;
                this.HitTarget.MouseLeftButtonUp += this.OnHitTargetMouseLeftButtonUp;
            }
        }

        private void OnHitTargetMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.mouseDownLocation = e;
            this.HitTarget.CaptureMouse();
            e.Handled = true;
        }

        private void OnHitTargetMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.HitTarget.ReleaseMouseCapture();
            e.Handled = true;

            // A click is a release where the press was; a drag does not count.
            if (this.mouseDownLocation != null && this.mouseDownLocation.Equals((GlobalPoint)e))
            {
                if (this.Click != null)
                    this.Click(this);
            }
            this.mouseDownLocation = null;
        }
    }
}
