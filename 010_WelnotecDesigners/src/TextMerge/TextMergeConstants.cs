/*
 * Holds the two string constants "Text" and "Cell" that name subelement types.
 */
using System;
using Welnotec.Controls;
using System.Windows;
using Welnotec.Core;
using System.Windows.Controls;
using Welnotec.Components;
namespace Welnotec.Designers.TextMerge
{
    public class TextMergeConstants
    {
        /// <summary>
        /// Public consts are compiled into callers, so changing a value means rebuilding every
        /// assembly that uses it.
        /// </summary>
        public const String TEXT_SUBELEMENT_TYPE = "Text";
        public const String CELL_SUBELEMENT_TYPE = "Cell";
    }
}
