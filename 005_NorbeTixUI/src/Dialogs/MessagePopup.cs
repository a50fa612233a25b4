/*
 * Shows a message popup anchored to a target element. Show builds a MessagePopup on the UI thread,
 * fills in the message, tag name and buttons, and opens a MessagePopupWindow. That window's
 * MessagePopupLayoutStrategy places the content directly below or above the target and centres it
 * horizontally on the target. The caller's closed callback receives the pressed button through
 * MessageDialogResult.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Dialogs
{
    public sealed class MessagePopup : TagMessageDialogBase
    {
        public MessagePopup(UIElement target)
        {
            // The window is created with this popup as its content, so Window is set before Show
            // opens it.
            this.Window = new MessagePopupWindow(this, target) { LayerGroupId = "Dialog" };
        }

        public static MessagePopup Show(UIElement target, string message, string tagname, MessageDialogButton buttons, TagMessageDialogClosedEvent closedAction)
        {
            // Off the UI thread the same call is re-entered through SafeSend, so the popup
            // controls are only created on the UI thread.
            if (DecisionsFramework.SL.SilverDispatcher.IsOnUIThread)
            {
                MessagePopup md = new MessagePopup(target) { Message = message, Tagname = tagname, Buttons = buttons };
                if (closedAction != null)
                    md.Window.Closed += (sender, e) => closedAction(md, new MessageDialogEventArgs(md.MessageDialogResult));

                md.Window.Show();
                md.Loaded += (s, e) => md.Focus();
                return md;
            }
            else
            {
                MessagePopup popup = null;
                // The returned value is whatever the dispatched call assigned to popup; it stays
                // null if that call has not run.
                DecisionsFramework.SL.SilverDispatcher.SafeSend(() => popup = MessagePopup.Show(target, message, tagname, buttons, closedAction)); //Enable show popup while updating ui.

                return popup;
            }
        }
    }

    internal sealed class MessagePopupWindow : SilverWindowBase
    {
        public MessagePopupWindow(MessagePopup content, UIElement target)
            : base(content)
        {
            this.LayoutStrategy = new MessagePopupLayoutStrategy(target);

            Themes.ThemeManager.SetStyleKey(this.Content, "PopupDialogWindow");

            CanMaximize = false;
            CanResize = false;
            CanClose = false;
        }
    }

    internal sealed class MessagePopupLayoutStrategy : ISilverLayerLayoutStrategy
    {
        private UIElement target = null;

        public MessagePopupLayoutStrategy(UIElement target)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            this.target = target;
        }

        public Rect ArrangeContent(FrameworkElement content, Size finalSize)
        {
            // We assume that content is on top level and it coordinate is absolute
            if (this.target == null)
                return new Rect(0, 0, finalSize.Width, finalSize.Height);

            Rect r = new Rect(new Point(0, 0), content.DesiredSize);
            Rect globalPosition = new GlobalRectangle(this.target).GetRect(null);

            bool showDown = true;
            if (globalPosition.Bottom + r.Height > finalSize.Height)
            {
                // Both sides subtract r.Height, so this reduces to Top < finalSize.Height -
                // Bottom: the popup goes below only when there is more room below. E.g. height
                // 600, target 500 to 520, popup 100: 620 > 600, and 500 < 80 is false, so the
                // popup goes above at Y 400.
                showDown = globalPosition.Top - r.Height < finalSize.Height - globalPosition.Bottom - r.Height ;
            }

            if (showDown)
            {
                r.Y = globalPosition.Bottom;
            }
            else
            {
                r.Y = globalPosition.Top - r.Height;
            }

            // Centres the popup on the target, then clamps it to the left and right edges; e.g. a
            // target at 10 that is 40 wide and a popup 100 wide give 30 - 50 = -20, which is
            // clamped to 0.
            r.X = globalPosition.Left + globalPosition.Width / 2 - r.Width / 2;
            if (r.X < 0) r.X = 0;
            if (r.X + r.Width > finalSize.Width) r.X = finalSize.Width - r.Width;

            // Only reached when the popup is wider than finalSize after the right clamp; it is
            // then centred, overhanging both sides equally, e.g. width 800 in 600 gives -100.
            if (r.X < 0) r.X = (finalSize.Width - r.Width) / 2;
            content.Arrange(r);

            return r;
        }
    }
}
