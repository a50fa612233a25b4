using System;
using System.Collections.Generic;
using System.Linq;
using DecisionsFramework.Design.Flow.Mapping;

namespace NorbeTix.UI.Forms
{
	public partial class FormRuleDataSelectorEditor
	{
		/// <summary>
		/// The configuration key of the edited property that names the data type it accepts.
		/// </summary>
		public const string DataTypeConfigurationKey = "DataType";

		/// <summary>
		/// Keeps the form data the edited property can take: when the property's editor
		/// configuration names a data type, only data of that type; otherwise all of it. Asks the
		/// context provider, so it runs off the UI thread.
		/// </summary>
		private IEnumerable<KeyValuePair<string, DataDescription>> FilterDataSource(KeyValuePair<string, DataDescription>[] data)
		{
			string dataType = this.context.ContextProvider.GetEditorConfigurationValue<string>(this.context.PropertyPath, DataTypeConfigurationKey);
			if (string.IsNullOrEmpty(dataType))
				return data;
			return data.Where(d => string.Equals(TypeName(d.Value.Type), dataType, StringComparison.OrdinalIgnoreCase));
		}

		private static string TypeName(DecisionsType type)
		{
			DecisionsNativeType native = type as DecisionsNativeType;
			if (native != null && native.NativeType != null)
				return native.NativeType.FullName;
			return type == null ? null : type.ToString();
		}
	}
}
