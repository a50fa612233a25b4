/*
 * Static helpers that load XML into the block collection of a rich text box and read it back,
 * offered both as plain methods and as extensions, plus one that passes HTML to a C1RichTextBox
 * after shortening eight-digit hex colors.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Serialization;
using NorbeTix.UI.Controls.RichText.Internal;

namespace NorbeTix.UI.Controls.RichText
{
    public static class RichAreaUtils
    {

        public static void UpdateRichTextArea( System.Windows.Controls.RichTextBox area, string xmlText )
        {
            // Without the flag, loading runs in runtime mode (isRuntime = true).
            UpdateRichTextArea( area, xmlText, true );
        }

        public static void UpdateRichTextArea( System.Windows.Controls.RichTextBox area, string xmlText, bool isRuntime )
        {
            // A null area is ignored; otherwise xmlText, null included, goes to FillFromXml
            // unchanged.
            if ( area == null )
                return;

            ConvertXmlToDocumentExtenders.FillFromXml( area.Blocks, xmlText, isRuntime );
        }

        public static void LoadBlockCollectionFromXml( this System.Windows.Controls.RichTextBox area, string xmlText )
        {
            UpdateRichTextArea( area, xmlText );
        }
        public static void LoadBlockCollectionFromXml( this System.Windows.Controls.RichTextBox area,
            string xmlText, bool isRuntime )
        {
            UpdateRichTextArea( area, xmlText, isRuntime );
        }

        public static string GetXmlFromBlockCollection( this System.Windows.Controls.RichTextBox area )
        {
            return ExtendersConvertDocumentToXmlExtenders.ConvertToXml( area.Blocks );
        }

        public static void SetHtml( this C1RichTextBox richTextBox, string html )
        {
            // Null or empty html skips the rewrite; otherwise "#80FF0000" matches, and
            // Substring(3) drops "#80" to give "#FF0000".
            if ( !string.IsNullOrEmpty( html ) )
            {
                // #AARRGGBB colors are reduced to #RRGGBB before the html is passed on to the serializer
                html = Regex.Replace(html, "#([A-Fa-f0-9]{8})", match => "#" + match.Value.Substring(3));
            }

            richTextBox.Html = html;
        }
    }
}
