using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Welnotec.Controls.Actions.Interfaces
{
	/// <summary>
	/// This interface defines a contract between an Action Get Dialog (the simple ones that ask you
	/// for a simple value, while B.R. would just be a "complex" dialog) and the "container" that will host it
	/// </summary>
	/// <typeparam name="T">The Datatype that is returned from this action dialog</typeparam>
	public interface IBasicGetActionDialog<T>
	{
		/// <summary>
		/// This method will be called after the lifecycle methods are complete
		/// </summary>
		/// <param name="title">The title string that will be visible in the action header</param>
		/// <param name="label">The label that will be visible in the action body</param>
		/// <param name="currentAnswer">The current value for the step</param>
		void SetupDialog(string title, string label, T currentAnswer);

		/// <summary>
		/// This method will be called after the Save button is pushed, to allow the dialog to
		/// provide the answer
		/// </summary>
		/// <returns>The answer from this dialog</returns>
		T GetAnswer();
	}

	/// <summary>
	/// This is a special form of IBasicGetActionDialog<string> which knows how to accept a text editing control type,
	/// so a multiline control type can be set
	/// </summary>
	public interface IGetStringActionDialog
	{
		/// <summary>
		/// This method will be called after the lifecycle methods are complete, it assumes an enum GetTextType
		/// for the appropriate type of control to accept text (file text editor for example)
		/// </summary>
		/// <param name="title">The title of the Action</param>
		/// <param name="label">The label of the Step</param>
		/// <param name="currentAnswer">The value from the last visit to this category</param>
		/// <param name="textType">The type of text control to accept</param>
		void SetupDialog(string title, string label, string currentAnswer, DecisionsFramework.ServiceLayer.Actions.Common.GetTextType textType);

		/// <summary>
		/// This method will be called after the Save button is pushed, to allow the dialog to
		/// provide the answer
		/// </summary>
		/// <returns>The answer from this dialog</returns>
		string GetAnswer();
	}
}
