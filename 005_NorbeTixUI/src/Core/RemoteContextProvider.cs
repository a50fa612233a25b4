using System;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// A context that lives on the server: an editing context registered there (RegisterEditor)
	/// and reached by its id through the context provider service. Every call is a blocking
	/// service call, so the provider is used off the UI thread (IsAsync). A persistent context is
	/// kept on the server after the editor is done with it.
	/// </summary>
	public partial class RemoteContextProvider : IContextProvider, IEditableContextProvider
	{
		private static ContextProviderServiceClient client;

		public RemoteContextProvider(string contextId, bool persistent)
		{
			if (string.IsNullOrEmpty(contextId))
				throw new ArgumentNullException("contextId");
			this.ContextID = contextId;
			this.Persistent = persistent;
		}

		public string ContextID { get; private set; }

		public bool Persistent { get; private set; }

		/// <summary>
		/// The service the remote contexts are reached through.
		/// </summary>
		protected static ContextProviderServiceClient Client
		{
			get { return client ?? (client = new ContextProviderServiceClient()); }
		}

		/// <summary>
		/// Prepares the service client for the current server (called at startup, after the
		/// service clients were set up).
		/// </summary>
		public static void Intialize()
		{
			client = new ContextProviderServiceClient();
		}

		/// <summary>
		/// Runs the work in the pool kept for remote context calls (so they run one after the
		/// other), or on a thread of its own when the application has no such pool.
		/// </summary>
		public bool IsAsync
		{
			get { return true; }
		}

		public event ContextProviderNodeChangedHandler NodeChanged;

		public event ContextProviderSubmitHandler BeforeSubmit;

		public ContextNode[] GetRootNodes()
		{
			return Client.GetRootNodes(SilverServices.Context, this.ContextID) ?? new ContextNode[0];
		}

		public ContextNode[] GetChildrenNodes(string[] path)
		{
			return Client.GetChildrenNodes(SilverServices.Context, this.ContextID, path) ?? new ContextNode[0];
		}

		public object GetValue(string[] path)
		{
			return Client.GetValue(SilverServices.Context, this.ContextID, path);
		}

		/// <summary>
		/// Sets the value on the server, then reports the property's node as changed (read again
		/// from the server, as setting a value may change its editor settings).
		/// </summary>
		public void SetValue(string[] path, object value)
		{
			Client.SetValue(SilverServices.Context, this.ContextID, path, value);
			ContextProviderNodeChangedHandler handler = this.NodeChanged;
			if (handler == null || path == null || path.Length == 0)
				return;
			string[] parent = new string[path.Length - 1];
			Array.Copy(path, parent, parent.Length);
			ContextNode[] siblings = parent.Length == 0 ? this.GetRootNodes() : this.GetChildrenNodes(parent);
			foreach (ContextNode node in siblings)
				if (node != null && node.Name == path[path.Length - 1])
					handler(this, new ContextProviderEventArgs(ContextProviderEventType.NodeChanged, path, node));
		}

		public ValidationIssue[] GetInvalidReasons(string[] path)
		{
			return Client.GetInvalidReasons(SilverServices.Context, this.ContextID, path) ?? new ValidationIssue[0];
		}

		public object GetEditorConfigurationValue(string[] path, string key)
		{
			return Client.GetEditorConfigurationValue(SilverServices.Context, this.ContextID, path, key);
		}

		public T GetEditorConfigurationValue<T>(string[] path, string key)
		{
			object value = this.GetEditorConfigurationValue(path, key);
			return value is T ? (T)value : default(T);
		}

		public System.Collections.Generic.IDictionary<string, object> GetEditorConfiguration(string[] path)
		{
			return Client.GetEditorConfiguration(SilverServices.Context, this.ContextID, path);
		}

		/// <summary>
		/// The server adds the item (of the list's own type when itemType is empty) and registers
		/// its context.
		/// </summary>
		public IContextProvider AddValueAndCreateContext(string[] path, string itemType)
		{
			return new RemoteContextProvider(Client.AddValueAndCreateContext(SilverServices.Context, this.ContextID, path, itemType), this.Persistent);
		}

		public void RemoveValue(string[] path, int index)
		{
			Client.RemoveValue(SilverServices.Context, this.ContextID, path, index);
		}

		public void MoveValueUp(string[] path, int index)
		{
			Client.MoveValueUp(SilverServices.Context, this.ContextID, path, index);
		}

		public void MoveValueDown(string[] path, int index)
		{
			Client.MoveValueDown(SilverServices.Context, this.ContextID, path, index);
		}

		/// <summary>
		/// The context of the object the property holds, registered on the server as an editing
		/// context of its own.
		/// </summary>
		public IContextProvider CreateContextForProperty(string[] path)
		{
			return new RemoteContextProvider(Client.CreateContextForProperty(SilverServices.Context, this.ContextID, path), this.Persistent);
		}

		/// <summary>
		/// The context of the item at index of the list the property holds.
		/// </summary>
		public IContextProvider CreateContextForProperty(string[] path, int index)
		{
			return new RemoteContextProvider(Client.CreateContextForPropertyItem(SilverServices.Context, this.ContextID, path, index), this.Persistent);
		}

		/// <summary>
		/// Lets the editors push their pending values (BeforeSubmit), then commits the context on
		/// the server.
		/// </summary>
		public void Submit()
		{
			ContextProviderSubmitHandler handler = this.BeforeSubmit;
			if (handler != null)
				handler(this);
			Client.Submit(SilverServices.Context, this.ContextID);
		}

		public static void ExecuteInPool(Action work)
		{
			if (work == null)
				throw new ArgumentNullException("work");
			IThreadPool pool = LocalServicesHelper.RemoteContextPool;
			if (pool != null)
				pool.RunAsync(work, w => { });
			else
				SilverDispatcher.StartThread(work);
		}
	}
}
