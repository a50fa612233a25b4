using System;

namespace NorbeTix.UI
{
	/// <summary>
	/// Forwards an event to an instance without keeping the instance alive: the source holds only
	/// this listener, and the listener holds the instance weakly. Once the instance has been
	/// collected, the next event detaches the listener through OnDetachAction.
	/// </summary>
	public class WeakEventListener<TInstance, TSource, TEventArgs> where TInstance : class
	{
		private readonly WeakReference weakInstance;

		public WeakEventListener(TInstance instance)
		{
			if (instance == null)
				throw new ArgumentNullException("instance");
			this.weakInstance = new WeakReference(instance);
		}

		/// <summary>
		/// Called with the live instance for each event.
		/// </summary>
		public Action<TInstance, TSource, TEventArgs> OnEventAction { get; set; }

		/// <summary>
		/// Unhooks this listener from the event source.
		/// </summary>
		public Action<WeakEventListener<TInstance, TSource, TEventArgs>> OnDetachAction { get; set; }

		/// <summary>
		/// The handler to hook to the source event.
		/// </summary>
		public void OnEvent(TSource source, TEventArgs eventArgs)
		{
			TInstance target = (TInstance)this.weakInstance.Target;
			if (target != null)
			{
				if (this.OnEventAction != null)
					this.OnEventAction(target, source, eventArgs);
			}
			else
			{
				this.Detach();
			}
		}

		/// <summary>
		/// Unhooks the listener; later calls do nothing.
		/// </summary>
		public void Detach()
		{
			Action<WeakEventListener<TInstance, TSource, TEventArgs>> detach = this.OnDetachAction;
			if (detach != null)
			{
				this.OnDetachAction = null;
				detach(this);
			}
		}
	}
}
