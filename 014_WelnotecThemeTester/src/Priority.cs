/*
 * Defines four priority levels whose declaration order gives their numeric ranking.
 */
using Welnotec;
using System.Windows;
using System.Windows.Controls;

namespace Welnotec.ThemeTester
{
    public enum Priority
    {
        /// <summary>
        /// Low is zero, so default or unset Priority values read as Low.
        /// </summary>
        Low,
        Normal,
        High,
        Urgent
    }
}
