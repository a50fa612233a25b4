/*
 * An editor for a whole object: Initialize takes a context, a context provider and editor
 * information, the same three kinds of value its properties return, and Completed passes the
 * editor back when it finishes.
 */
using System;
using NorbeTix.UI.Contexts;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Core
{
	public interface IObjectEditor : IEditor
	{
		ISilverContext SilverContext { get; }

		IContextProvider ContextProvider { get; }

		EditorInformation EditorInformation { get; }

		void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information);

		event Action<IObjectEditor> Completed;
	}
}
