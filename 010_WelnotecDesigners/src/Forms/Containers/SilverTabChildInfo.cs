/*
 * Holds a child's tab position within a tab container, and gives a dropdown editor that lists that
 * container's tab headers. The editor reads the target container's pages and offers only the
 * non-blank headers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.Utilities;
using Welnotec.Controls;
using Welnotec.Editors;

namespace Welnotec.Designers.Forms.Containers
{
	public sealed class SilverTabChildInfo: SilverContainerChildInfo
	{
		int tabIndex;
		public int TabIndex
		{
			get { return this.tabIndex;  }
			private set { this.tabIndex = value; }
		}

		/// <summary>
		/// The setter is private, so the index is fixed once constructed.
		/// </summary>
		public SilverTabChildInfo(object child, int index)
			: base(child)
		{
			TabIndex = index;
		}
	}

	public sealed class DefaultTabEditorAttribute: SelectStringEditorAttribute
	{
		public DefaultTabEditorAttribute(): base(SelectStringEditorType.Dropdown)
		{
		}

		static Func<TabPageInformation, string> getHeader = p => p.Header;
		static Func<string, bool> isNonTrivial = h => !string.IsNullOrWhiteSpace(h);

		protected override string[] GetValues(object target, MemberInformation member)
		{
			var ctr = target as SilverTabContainer;
			// A target of any other type gets an empty list.
			if(ctr == null) return new string[0];

			// Blank headers are dropped, so pages "Main", " ", "Notes" give two choices.
			return ctr.Pages
				.Select(getHeader)
				.Where(isNonTrivial)
				.ToArray();
		}
	}
}
