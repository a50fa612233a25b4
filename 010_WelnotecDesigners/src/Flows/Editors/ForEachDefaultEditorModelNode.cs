/*
 * A tree node for the for-each editor that holds a data path and its description; only nodes whose
 * data is a list can be selected.
 */
namespace Welnotec.Designers.Flows.Editors
{
	using NorbeTix.UI;
	using NorbeTix.UI.LocalServices;
	using NorbeTix.UI.Tree;

	using DecisionsFramework.Design.Flow.Mapping;

	using Welnotec.Designers.Common;

	public sealed class ForEachDefaultEditorModelNode : SilverNodeModelBase<ForEachDefaultEditorModelTree>
	{
		public string[] Path { get; private set; }

		public DataDescription Data { get; private set; }

		public ForEachDefaultEditorModelNode(string flowSessionId, string flowStepId, string[] path, DataDescription data)
			: base(new ForEachDefaultEditorModelTree(flowSessionId, flowStepId, path, data))
		{
			this.Path = path;
			// Data is set only when data is non-null. The label uses DisplayName, falls back to
			// Name when DisplayName is blank, and is empty for the root.
			this.Label = data == null
				             ? string.Empty
				             : string.IsNullOrWhiteSpace((this.Data = data).DisplayName)
					               ? this.Data.Name
					               : this.Data.DisplayName;
		}
		public override bool IsSelectable
		{
			get { return this.Data != null && this.Data.IsList; }
		}
	}
}
