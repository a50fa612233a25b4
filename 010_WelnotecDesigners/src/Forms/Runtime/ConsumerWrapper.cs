/*
 * Adapts a form component that is a SilverFormComponentBase, an ISilverFormDataConsumer, or both
 * to the ISilverFormDataConsumer interface. Incoming data goes to every role the component has,
 * and input descriptions from both roles are joined into one array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using DecisionsFramework.Design.Flow.Mapping;

namespace Welnotec.Designers.Forms.Runtime
{
	internal class ConsumerWrapper : ISilverFormDataConsumer
	{
		/// <summary>
		/// Guards the constructor; any other component type is rejected there with an
		/// ArgumentException.
		/// </summary>
		internal static bool CanBeCreatedFor(ISilverFormComponent component)
		{
			return component is SilverFormComponentBase || component is ISilverFormDataConsumer;
		}
#pragma warning disable 0109
		public new ISilverFormComponent Component { get { return this.component; } }
#pragma warning restore 0109
		new ISilverFormComponent component = null;
		public ConsumerWrapper(ISilverFormComponent component)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			else if (!CanBeCreatedFor(component))
				throw new ArgumentException("Specified component cannot be wrapped as a consumer.", "component");

			this.component = component;
		}

		public void ConsumeData(IDictionary<string, object> data)
		{
			// Both checks run, so a component with both roles receives the data twice: first
			// through FakeConsumeData, then through ConsumeData.
			if (this.component is SilverFormComponentBase)
				(this.component as SilverFormComponentBase).FakeConsumeData(data);
			if (this.component is ISilverFormDataConsumer)
				(this.component as ISilverFormDataConsumer).ConsumeData(data);
		}

		public DecisionsFramework.Design.Flow.Mapping.DataDescription[] InputData
		{
			get 
			{
				var list = new List<DataDescription>();
				// A null description array from either role counts as empty, so the result is
				// never null; fake inputs come first.
				if (this.component is SilverFormComponentBase)
					list.AddRange((this.component as SilverFormComponentBase).FakeInputData ?? new DataDescription[0]);
				if (this.component is ISilverFormDataConsumer)
					list.AddRange((this.component as ISilverFormDataConsumer).InputData ?? new DataDescription[0]);
				return list.ToArray();
			}
		}
	}
}
