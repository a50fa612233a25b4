/*
 * IPlatformAction exposes read-only Text and a PlatformActionType, whose enum lists the four
 * action kinds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using NorbeTix;
using NorbeTix.UI.Tree;
using DecisionsFramework;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Controls.ReportDesigner
{
	public interface IPlatformAction
	{
		string Text { get; }

		PlatformActionType PlatformActionType { get; }
	}

	public enum PlatformActionType
	{
		/// <summary>
		/// Listed first, Unkown is the zero default of an unassigned PlatformActionType.
		/// </summary>
		Unkown,
		RunFlow,
		OpenUrl,
		Default
	}

}
