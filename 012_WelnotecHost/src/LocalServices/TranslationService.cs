using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using DecisionsFramework.ServiceLayer.Services.Translation;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Messaging;
using DecisionsFramework.Utilities.Messaging.Bus;
using NorbeTix.UI;
using NorbeTix.UI.Core;
using DecisionsFramework;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using Welnotec.Core;
using DecisionsFramework.SL;

namespace Welnotec.Host.LocalServices
{
    public sealed class TranslationService : ILocalTranslationService
    {
        public static readonly TranslationService Instance = new TranslationService();

        #region Private fields

        private Log log = new Log("ILocalTranslationService");
        private string userLanguage = null;
        private string accountName = null;
        private Dictionary<string, TranslationData> data = null;

        #endregion

        /// <summary>
        /// Make the constructor private so the singleton is enforced.
        /// </summary>
        private TranslationService() { }

        /// <summary>
        /// Initializes the translation logic. This must be called after the user is logged in, when the welnotec
        /// settings happen. Only sets up the translation for the current logged in user.
        /// </summary>
        internal void Initialize()
        {
            Account a = SilverApplication.Current.GetCurrentAccount();
            // With no language set on the account, nothing is loaded and no listeners are added,
            // so data stays null and GetTranslation returns every text unchanged.
            if (String.IsNullOrWhiteSpace(a.LanguageName))
                return;

            accountName = a.EntityName;
            userLanguage = a.LanguageName;
            NotificationBusRepository.GetBus("TRANSLATION_SERVICE_BUS").
                    AddListener<LanguageTranslationChangedEvent>(
                        OnLanguageTranslationChanged, MessageThreadOption.BackgroundThread);
            NotificationBusRepository.GetBus("TRANSLATION_SERVICE_BUS").
                    AddListener<AccountLanguageChangedEvent>(
                        OnLanguageTranslationChanged, MessageThreadOption.BackgroundThread);

            ClientEventsHandler.Register("TRANSLATION_SERVICE", "TRANSLATION_SERVICE_BUS");
            InitializeLanguageData();
        }

        #region Event handlers

        /// <summary>
        /// Handler is called when we receive a language translation event from the server.
        /// </summary>
        private void OnLanguageTranslationChanged(LanguageTranslationChangedEvent message)
        {
            // Changes for other languages are ignored; only the signed-in user's language is kept
            // in memory.
            if (message == null || message.Language != userLanguage)
                return;

            this.InitializeLanguageData();
            // Announcing the portal settings again (PortalSettingsChanged, which the top bar hears)
            // prompts listeners on the portal bus to redraw with the reloaded strings.
            NotificationBusRepository.GetBus(KnownNotificationBuses.WelnotecNotificationBus).Send(
                new PortalSettingsChanged { PortalSettings = LocalServicesHelper.PortalSettingsService.PortalSettings });
        }

        /// <summary>
        /// Handler is called when we receive an account language change event from the server.
        /// </summary>
        private void OnLanguageTranslationChanged(AccountLanguageChangedEvent message)
        {
            if (message == null || message.AccountName != accountName)
                return;

            // The new language must be stored before reloading, because the load and the later
            // translation-change filter both depend on it.
            this.userLanguage = message.Language;
            this.InitializeLanguageData();
            NotificationBusRepository.GetBus(KnownNotificationBuses.WelnotecNotificationBus).Send(
                new PortalSettingsChanged { PortalSettings = LocalServicesHelper.PortalSettingsService.PortalSettings });
        }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Initializes the data from the language translations, only gets data for the current account's language.
        /// </summary>
        private void InitializeLanguageData()
        {
            TranslationServiceClient client = new TranslationServiceClient();
            // A fresh dictionary is built on every reload, which drops any placeholders added by
            // GetTranslation; strings still missing after a reload are queued again. It is filled
            // off the UI thread and only then replaces the one GetTranslation reads.
            Dictionary<string, TranslationData> loaded = new Dictionary<string, TranslationData>();
            // A null result from the server is treated as an empty set, and entries with no
            // FromString are skipped because they could not be keyed.
            foreach (TranslationData d in (client.GetMyTranslations(SilverServices.Context) ?? new TranslationData[0]).
                        Where(td=>td != null && !String.IsNullOrWhiteSpace(td.FromString)))
            {
                // Assignment rather than Add, so a duplicate FromString replaces the earlier entry
                // instead of throwing.
                loaded[d.FromString] = d;
            }
            data = loaded;
            NotificationBusRepository.GetBus("TRANSLATION_SERVICE_BUS").Send(new LanguageUpdateComplete());
        }

        /// <summary>
        /// Gets the requested string from the current language translation dictionary.
        /// </summary>
        public string GetTranslation(string text)
        {
            // Before Initialize has loaded data, or for blank text, the input is returned as
            // given.
            if (this.data == null || String.IsNullOrWhiteSpace(text))
                return text;

            // The ContainsKey check keeps a lookup for unknown text from throwing; a missing entry
            // falls through to the placeholder path below.
            TranslationData td = text != null && this.data.ContainsKey(text) ? this.data[text] : null;
            if (td == null)
            {
                // if we don't have a translation, add a dummy and then add this to the server translation request queue.
                data[text] = new TranslationData() { FromString = text, NotTranslated = true, TranslatedString = null };
                // The placeholder written just above makes later lookups of the same text take the
                // NotTranslated branch, so each missing string is queued with the server once per
                // load of the dictionary.
                SilverDispatcher.StartThread<string>(this.AddTranslation, text);
                return text;
            }
            else if (td.NotTranslated || String.IsNullOrWhiteSpace(td.TranslatedString))
            {
                // this means we've already sent this to the server and it has not been translated.  Just return the default.
                return text;
            }
            else
                return td.TranslatedString;
        }

        private void AddTranslation(string text)
        {
            if (String.IsNullOrWhiteSpace(text))
                return;

            // This runs on a worker thread, so failures are logged here rather than thrown.
            try
            {
                TranslationServiceClient client = new TranslationServiceClient();
                log.LogDebug(this, "Adding text to be transled: '{0}'.", text);
                client.NeedsTranslation(SilverServices.Context, new string[] { text });
            }
            catch (Exception ex)
            {
                log.LogError(this, ex);
            }
        }

        #endregion

    }

    /// <summary>
    /// This is an event we use internally to notify the portal page (and other pages) that the spelling translation
    /// updates are complete.
    /// </summary>
    internal sealed class LanguageUpdateComplete
    {
    }
}
