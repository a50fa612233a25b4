/*
 * A command that loads older chat messages in steps, with its parameter a day count: 1, 7, 30, or
 * 0 for all history. Execute fetches messages on a background thread, from the chosen start up to
 * OldestRequestedMessageDate. Back on the UI thread it moves that date back and passes the
 * messages to the callback. CanExecute compares that date with OldestChatMessageDate, which the
 * owner sets, to decide which ranges may still hold unloaded messages. Changing
 * OldestRequestedMessageDate raises CanExecuteChanged so bound buttons re-check; ChatId and both
 * dates must be set before use.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using NorbeTix.UI;
using Welnotec.Core.Helpers;
using DecisionsFramework.ServiceLayer.Utilities;
using DecisionsFramework.ServiceLayer.Services.Chat;
using DecisionsFramework;

namespace Welnotec.Components.Page.Chat
{
    public class GetHistoryCommand : ICommand, System.ComponentModel.INotifyPropertyChanged
    {
        private Action<ChatMessage[]> addMessagesAction;
        private DateTime oldestRequestedMessageDate;
        private DateTime oldestChatMessageDate;
        private const int fromYesterday = 1;
        private const int from7Days = 7;
        private const int from30Days = 30;
        /// <summary>
        /// Zero means no lower bound: Execute then calls the from-beginning history method.
        /// </summary>
        private const int fromBeginning = 0;
        public string ChatId { get; set; }

        public event EventHandler CanExecuteChanged;

        public GetHistoryCommand(Action<ChatMessage[]> addMessagesAction)
        {
            this.addMessagesAction = addMessagesAction;
        }
        /// <summary>
        /// These instance properties expose the day counts so that bindings can supply them as the
        /// command parameter.
        /// </summary>
        public int FromYesterday { get { return fromYesterday; } }
        public int From7Days { get { return from7Days;  } }
        public int From30Days { get { return from30Days; } }
        public int FromBeginning { get { return fromBeginning; } }
        /// <summary>
        /// Set from outside but only read inside, through the private getter; changing it raises no
        /// notification.
        /// </summary>
        public DateTime OldestChatMessageDate 
        { 
            private get 
            { 
                return oldestChatMessageDate; 
            }
            set
            {
                if (value != oldestChatMessageDate)
                {
                    oldestChatMessageDate = value;
                }
            }
        }
        public DateTime OldestRequestedMessageDate 
        { 
            get 
            {
                return oldestRequestedMessageDate; 
            }
            set
            {
                if (value != oldestRequestedMessageDate)
                {
                    oldestRequestedMessageDate = value;
                    this.OnCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Once false, CanExecute returns false for every parameter, and nothing in this class sets
        /// it back to true.
        /// </summary>
        bool isHistoryAvailable = true;
        public bool IsHistoryAvailable
        {
            get
            {
                return this.isHistoryAvailable;
            }
            set
            {
                if (value != this.isHistoryAvailable)
                {
                    this.isHistoryAvailable = value;
                    this.OnPropertyChanged("IsHistoryAvailable");
                }
            }
        }
        public bool CanExecute(object parameter)
        {
            if (!this.isHistoryAvailable)
                return false;

            // When the chat's oldest message is not older than what has been requested, everything
            // is loaded, so history is marked unavailable.
            if (this.OldestChatMessageDate >= this.OldestRequestedMessageDate)
            {
                this.IsHistoryAvailable = false;
                return false;
            }
            // Asked again once the button's CommandParameter (a boxed int) is bound.
            if (!(parameter is int))
                return false;
            // Example with today D, nothing loaded (requested oldest = D) and the chat's oldest
            // message at D-3. Yesterday is enabled since D-1 < D. Seven days is enabled since D-7
            // < D and D-1 > D-3. Thirty days is disabled because D-7 > D-3 fails. All history is
            // disabled because D-30 > D-3 fails.
            int daysCount = (int)parameter;
            if (daysCount == fromBeginning)
            {
                return DateTime.Today.Subtract(TimeSpan.FromDays(from30Days)) > this.OldestChatMessageDate;
            }
            else if (daysCount == from30Days)
            {
                return DateTime.Today.Subtract(TimeSpan.FromDays(from30Days)) < this.OldestRequestedMessageDate && DateTime.Today.Subtract(TimeSpan.FromDays(from7Days)) > this.OldestChatMessageDate;
            }
            else if (daysCount == from7Days)
            {
                return DateTime.Today.Subtract(TimeSpan.FromDays(from7Days)) < this.OldestRequestedMessageDate && DateTime.Today.Subtract(TimeSpan.FromDays(fromYesterday)) > this.OldestChatMessageDate;
            }
            else if (daysCount == fromYesterday)
            {
                return DateTime.Today.Subtract(TimeSpan.FromDays(fromYesterday)) < this.OldestRequestedMessageDate;
            }
            return false;
        }
        public void Execute(object parameter)
        {
            // The parameter must be a boxed int; any other value makes this cast throw.
            int days = (int)parameter;
            ChatMessage[] messages = null;
            // The fetch ends at the oldest date already requested, so each step reaches further
            // back from what is loaded.
            DateTime toTime = this.OldestRequestedMessageDate;
            // Counted from midnight today; for 0 this is today, but then it only becomes the new
            // requested date.
            DateTime fromTime = DateTime.Today.Subtract(TimeSpan.FromDays(days));
            Action getMessages = () =>
            {
                if (days != fromBeginning)
                {
                    messages = SilverServices.ChatService.GetMessageHistory(SilverServices.Context, this.ChatId, fromTime, toTime);
                }
                else
                {
                    messages = SilverServices.ChatService.GetMessageHistoryFromBeginning(SilverServices.Context, this.ChatId, toTime);
                }
                // State changes and the callback run on the UI thread, so CanExecuteChanged and
                // PropertyChanged are raised there.
                SilverInvoker.SafeExecuteUI(() =>
                {
                    if (days == 0)
                        this.IsHistoryAvailable = false;
                    // After a from-beginning load IsHistoryAvailable is already false, so this
                    // date no longer affects CanExecute.
                    this.OldestRequestedMessageDate = fromTime;
                    this.addMessagesAction.Invoke(messages);
                }
                );
            };
            SilverInvoker.SafeExecuteAsync(getMessages);
        }
        private void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged.Invoke(this, new EventArgs());
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
