/*
 * Describes one command shown on an editable rule item: its id, display label, alignment, action
 * and optional confirmation text.
 */
using System;
using System.Windows;

namespace Welnotec.Designers.Rules.Models
{
	public sealed class EditableRuleItemCommand
    {
        public string Id { get; private set; }
        public HorizontalAlignment HorizontalAlignment { get; private set; }
        public VerticalAlignment VerticalAlignment { get; private set; }
        public string Label { get; private set; }
        public Action CommandAction { get; private set; }
        public string ConfirmMessage { get; private set; }
        public EditableRuleItemCommandType? SpecialType { get; internal set; }
        /// <summary>
        /// Reuses the id as the label.
        /// </summary>
        public EditableRuleItemCommand(string id, HorizontalAlignment hAlign, VerticalAlignment vAlign, Action commandAction, string confirmMessage = null)
            : this(id, id, hAlign, vAlign, commandAction, confirmMessage)
        {
        }
        public EditableRuleItemCommand(string id, string label, HorizontalAlignment hAlign, VerticalAlignment vAlign, Action commandAction, string confirmMessage = null)
        {
            // An empty or whitespace id is rejected, while a blank label falls back to the id, so
            // Label is never blank.
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentNullException("id");
            Id = id;
            Label = string.IsNullOrWhiteSpace(label) ? id : label;
            HorizontalAlignment = hAlign;
            VerticalAlignment = vAlign;
            CommandAction = commandAction;
            ConfirmMessage = confirmMessage;
            // SpecialType starts unset and can be assigned only from within this assembly.
            SpecialType = null;
        }
    }
}
