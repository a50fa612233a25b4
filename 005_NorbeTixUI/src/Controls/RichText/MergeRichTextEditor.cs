/*
 * Extends the rich text editor so merge fields appear as non-editable inline spans that survive
 * the HTML round trip: plain data fields become input elements with a name attribute, and field
 * extensions become xfield elements with id and label attributes. Fields enter the document in
 * three ways: pasting a bracketed key, choosing from a lazily created data picker layer, or
 * internal calls. Key lookups and server registration run on a background thread through
 * SilverDispatcher.StartSafeThread, and document edits are sent back to the UI thread with
 * SafeSend. Clicking a field selects it and opens a context menu to replace, edit or delete it.
 */
namespace NorbeTix.UI.Controls.RichText {
    using C1.Silverlight.RichTextBox;
    using C1.Silverlight.RichTextBox.Documents;
    using C1.Silverlight.SpellChecker;
    using NorbeTix.UI.Controls.RichText.Internal;
    using DecisionsFramework.Design.Text;
    using DecisionsFramework.SL;
    using C1.Silverlight.RichTextBox.Tools;
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;

    public sealed class MergeRichTextEditor : RichTextEditor {
        /// <summary>
        /// Matches text that is one bracketed token with no nested brackets: for "[Order Total]"
        /// group 1 is "Order Total", while "[a][b]" and "[[a]]" do not match.
        /// </summary>
        private const string SINGLE_FIELD_REGEX = @"^\[([^\[\]]+)\]$";

        /// <summary>
        /// Called with null on each left-button release over the editor, then with the
        /// FieldExtensionID when the click lands on a field extension, so listeners can clear their
        /// state before a new selection.
        /// </summary>
        public Action<string> OnFieldExtensionSelected;

        /// <summary>
        /// When empty, Data and CalculatedData fields are inserted as plain data fields instead of
        /// being registered as field extensions with the text merge service.
        /// </summary>
        public string TextMergeSessionId { get; set; }

        private MergeEditorNodeModel dataModelRoot = null;
        private MergeDataPickerLayer dataPicker = null;
        private MergeFieldExtensionEditorLayer fieldExtensionEditor = null;

        public MergeRichTextEditor() {
            // ConvertingHtmlNode turns input and xfield tags into field runs on load, and the
            // other two handlers write field runs back as those tags on save.
            this.rte.HtmlFilter.ConvertingHtmlNode += OnHtmlFilterConvertingHtmlNode;
            this.rte.HtmlFilter.ConvertingTextElement += OnHtmlFilterConvertingTextElement;
            this.rte.HtmlFilter.ConvertedTextElement += OnHtmlFilterConvertedTextElement;

            // Registered with handledEventsToo set to true so the click still reaches
            // OnMouseButtonUp after the rich text box has handled it.
            this.rte.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseButtonUp), true);

            this.rte.ClipboardPasting += rte_ClipboardPasting;
        }

        private void rte_ClipboardPasting(object sender, ClipboardEventArgs e) {
            // The default paste goes ahead unless the clipboard text is a single bracketed key.
            e.Handled = false;

            var clipboardValue = Clipboard.GetText();

            if (String.IsNullOrWhiteSpace(clipboardValue)) {
                return;
            }

            // Trimming lets "  [Name]  " still count as a single field.
            clipboardValue = clipboardValue.Trim();

            var singleFieldRegex = new Regex(SINGLE_FIELD_REGEX, RegexOptions.Singleline);

            if (singleFieldRegex.IsMatch(clipboardValue)) {
                var possibleFieldKey = singleFieldRegex.Match(clipboardValue).Groups[1].Value.Trim();

                // Marking the event handled suppresses the normal paste. The key is then inserted
                // by one of the branches below, either as a field or as plain text.
                e.Handled = true;

                // The loaders are called off the UI thread; InsertField and InsertText hand the
                // document edit back to the UI thread themselves.
                SilverDispatcher.StartSafeThread(() => {
                    // see if this is actually a reference to a calculated data item
                    if (this.CalculatedDataCanBeLoaded(possibleFieldKey)) {
                        InsertField(possibleFieldKey, MergeEditorNodeType.CalculatedData);
                        return;
                    }

                    // see if the field exists in a data category
                    string dataKey;
                    string category;

                    MergeEditorNodeType fieldType;

                    // A key that splits into category and field is checked only in that category,
                    // and if it is not found there the flat list is not tried. Only a key that
                    // does not split is checked against the uncategorised list.
                    if (TextMergeVariableTreeHelper.TryToGetCategoryAndField(possibleFieldKey, out category, out dataKey)) {
                        if (this.DataCanBeLoaded(category, dataKey, out fieldType)) {
                            InsertField(possibleFieldKey, fieldType);
                            return;
                        }
                    }
                    // see if the field exists in a flat data list
                    else if (this.DataCanBeLoaded(null, possibleFieldKey, out fieldType)) {
                        InsertField(possibleFieldKey, fieldType);
                        return;
                    }

                    // Unknown keys are inserted without their brackets, as a non-editable text
                    // span.
                    InsertText(possibleFieldKey);
                });
            }
        }

        /// <summary>
        /// Checks the plain, dynamic and factory lists in that order and reports the type of the
        /// first list holding the field; fieldType is only meaningful when true is returned.
        /// Dynamic fields come back as DynamicData, which CreateElement never registers with the
        /// service, while plain and factory fields come back as Data.
        /// </summary>
        private bool DataCanBeLoaded(string category, string field, out MergeEditorNodeType fieldType) {
            fieldType = MergeEditorNodeType.Data;

            // See if the field is a plain old data field
            var dataFields = this.DataModelRoot.DataLoader.LoadData(category);

            // DataModelRoot and its DataLoader must be set before a paste. A null list counts as
            // not found.
            if (dataFields != null && dataFields.Contains(field)) {
                return true;
            }
            else {
                // See if the field is a dynamic data field
                var dyanmicDataLoader = this.DataModelRoot.DataLoader as IMergeDynamicDataLoader;

                if (dyanmicDataLoader != null) {
                    dataFields = dyanmicDataLoader.LoadDynamicData(category);

                    // Set before the check; if the field is missing here and a factory loader
                    // exists, that branch resets it to Data.
                    fieldType = MergeEditorNodeType.DynamicData;

                    if (dataFields != null && dataFields.Contains(field)) {
                        return true;
                    }
                }

                // See if the field is a factory data field
                var factoryDataLoader = this.DataModelRoot.DataLoader as IMergeFactoryDataLoader;

                if (factoryDataLoader != null) {
                    dataFields = factoryDataLoader.LoadFactoryData(category);

                    fieldType = MergeEditorNodeType.Data;

                    if (dataFields != null && dataFields.Contains(field)) {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True only when the loader also implements IMergeCalculatedDataLoader and its list
        /// contains the exact key.
        /// </summary>
        private bool CalculatedDataCanBeLoaded(string field) {
            var calculatedFieldLoader = this.DataModelRoot.DataLoader as IMergeCalculatedDataLoader;

            if (calculatedFieldLoader != null) {
                var fields = calculatedFieldLoader.LoadCalculateData();

                return fields != null && fields.Contains(field);
            }

            return false;
        }

        /// <summary>
        /// Runs per HTML node while loading. An input with a name becomes a DataFieldUIElement, and
        /// an xfield with an id becomes a FieldExtensionUIElement; tags lacking those attributes
        /// get the default conversion.
        /// </summary>
        private void OnHtmlFilterConvertingHtmlNode(object sender, ConvertingHtmlNodeEventArgs e) {
            var htmlElement = e.HtmlNode as C1HtmlElement;

            if (htmlElement != null) {
                if (htmlElement.Name == "input") {
                    if (htmlElement.Attributes.ContainsKey("name")) {
                        DataFieldUIElement element = new DataFieldUIElement {
                            FieldKey = htmlElement.Attributes["name"],
                        };
                        AddElement(element, e);
                    }
                }
                else if (htmlElement.Name == "xfield") {
                    if (htmlElement.Attributes.ContainsKey("id")) {
                        FieldExtensionUIElement element = new FieldExtensionUIElement {
                            FieldExtensionID = htmlElement.Attributes["id"],
                            Label = htmlElement.Attributes["label"]
                        };
                        AddElement(element, e);
                    }
                }
            }
        }

        /// <summary>
        /// If the parent is already a span, the run joins it and the event is not marked handled.
        /// Otherwise the run is wrapped in a non-editable span with an arrow cursor, the same
        /// wrapper InsertField builds, and the node is marked handled.
        /// </summary>
        private void AddElement(C1Run element, ConvertingHtmlNodeEventArgs e) {
            if (e.Parent is C1Span) {
                e.Parent.Children.Add(element);
            }
            else {
                var span = new C1Span {
                    IsEditable = false,
                    Cursor = Cursors.Arrow
                };

                span.Inlines.Add(element);
                e.Parent.Children.Add(span);

                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs per element while saving to HTML, writing an unstyled field run as a single input
        /// or xfield tag. Styled runs keep the default conversion and are rewritten afterwards by
        /// OnHtmlFilterConvertedTextElement.
        /// </summary>
        private void OnHtmlFilterConvertingTextElement(object sender, ConvertingTextElementEventArgs e) {
            if (e.TextElement is DataFieldUIElement) {
                var element = (e.TextElement as DataFieldUIElement);

                if (element.Style.Keys.Count == 0) {
                    C1HtmlElement field = new C1HtmlElement("input");
                    field.Attributes.Add("name", element.FieldKey);

                    e.Parent.Add(field);
                    e.Handled = true;
                }
            }
            else if (e.TextElement is FieldExtensionUIElement) {
                var element = (e.TextElement as FieldExtensionUIElement);

                if (element.Style.Keys.Count == 0) {
                    C1HtmlElement field = new C1HtmlElement("xfield");
                    field.Attributes.Add("id", element.FieldExtensionID);
                    field.Attributes.Add("label", element.Label);

                    e.Parent.Add(field);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs after an element is converted. It first drops empty child spans, then for field
        /// runs it empties each produced HTML element and puts one input or xfield tag inside, so a
        /// styled field keeps its wrapper but holds the field tag.
        /// </summary>
        private void OnHtmlFilterConvertedTextElement(object sender, ConvertedTextElementEventArgs e) {
            var emptyNodes = new List<C1TextElement>();

            // Empty spans are collected first and removed afterwards, so the children collection
            // is not changed while it is being indexed.
            for (var i = 0; i < e.TextElement.Children.Count; i++) {
                if (e.TextElement.Children[i] is C1Span && e.TextElement.Children[i].Children.Count == 0) {
                    emptyNodes.Add(e.TextElement.Children[i]);
                }
            }

            // IsParsing is held true only while the removals run.
            this.IsParsing = true;

            foreach (var node in emptyNodes) {
                e.TextElement.Children.Remove(node);
            }

            this.IsParsing = false;

            if (e.TextElement is DataFieldUIElement) {
                foreach (var node in e.HtmlNodes) {
                    var htmlNode = node as C1HtmlElement;

                    if (htmlNode != null) {
                        foreach (var item in htmlNode.Children.ToArray()) {
                            htmlNode.Remove(item);
                        }

                        var fieldName = (e.TextElement as DataFieldUIElement).FieldKey;

                        // A field with no key leaves the HTML element empty.
                        if (!string.IsNullOrEmpty(fieldName)) {
                            var htmlField = new C1HtmlElement("input");
                            htmlField.Attributes.Add("name", fieldName);
                            htmlNode.Add(htmlField);
                        }
                    }
                }
            }
            else if (e.TextElement is FieldExtensionUIElement) {
                foreach (var node in e.HtmlNodes) {
                    var htmlNode = node as C1HtmlElement;

                    if (htmlNode != null) {
                        foreach (var item in htmlNode.Children.ToArray()) {
                            htmlNode.Remove(item);
                        }

                        var fieldId = (e.TextElement as FieldExtensionUIElement).FieldExtensionID;

                        if (!string.IsNullOrEmpty(fieldId)) {
                            var htmlField = new C1HtmlElement("xfield");
                            htmlField.Attributes.Add("id", fieldId);
                            htmlField.Attributes.Add("label", (e.TextElement as FieldExtensionUIElement).Label);
                            htmlNode.Add(htmlField);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the RTE.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseButtonUp(object sender, MouseButtonEventArgs e) {
            // Maps the click to the text element under it; clicks elsewhere leave the event
            // unhandled, so normal caret behaviour applies.
            System.Windows.Point point = this.rte.ViewManager.GetPointFromMouseEvent(this.rte, e);

            C1TextElement element = this.rte.ViewManager.GetElementFromPoint(point);

            // Clears the listener's selection on each click before a field extension may set a new
            // one.
            this.InvokeFieldExtensionSelected(null);

            if (element is DataFieldUIElement || element is FieldExtensionUIElement) {
                // Selecting the field's whole content range lets the menu's Delete and
                // ReplaceField act on the field through rte.Selection.
                C1TextRange range = ((C1TextElement)element).ContentRange;
                range.TrimRuns();
                this.rte.Selection = range;

                C1TextElement paragraph = element.Parent;
                // Walks up to the nearest paragraph, stopping at the root if there is none, so the
                // menu offset follows the tallest content around the field.
                while (!paragraph.IsRoot) {
                    if (paragraph is C1Paragraph) {
                        break;
                    }
                    paragraph = paragraph.Parent;
                }

                double offset = GetMaxHeight(paragraph);
                // Half the tallest line height lifts the menu to about the middle of the field.
                // For LineHeight 1.2 and FontSize 20 the height is 24, which gives an offsetY of
                // -12.
                offset = offset / 2;

                if (element is FieldExtensionUIElement) {
                    InvokeFieldExtensionSelected(((FieldExtensionUIElement)element).FieldExtensionID);
                }

                this.ShowContextMenu(this.rte, element, -offset);

                e.Handled = true;
            }
            else {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Recursive maximum of LineHeight times FontSize over all descendants; an element with no
        /// children gives 0.
        /// </summary>
        private double GetMaxHeight(C1TextElement element) {
            double height = 0;

            foreach (C1TextElement child in element.Children) {
                height = Math.Max((child.LineHeight * child.FontSize), height);
                if (child.Children.Count > 0) {
                    height = Math.Max(GetMaxHeight(child), height);
                }
            }

            return height;
        }

        private void InvokeFieldExtensionSelected(string id) {
            if (OnFieldExtensionSelected != null) OnFieldExtensionSelected(id);
        }

        /// <summary>
        /// Deletes the selected field from the document at once, then removes the extension from
        /// the server session on a background thread. It relies on the click having selected the
        /// field.
        /// </summary>
        private void DeleteFieldExtensionUIElement(ContextMenuItem item) {
            if (item == null) return;
            if (item.Tag == null) return;

            var fieldUI = item.Tag as FieldExtensionUIElement;
            if (fieldUI == null) return;

            EditExtensions.Delete(this.rte.Selection);

            SilverDispatcher.StartSafeThread(() => {
                SilverServices.TextMergeEditService.RemoveFieldExtension(SilverServices.Context, TextMergeSessionId, fieldUI.FieldExtensionID);
            });
        }

        /// <summary>
        /// Anchors the menu at the bottom-left of the selection end in control coordinates: scroll
        /// offsets are subtracted, padding is added, then offsetY shifts the point. Field
        /// extensions get Edit plus a Delete that also calls the server; other fields get a Delete
        /// that only edits the document. Both Delete entries are disabled while the editor has no
        /// Parent.
        /// </summary>
        public void ShowContextMenu(C1RichTextBox editor, C1TextElement element, double offsetY) {
            Rect selectionRect = editor.ViewManager.GetRectFromPosition(editor.Selection.End);

            System.Windows.Point point = new System.Windows.Point(selectionRect.X - editor.HorizontalOffset, selectionRect.Bottom - editor.VerticalOffset + offsetY);
            point.X += editor.Padding.Left;
            point.Y += editor.Padding.Top;

            List<ContextMenuItem> items = new List<ContextMenuItem>();

            var deleteItem = new ContextMenuItem("Delete", string.Empty, (item) => EditExtensions.Delete(this.rte.Selection), false) { Disabled = this.Parent == null };

            var selectElement = new ContextMenuItem("Select Data Field", string.Empty, this.SelectDataField, false) { Tag = element };
            items.Add(selectElement);

            FieldExtensionUIElement fieldExtension = element as FieldExtensionUIElement;
            if (fieldExtension != null) {
                var editItem = new ContextMenuItem("Edit", this.EditFieldExtension) { Tag = element };

                var menuItem = new ContextMenuItem("Delete", string.Empty, this.DeleteFieldExtensionUIElement, false) { Tag = element, Disabled = this.Parent == null };

                items.Add(editItem);
                items.Add(menuItem);
            }
            else {
                items.Add(deleteItem);
            }

            ContextMenuView menu = new ContextMenuView(items) {
                AutoCloseMenu = true,
                AutoHideMenu = true,
                Highlighted = true,
                HasIcons = true,
                StickTo = new GlobalPoint(editor, point)
            };
            // The hit position at the anchor point, compared with the selection start, decides
            // which side the menu opens on and which connector it shows.
            C1TextPointer hitPosition = editor.GetPositionFromPoint(point);
            bool isCursorInLeftSide = (((hitPosition.LogicalDirection == System.Windows.Documents.LogicalDirection.Forward) && (hitPosition < editor.Selection.Start)) || ((hitPosition.LogicalDirection == System.Windows.Documents.LogicalDirection.Backward) && (hitPosition < editor.Selection.Start)));
            if (isCursorInLeftSide) {
                menu.HorizontalAlignment = HorizontalAlignment.Right;
                menu.VerticalAlignment = VerticalAlignment.Center;
                menu.HasRightConnector = true;
            }
            else {
                menu.HorizontalAlignment = HorizontalAlignment.Left;
                menu.VerticalAlignment = VerticalAlignment.Center;
                menu.HasLeftConnector = true;
            }
            menu.Show();
        }

        /// <summary>
        /// Stores the clicked run in the picker's Tag and opens the picker at the selection end,
        /// adjusted for scrolling. The choice comes back through ReplaceField, which swaps the
        /// selected field for the new one.
        /// </summary>
        private void SelectDataField(ContextMenuItem item) {
            if (item == null) return;
            if (item.Tag == null) return;
            C1Run run = item.Tag as C1Run;
            if (run == null) return;

            Rect position = this.rte.ViewManager.GetRectFromPosition(this.rte.Selection.End);
            position.Y -= this.rte.VerticalOffset;
            position.X -= this.rte.HorizontalOffset;

            var dataPickerLayer = this.GetDataPicker();

            dataPickerLayer.Tag = run;
            this.dataPicker.Show(this.rte, position);
        }

        /// <summary>
        /// The selection rectangle is measured on the UI thread first. The edit context is then
        /// fetched on a background thread, and the editor layer is reused with that context and
        /// shown back on the UI thread.
        /// </summary>
        private void EditFieldExtension(ContextMenuItem item) {
            if (item == null) return;
            if (item.Tag == null) return;

            var fieldUI = item.Tag as FieldExtensionUIElement;
            if (fieldUI == null) return;

            var selectionRect = this.rte.ViewManager.GetRectFromPosition(this.rte.Selection.End);
            selectionRect.Y -= this.rte.VerticalOffset;
            selectionRect.X -= this.rte.HorizontalOffset;

            SilverDispatcher.StartSafeThread(() => {
                var contextId = SilverServices.TextMergeEditService.GetEditContextForFieldExtension(SilverServices.Context, TextMergeSessionId, fieldUI.FieldExtensionID);

                SilverDispatcher.SafeSend(() => {
                    var fieldExtEditor = this.GetFieldExtensionEditor(contextId);

                    fieldExtEditor.Tag = fieldUI;

                    this.fieldExtensionEditor.Show(this.rte, selectionRect);
                });
            });
        }

        /// <summary>
        /// Setting a new model also updates a picker that already exists. GetDataPicker copies the
        /// current value when it creates one, so either order works.
        /// </summary>
        internal MergeEditorNodeModel DataModelRoot {
            get { return dataModelRoot; }
            set {
                if (dataModelRoot == value) return;
                this.dataModelRoot = value;
                if (this.dataPicker != null)
                    this.dataPicker.SetDataModel(dataModelRoot);
            }
        }

        /// <summary>
        /// Created once, and DataFieldSelected is wired to ReplaceField only here, so the handler
        /// is attached a single time.
        /// </summary>
        private MergeDataPickerLayer GetDataPicker() {
            if (this.dataPicker == null) {
                this.dataPicker = new MergeDataPickerLayer();
                this.dataPicker.SetDataModel(DataModelRoot);

                this.dataPicker.DataFieldSelected += ReplaceField;
            }

            return this.dataPicker;
        }

        /// <summary>
        /// Created once, but its editing context is reset on each call.
        /// </summary>
        private MergeFieldExtensionEditorLayer GetFieldExtensionEditor(string contextId) {
            if (this.fieldExtensionEditor == null) {
                this.fieldExtensionEditor = new MergeFieldExtensionEditorLayer();
            }

            this.fieldExtensionEditor.SetEditingContext(contextId);

            return this.fieldExtensionEditor;
        }

        /// <summary>
        /// Deletes the current selection on the UI thread, which holds the field picked from the
        /// context menu, and clears the picker's Tag. It then inserts the chosen field through
        /// InsertField.
        /// </summary>
        internal void ReplaceField(string name, MergeEditorNodeType type) {
            SilverDispatcher.SafeSend(() => {
                EditExtensions.Delete(this.rte.Selection);
                if (this.dataPicker != null) {
                    this.dataPicker.Tag = null;
                }
            });

            this.InsertField(name, type);
        }

        /// <summary>
        /// Must run off the UI thread because the service calls below return the new extension ID
        /// directly.
        /// </summary>
        internal C1.Silverlight.RichTextBox.Documents.C1Run CreateElement(string name, MergeEditorNodeType type) {
            if (SilverDispatcher.IsOnUIThread) {
                throw new Exception("This method can't be invoked in UI thread");
            }

            switch (type) {
                case MergeEditorNodeType.DynamicData: {
                        return new DataFieldUIElement { FieldKey = name };
                    }

                // With a session, known data fields are registered on the server and shown as
                // extensions labelled with their name; without one they stay plain input fields.
                case MergeEditorNodeType.Data: {
                        if (String.IsNullOrEmpty(this.TextMergeSessionId)) {
                            return new DataFieldUIElement { FieldKey = name };
                        }
                        else {
                            var fieldExtensionId = SilverServices.TextMergeEditService.AddKnownDataFieldExtension(SilverServices.Context, this.TextMergeSessionId, name);

                            return new FieldExtensionUIElement { FieldExtensionID = fieldExtensionId, Label = name };
                        }
                    }

                // Calculated fields follow the same rule through AddCalculatedField.
                case MergeEditorNodeType.CalculatedData: {
                        if (String.IsNullOrEmpty(this.TextMergeSessionId)) {
                            return new DataFieldUIElement { FieldKey = name };
                        }
                        else {
                            var fieldExtensionId = SilverServices.TextMergeEditService.AddCalculatedField(SilverServices.Context, this.TextMergeSessionId, name);

                            return new FieldExtensionUIElement { FieldExtensionID = fieldExtensionId, Label = name };
                        }
                    }

                // Any other node type throws.
                default: throw new NotSupportedException(String.Format("Element type '{0}' is not supported to be added", type));
            }
        }

        /// <summary>
        /// When called from the UI thread it re-enters itself on a background thread, because
        /// CreateElement refuses the UI thread. The built run is then wrapped and inserted back on
        /// the UI thread.
        /// </summary>
        internal void InsertField(string fieldName, MergeEditorNodeType type) {
            if (SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.StartSafeThread(() => InsertField(fieldName, type));
            }
            else {
                var element = CreateElement(fieldName, type);

                SilverDispatcher.SafeSend(() => {
                    C1Span span = new C1Span {
                        IsEditable = false,
                        Cursor = Cursors.Arrow
                    };

                    span.Inlines.Add(element);

                    // The history group makes the insert and the new selection one undo step.
                    // Selecting the span lets the context menu and ReplaceField act on the new
                    // field straight away.
                    using (new DocumentHistoryGroup(this.rte.DocumentHistory)) {
                        EditExtensions.InsertInline(this.rte.Selection.End.ClosestCaret, span);

                        this.rte.Selection = span.ContentRange;
                    }

                    if (this.dataPicker != null) this.dataPicker.DataFieldSelected -= InsertField;
                });
            }
        }

        /// <summary>
        /// Uses the same thread hand-off and span wrapping as InsertField, but for a plain run, so
        /// pasted unknown keys are also non-editable.
        /// </summary>
        internal void InsertText(string text) {
            if (SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.StartSafeThread(() => InsertText(text));
            }
            else {
                var element = new C1Run { Text = text };

                SilverDispatcher.SafeSend(() => {
                    C1Span span = new C1Span {
                        IsEditable = false,
                        Cursor = Cursors.Arrow
                    };

                    span.Inlines.Add(element);

                    using (new DocumentHistoryGroup(this.rte.DocumentHistory)) {
                        EditExtensions.InsertInline(this.rte.Selection.End.ClosestCaret, span);

                        this.rte.Selection = span.ContentRange;
                    }

                    if (this.dataPicker != null) this.dataPicker.DataFieldSelected -= InsertField;
                });
            }
        }

        /// <summary>
        /// Opens the picker for an existing field element and stores it in Tag, as SelectDataField
        /// does; the choice arrives through ReplaceField.
        /// </summary>
        internal void SelectNewField(DataFieldElement field) {
            var dataPickerLayer = this.GetDataPicker();

            dataPickerLayer.Tag = field;

            this.dataPicker.Show(field);
        }
        #region IRichTextEditor

        /// <summary>
        /// A null inline is ignored; otherwise the inline's full content range is removed.
        /// </summary>
        internal void DeleteInline(C1Inline inline) {
            if (inline == null)
                return;
            EditExtensions.Delete(inline.ContentRange);
        }

        #endregion
    }
}
