/*
 * Common contract for rule tree elements: id, parent collection, validation issues, context menu,
 * debug flags, and designer context.
 */
using System;
using System.Windows;
using DecisionsFramework;
using NorbeTix.UI.Contexts;

namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleItem
    {
        string Id { get; }

        /// <summary>
        /// Settable, so the parent link can change after the item is created.
        /// </summary>
        IRuleCollection ParentGroup { get; set; }

        ValidationIssue[] ValidationIssues { get; }

        void ShowContextMenu(UIElement stickTo, Boolean simple);
        Boolean IsInDebugMode { get; }
        Boolean DebugSuccess { get; set; }
        Boolean DebugFailure { get; set; }
        Boolean DebugCompleted { get; set; }
        Boolean DebugCurrent { get; set; }
        Boolean DebugCurrentPath { get; set; }
        ISilverContext Context { get; }
    }
}
