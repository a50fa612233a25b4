/*
 * Wraps cached data with a load time and keep-alive window: ShouldPurge becomes true once Keep has
 * passed since creation or the last Renew.
 */
using System;

namespace Welnotec.Host.LocalServices
{
	internal class StoredItem<T>
	{
		public StoredItem()
		{
			LoadedWhen = DateTime.Now;
			Keep = TimeSpan.FromMinutes(3); // This sets a default keep-live window
		}

		public DateTime LoadedWhen { get; private set; }
		public TimeSpan Keep { get; set; }
		public T Data { get; set; }

		internal void Renew()
		{
			LoadedWhen = DateTime.Now;
		}

		internal bool ShouldPurge
		{
			// For example, an item loaded at time t with the default three minutes reads true only
			// after t plus three minutes.
			get { return LoadedWhen + Keep < DateTime.Now; }
		}
	}
}
