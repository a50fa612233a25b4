using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
	/// What a property editor edits: the context provider and the property's node in it.
	/// </summary>
	public class PropertyEditorContextWrapper
	{
		public PropertyEditorContextWrapper(IContextProvider contextProvider, PropertyNodeInformation editorContext)
		{
			this.ContextProvider = contextProvider;
			this.EditorContext = editorContext;
		}

		public IContextProvider ContextProvider { get; private set; }

		public PropertyNodeInformation EditorContext { get; private set; }

		/// <summary>
		/// The path of the edited property in the context.
		/// </summary>
		public string[] PropertyPath
		{
			get { return this.EditorContext == null ? null : this.EditorContext.NodePath; }
		}

		/// <summary>
		/// The editor configuration value with the key for the edited property (default when there
		/// is no context).
		/// </summary>
		public T GetConfigurationData<T>(string key)
		{
			return this.ContextProvider == null ? default(T) : this.ContextProvider.GetEditorConfigurationValue<T>(this.PropertyPath, key);
		}
	}
}
