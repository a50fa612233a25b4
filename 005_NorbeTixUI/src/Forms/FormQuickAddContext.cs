using System;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Forms
{
	/// <summary>
	/// What a quick-add command works in: the designer's context, and the action that puts a made
	/// component on the form (where the quick add was asked for).
	/// </summary>
	public class FormQuickAddContext
	{
		public FormQuickAddContext(ISilverContext silverContext, Action<ISilverFormComponent> addComponentAction)
		{
			this.SilverContext = silverContext;
			this.AddComponentAction = addComponentAction;
		}

		public ISilverContext SilverContext { get; private set; }

		public Action<ISilverFormComponent> AddComponentAction { get; protected set; }
	}
}
