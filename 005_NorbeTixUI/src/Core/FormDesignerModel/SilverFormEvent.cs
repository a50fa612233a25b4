using System;
using System.Windows;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Core.FormDesignerModel
{
	/// <summary>
	/// An event a form component raises at runtime (rules and flows listen for it by name).
	/// </summary>
	public class SilverFormEvent
	{
		public SilverFormEvent(string name)
		{
			this.Name = name;
		}

		public string Name { get; private set; }

		/// <summary>
		/// True for the event that tells of a changed value (SilverFormEvents.ValueChanged).
		/// </summary>
		public bool ValueChanged
		{
			get { return this.Name == "ValueChanged"; }
		}

		public override bool Equals(object obj)
		{
			SilverFormEvent other = obj as SilverFormEvent;
			return other != null && other.Name == this.Name;
		}

		public override int GetHashCode()
		{
			return (this.Name ?? string.Empty).GetHashCode();
		}

		public override string ToString()
		{
			return this.Name;
		}
	}

	/// <summary>
	/// The known form events, and the way a component raises them on its runtime surface.
	/// </summary>
	public static class SilverFormEvents
	{
		public static readonly SilverFormEvent Click = new SilverFormEvent("Click");
		public static readonly SilverFormEvent Exit = new SilverFormEvent("Exit");
		public static readonly SilverFormEvent SelectionChanged = new SilverFormEvent("SelectionChanged");
		public static readonly SilverFormEvent ValueChanged = new SilverFormEvent("ValueChanged");

		/// <summary>
		/// Hands the events to the runtime surface that hosts the component. Outside a runtime
		/// surface (in the designer) nothing happens.
		/// </summary>
		public static void RaiseSilverFormEvents(ISilverFormComponent component, params SilverFormEvent[] events)
		{
			if (component == null)
				return;
			ISilverRuntimeFormSurface surface = component.Surface as ISilverRuntimeFormSurface;
			if (surface == null && component is DependencyObject)
				surface = ((DependencyObject)component).GetProvidedStuff<ISilverRuntimeFormSurface>();
			if (surface != null)
				surface.RaiseEvents(component, events);
		}
	}
}
