/*
 * Hosts the rich-text merge editor for a text merge designer and acts as the editor's data loader
 * for input fields, calculated fields, dynamic trees and factory data. Initialize runs on the UI
 * thread: it takes the session id from the designer, binds the editor to that session, and routes
 * field-extension selection back to the designer. Every loader reads through the text merge edit
 * service using the stored session id, and returns null once there is no session. The list loaders
 * also throw if they are called on the UI thread. Text changes in the editor are re-raised as
 * TextChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI;
using NorbeTix.UI.Controls.RichText;
using NorbeTix.UI.Core;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.SL;

namespace Welnotec.Designers.Text
{
    public partial class TextBuilderHost : ContentControl, IMergeCalculatedDataLoader, IMergeDynamicDataLoader, IMergeFactoryDataLoader
    {
        private string textMergeSessionId;
        private TextMergeDesigner designer;

        /// <summary>
        /// Reading returns the editor's PortableText, while writing sets its Text property, so the
        /// getter and setter use different members of the editor.
        /// </summary>
        public string ContainerText
        {
            get
            {
                return this.mergeEditor.PortableText;
            }
            set
            {
                this.mergeEditor.Text = value;
            }
        }

        public TextBuilderHost()
        {
            InitializeComponent();

            this.Loaded += this.TextBuilderHost_Loaded;
        }

        void TextBuilderHost_Loaded(object sender, RoutedEventArgs e)
        {
            // The editor is pointed at this host once the control has loaded; UpdateLoader repeats
            // the same assignment on demand.
            this.mergeEditor.DataLoader = this;

            this.mergeEditor.RichTextChanged += mergeEditor_RichTextChanged;
        }

        internal void Initialize(TextMergeDesigner designer, string text)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                // Off the UI thread, the call is resent to the UI thread with the same arguments
                // and re-enters this method there.
                SilverDispatcher.Send<TextMergeDesigner, string>(Initialize, designer, text);
            }
            else
            {
                this.designer = designer;
                this.textMergeSessionId = designer.TextMergeSessionId;
                this.mergeEditor.SetTextMergeSession(this.textMergeSessionId);
                this.mergeEditor.OnFieldExtensionSelected = this.OnFieldExtensionSelected;

                // A null or empty text leaves whatever the editor already holds.
                if (!string.IsNullOrEmpty(text))
                { this.ContainerText = text; }
            }
        }

        private void OnFieldExtensionSelected(string fieldExtensionId)
        {
            // A null id means no field extension is selected, so the designer goes back to the
            // text merge's own editing context.
            if (fieldExtensionId == null)
            {
                this.designer.ShowTextMergeEditingContext();
            }
            else
            {
                this.designer.ShowFieldExtensionEditingContext(fieldExtensionId);
            }
        }

        public event EventHandler TextChanged;

        void mergeEditor_RichTextChanged(object sender, EventArgs e)
        {
            // The sender is passed through unchanged, so subscribers see the editor, not this
            // host, as the source.
            if (this.TextChanged != null)
            {
                this.TextChanged(sender, e);
            }
        }

        #region Edit Host

        internal void UpdateLoader()
        {
            mergeEditor.DataLoader = this;
        }
        #endregion Edit Host

        internal void OnTextMergeSessionClosed()
        {
            // With the id cleared, GetLabel and every loader return null from then on.
            textMergeSessionId = null;
        }

        #region IMergeCalculatedDataLoader Members
        bool IMergeDataLoader.IsLoadingAsync
        {
            // Always true; the loaders below are meant to run off the UI thread and throw if
            // called on it.
            get { return true; }
        }

        string IMergeDataLoader.GetLabel(string path)
        {
            // Unlike the loaders, GetLabel calls the service without checking which thread it is
            // on.
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            string label = null;

            var dataDescription = SilverServices.TextMergeEditService.GetInputDataDescriptionByPath(SilverServices.Context, this.textMergeSessionId, path);
            // A description that has no display name yields null, not its Name.
            if (dataDescription != null && !string.IsNullOrEmpty(dataDescription.DisplayName))
            {
                label = dataDescription.DisplayName;
            }

            return label;
        }

        string[] IMergeDataLoader.LoadData(string path)
        {
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            if (SilverDispatcher.IsOnUIThread) { throw new InvalidOperationException("This method can't be called on the UI thread."); }

            // A null, empty or whitespace-only path asks for the top-level inputs; any other path
            // asks for the children of that input.
            var dataDescriptions = string.IsNullOrWhiteSpace(path) ?
                SilverServices.TextMergeEditService.GetInputDataDescriptions(SilverServices.Context, this.textMergeSessionId) :
                SilverServices.TextMergeEditService.GetInputSubDataDescriptions(SilverServices.Context, this.textMergeSessionId, path);

            // Entries marked IsHiddenForMerge are dropped, and only their Name values are
            // returned. Top-level names sort by display name, falling back to Name when it is
            // null; child names keep their SortIndex order. A path of only spaces fetches the
            // top-level inputs but still takes the SortIndex branch, because this test checks only
            // for null or empty.
            if (string.IsNullOrEmpty(path))
            {
                return
                    dataDescriptions
                        .Where(dd => { return !dd.IsHiddenForMerge; })
                        .OrderBy(dd => dd.DisplayName ?? dd.Name)
                        .Select(dd => dd.Name)
                        .ToArray();
            }
            else
            {
                return
                    dataDescriptions
                        .Where(dd => { return !dd.IsHiddenForMerge; })
                        .OrderBy(dd => dd.SortIndex)
                        .Select(dd => dd.Name)
                        .ToArray();
            }
        }

        string[] IMergeCalculatedDataLoader.LoadCalculateData()
        {
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            if (SilverDispatcher.IsOnUIThread) { throw new InvalidOperationException("This method can't be called on the UI thread."); }

            // This request passes no session id; the session check above only decides whether it
            // runs at all.
            return SilverServices.TextMergeEditService.GetCalculatedFields(SilverServices.Context);
        }
        #endregion

        #region IMergeDynamicDataLoader Members

        string[] IMergeDynamicDataLoader.LoadDynamicCategories(string path)
        {
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            if (SilverDispatcher.IsOnUIThread) { throw new InvalidOperationException("This method can't be called on the UI thread."); }

            return SilverServices.TextMergeEditService.GetDynamicTreeCategories(SilverServices.Context, this.textMergeSessionId, path);
        }

        string[] IMergeDynamicDataLoader.LoadDynamicData(string path)
        {
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            if (SilverDispatcher.IsOnUIThread) { throw new InvalidOperationException("This method can't be called on the UI thread."); }

            return SilverServices.TextMergeEditService.GetDynamicTreeDataNodes(SilverServices.Context, this.textMergeSessionId, path);
        }

        #endregion

        #region IMergeFactoryDataLoader Members

        string[] IMergeFactoryDataLoader.LoadFactoryCategories(string path)
        {
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            if (SilverDispatcher.IsOnUIThread) { throw new InvalidOperationException("This method can't be called on the UI thread."); }

            return SilverServices.TextMergeEditService.GetFactoryCategories(SilverServices.Context, this.textMergeSessionId, path);
        }

        string[] IMergeFactoryDataLoader.LoadFactoryData(string path)
        {
            if (string.IsNullOrEmpty(this.textMergeSessionId)) { return null; }

            if (SilverDispatcher.IsOnUIThread) { throw new InvalidOperationException("This method can't be called on the UI thread."); }

            // A null result is replaced with an empty array, so in that case the loader returns an
            // empty array.
            var dataDescriptions = SilverServices.TextMergeEditService.GetFactoryDataDescriptions(SilverServices.Context, this.textMergeSessionId, path) ?? new DecisionsFramework.Design.Flow.Mapping.DataDescription[0];

            // Filtering and ordering match LoadData: at the top level by display name or Name, and
            // at deeper paths by SortIndex.
            if (string.IsNullOrEmpty(path))
            {
                return
                    dataDescriptions
                        .Where(dd => { return !dd.IsHiddenForMerge; })
                        .OrderBy(dd => dd.DisplayName ?? dd.Name)
                        .Select(dd => dd.Name)
                        .ToArray();
            }
            else
            {
                return
                    dataDescriptions
                        .Where(dd => { return !dd.IsHiddenForMerge; })
                        .OrderBy(dd => dd.SortIndex)
                        .Select(dd => dd.Name)
                        .ToArray();
            }
        }
        #endregion
    }
}
