/*
 * Defines fixed numeric navigation options, three of which carry readable labels through
 * Description attributes.
 */
using System.Xml.Serialization;
using DecisionsFramework.Design.Properties;
using System.ComponentModel;

namespace Welnotec.Controls.ReportDesigner
{
	public enum NavigateBehavior
	{
		Default = 0,
		[Description("In Layer")]
		Layer = 1,
		[Description("In New Window")]
		Window = 2,
		[Description("Portal Navigation")]
		Portal = 3,
		/// <summary>
		/// These three members have no Description label.
		/// </summary>
		Normal = 4,
		NormalSingleNonViewerTarget = 5,
		NormalMultipleNonViewerTargets = 6
	}
}
