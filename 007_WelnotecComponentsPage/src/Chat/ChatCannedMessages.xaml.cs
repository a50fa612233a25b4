/*
 * A child window that lists canned chat messages. Choosing one raises SelectionChanged with the
 * chosen message as sender, then closes the window. The array constructor loads the XAML, binds
 * the messages to the list and subscribes to its selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls;
using NorbeTix.UI;

namespace Welnotec.Components.Page.Chat
{
    public partial class ChatCannedMessages : SilverChildWindow, IPersistPopupSize
    {
        public event EventHandler SelectionChanged;
        public ChatCannedMessages()
        {
            
        }
        public ChatCannedMessages(string[] messages)
        {
            InitializeComponent();
            this.lstCannedMessages.ItemsSource = messages;
            this.lstCannedMessages.SelectionChanged += this.lstCannedMessages_SelectionChanged;
        }

        private void lstCannedMessages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                // SelectedIndex is -1 when the selection is cleared, so that change neither raises
                // the event nor closes the window.
                if (listBox.SelectedIndex != -1)
                {
                    if (this.SelectionChanged != null)
                    {
                        // The picked message is passed as the sender and the event arguments are
                        // null; handlers must read the sender.
                        this.SelectionChanged.Invoke(listBox.SelectedItem, null);
                    }
                    this.Close();
                }
            }
        }
        public string WindowId
        {
            get
            {
                // A fixed identifier supplied for IPersistPopupSize, the same for every instance.
                return "ChatCannedMessages";
            }
        }

    }
}
