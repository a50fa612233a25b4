/*
 * Contract for a labelled page that shows itself inside a given content zone.
 */
using System.Windows.Controls;

namespace Welnotec.Designers.Common
{
    internal interface IPageView
    {
        void ShowPage(ContentControl zone);
        string Label { get; }
    }
}
