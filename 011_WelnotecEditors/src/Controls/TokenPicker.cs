/*
 * A property grid editor that lets the user pick a stored token by its entity name and writes the
 * chosen token's id as the property value. The combo box starts disabled. On the first Loaded
 * event the tokens are fetched on a background thread. The UI thread then enables the combo if any
 * tokens came back, selects the current value and shows the combo. ReadValue and the selection
 * handler do nothing while the combo is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Decisions.OAuth;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;

using System;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Controls;

namespace Welnotec.Editors.Controls
{
    public sealed class TokenPicker : LabeledEditorBase
    {
        private SilverComboBox combo;
        /// <summary>
        /// Each entry pairs a token id (Item1, the stored value) with an entity name (Item2, the
        /// text shown).
        /// </summary>
        private readonly List<Tuple<string, string>> availableTokens;
        private Dictionary<string, string> tokens;

        public TokenPicker()
        {
            availableTokens = new List<Tuple<string, string>>();

            combo = new SilverComboBox { IsEnabled = false, HorizontalAlignment = HorizontalAlignment.Stretch };
            combo.ItemsSource = availableTokens;
            combo.DisplayMemberPath = "Item2";
            combo.SelectionChanged += this.OnComboSelectionChanged;

            Loaded += OnLoaded;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            tokens = provider.GetEditorConfigurationValue<Dictionary<string, string>>(context.NodePath, "tokens");
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            if (!combo.IsEnabled)
                return;

            try
            {
                // Detached while the selection is set from the property, so syncing the combo does
                // not write the value straight back. The finally block reattaches it even if
                // reading fails.
                combo.SelectionChanged -= this.OnComboSelectionChanged;

                string value = this.GetValue<string>();

                // A value that matches no token yields null and clears the selection.
                combo.SelectedItem = this.availableTokens.FirstOrDefault(item => item.Item1 == value);
            }
            finally
            {
                combo.SelectionChanged += this.OnComboSelectionChanged;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;

            LoadTokens();
        }

        private void LoadTokens()
        {
            // When called on the UI thread, the method restarts itself on a worker thread so the
            // service call does not block the UI.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.LoadTokens);
                return;
            }
            
            var proxy = new OAuthTokenServiceClient();

            this.availableTokens.AddRange(proxy.GetAllTokens().Select(t => new Tuple<string, string>(t.TokenId, t.EntityName)));

            SilverDispatcher.Send(
                () =>
                {
                    combo.IsEnabled = availableTokens.Count > 0;

                    this.ReadValue();

                    this.Content = combo;
                });
        }

        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!combo.IsEnabled)
                return;

            this.SetValue();
        }

        private void SetValue()
        {
            Tuple<string, string> item = (Tuple<string, string>)combo.SelectedItem;

            // No selection is stored as an empty string, not null.
            this.SetValue(item == null ? string.Empty : item.Item1);
        }
    }
}
