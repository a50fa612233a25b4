/*
 * Gives code access to the named Style resources declared in this control's XAML. One private
 * instance is built when the type is first used. Each static getter then looks up its style by a
 * string key equal to the getter's own name. The styles come in text and graph forms for info
 * blocks, groups, rule items, lines and actions, with separate debug variants alongside.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Designers.Rules
{
    public partial class RuleStyles : UserControl
    {
        /// <summary>
        /// Created by the static initializer on first use of any getter. A UserControl is bound to
        /// the thread that creates it, so that first use decides which thread owns the resources.
        /// </summary>
        private static RuleStyles Instance = new RuleStyles();

        /// <summary>
        /// Private, so the only instance is the static one; InitializeComponent loads the XAML
        /// resources the getters read.
        /// </summary>
        private RuleStyles()
        {
            this.InitializeComponent();
        }

        internal static Style Text_InfoBlock_Style
        {
            // The key string must match the XAML entry exactly. The "as" cast returns null instead
            // of throwing when the entry is not a Style, so callers must handle null.
            get { return Instance.Resources["Text_InfoBlock_Style"] as Style; }
        }

        internal static Style Graph_AnyBlock_Style
        {
            get { return Instance.Resources["Graph_AnyBlock_Style"] as Style; }
        }

        internal static Style Graph_AnyBlock_Debug_Style
        {
            get { return Instance.Resources["Graph_AnyBlock_Debug_Style"] as Style; }
        }

        internal static Style Text_AllGroup_AddButton
        {
            get { return Instance.Resources["Text_AllGroup_AddButton"] as Style; }
        }

        internal static Style Graph_AllGroup_AddButton
        {
            get { return Instance.Resources["Graph_AllGroup_AddButton"] as Style; }
        }

        internal static Style Text_RuleItem_Style
        {
            get { return Instance.Resources["Text_RuleItem_Style"] as Style; }
        }

        internal static Style Text_RuleItem_Stacked_Style
        {
            get { return Instance.Resources["Text_RuleItem_Stacked_Style"] as Style; }
        }

        internal static Style Text_RuleItem_DebugStyle
        {
            // Debug variants use their own keys; a getter never falls back to the normal style
            // when its debug entry gives null.
            get { return Instance.Resources["Text_RuleItem_DebugStyle"] as Style; }
        }

        internal static Style Graph_RuleItem_Style
        {
            get { return Instance.Resources["Graph_RuleItem_Style"] as Style; }
        }

        internal static Style Graph_RuleItem_DebugStyle
        {
            get { return Instance.Resources["Graph_RuleItem_DebugStyle"] as Style; }
        }

        internal static Style Graph_Line_Style
        {
            get { return Instance.Resources["Graph_Line_Style"] as Style; }
        }

        internal static Style Graph_Line_DebugStyle
        {
            get { return Instance.Resources["Graph_Line_DebugStyle"] as Style; }
        }

        internal static Style Graph_Line_CurrentPath_DebugStyle
        {
            get { return Instance.Resources["Graph_Line_CurrentPath_DebugStyle"] as Style; }
        }

        internal static Style Graph_RuleItem_FrontLabel_Style
        {
            get { return Instance.Resources["Graph_RuleItem_FrontLabel_Style"] as Style; }
        }

        internal static Style Graph_RuleItem_FrontLabel_DebugStyle
        {
            get { return Instance.Resources["Graph_RuleItem_FrontLabel_DebugStyle"] as Style; }
        }

        internal static Style Text_Action_Style
        {
            get { return Instance.Resources["Text_Action_Style"] as Style; }
        }

        internal static Style Graph_Action_Style
        {
            get { return Instance.Resources["Graph_Action_Style"] as Style; }
        }

        internal static Style Text_Action_DebugStyle
        {
            get { return Instance.Resources["Text_Action_DebugStyle"] as Style; }
        }

        internal static Style Graph_Action_DebugStyle
        {
            get { return Instance.Resources["Graph_Action_DebugStyle"] as Style; }
        }

        internal static Style Graph_Action_SideLabel_Style
        {
            get { return Instance.Resources["Graph_Action_SideLabel_Style"] as Style; }
        }

        internal static Style Graph_Action_TopLabel_Style
        {
            // A new style needs both a keyed entry in the XAML and a getter here whose string
            // matches that key.
            get { return Instance.Resources["Graph_Action_TopLabel_Style"] as Style; }
        }
    }
}
