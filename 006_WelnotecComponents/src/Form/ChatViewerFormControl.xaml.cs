/*
 * Content control listing chat messages: its listBox shows AllMessages, so wrappers added to that
 * collection appear as they are added.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

using DecisionsFramework.ServiceLayer.Services.Chat;

namespace Welnotec.Components.Form
{
    public partial class ChatViewer : ContentControl
    {
        internal ObservableCollection<ChatMessageWrapper> AllMessages = new ObservableCollection<ChatMessageWrapper>();

        public ChatViewer()
        {
            InitializeComponent();

            this.listBox.ItemsSource = this.AllMessages;
        }
    }
}
