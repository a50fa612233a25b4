/*
 * Base control for a message dialog that shows a message, a quoted tag name and one button per
 * flag set in Buttons. Setting Buttons rebuilds the button panel from the enum's single-flag
 * members. A click parses the button's Tag back into MessageDialogResult and closes the hosting
 * Window by setting DialogResult true. Derived classes such as MessagePopup set Window.
 */
namespace NorbeTix.UI.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using NorbeTix.UI.Controls.Layers;
    using NorbeTix.UI.Themes;

    public partial class TagMessageDialogBase : UserControl
    {
        public TagMessageDialogBase()
        {
            this.InitializeComponent();
        }

        public SilverWindowBase Window { get; protected set; }

        private MessageDialogButton buttons = MessageDialogButton.OK;
        public MessageDialogButton Buttons
        {
            get
            {
                return this.buttons;
            }
            set
            {
                this.buttons = value;
                // Every assignment rebuilds all buttons, even when the value is unchanged.
                this.UpdateView();
            }
        }

        /// <summary>
        /// Stays OK unless a button is clicked, so a window closed any other way reports OK.
        /// </summary>
        private MessageDialogButton messageDialogResult = MessageDialogButton.OK;

        public MessageDialogButton MessageDialogResult
        {
            get { return messageDialogResult; }
            set { messageDialogResult = value; }
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the enum member name set in UpdateView; parsing is case-sensitive.
            string btnRes = ((Button)e.OriginalSource).Tag as string;
            MessageDialogResult = (MessageDialogButton)Enum.Parse(typeof(MessageDialogButton), btnRes, false);
            // Every button closes the window with DialogResult true; which button was pressed is
            // recorded only in MessageDialogResult.
            if(this.Window != null)
                this.Window.DialogResult = true;
        }

        /// <summary>
        /// Returns the names of every single-flag enum member whose bit is set in Buttons, in declaration
        /// order. A zero-valued member always passes the test, since (flags &amp; 0) == 0.
        /// </summary>
        private List<string> GetSelectedButtons()
        {
            List<string> buttonsList = new List<string>();

            int flags = Convert.ToInt32(this.Buttons, System.Globalization.CultureInfo.InvariantCulture);

            var enumValues = new List<object>();
            // Literal fields are exactly the enum members; the instance value__ field is not
            // literal.
            var fields = typeof(MessageDialogButton).GetFields().Where(field => field.IsLiteral);
            foreach (var @field in fields)
            {
                enumValues.Add(@field.GetValue(typeof(MessageDialogButton)));
            }

            foreach (var v in enumValues)
            {
                int vInt = Convert.ToInt32(v);
                // Example with hypothetical members 1, 2 and 3 and flags 3: 1 and 2 pass both
                // tests, while 3 is a subset of flags but fails the single-bit test, since 3 & 2
                // is 2.
                if (vInt == (flags & vInt) && (vInt & (vInt - 1)) == 0)
                    buttonsList.Add(Enum.GetName(typeof(MessageDialogButton), vInt));
            }
            return buttonsList; 
        }

        private void UpdateView()
        {
            var btns = GetSelectedButtons();
            this.buttonsPanel.Children.Clear();
            // Tab order follows enum declaration order, starting at 0.
            int tabIndex = 0;
            foreach (string s in btns)
            {
                Button btn = new Button();
                ThemeManager.SetStyleKey(btn, "Button2");
                btn.Content = s;
                btn.Width = 52;
                btn.Height = 23;
                btn.Margin = new Thickness(5, 12, 5, 0);
                btn.Tag = s;
                btn.Click += this.btn_Click;
                btn.TabNavigation = KeyboardNavigationMode.Once;
                btn.IsTabStop = true;
                btn.TabIndex = tabIndex++;
                this.buttonsPanel.Children.Add(btn);
            }
        }

        public string Message
        {
            get
            {
                return this.lbMessage.Text;
            }
            set
            {
                this.lbMessage.Text = value;
            }
        }

        public string Tagname
        {
            get
            {
                return this.lbTagname.Text;
            }
            set
            {
                // The text is stored with surrounding quotes, so reading Tagname returns the
                // quoted form.
                this.lbTagname.Text = "\"" + value + "\"";
            }
        }

    }
}
