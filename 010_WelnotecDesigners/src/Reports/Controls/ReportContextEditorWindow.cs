/*
 * Answers provider lookups for a window by delegating them to the report designer it was built
 * with. A runtime Type is turned into a call to the generic GetProvidedStuff extension through
 * reflection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using System.Reflection;
using NorbeTix.UI.Providers;

namespace Welnotec.Designers.Reports.Controls
{
	public class ReportContextEditorWindow : SilverWindow, IProviderContainer
	{
		private ReportDesigner designer;

		public ReportContextEditorWindow(ReportDesigner reportDesigner, FrameworkElement content) : base(content)
		{
			designer = reportDesigner;
		}

		/// <summary>
		/// Returns true only when the lookup yields a non-null object.
		/// </summary>
		public bool HasProvidedObject(Type type)
		{
			var result = GetProvidedObject(type);

			return (result != null);
		}

		public T GetProvidedObject<T>()
		{
			object result = GetProvidedObject(typeof(T));

			T provided;
			// A null or wrongly typed result becomes default(T), for example null for a reference
			// type or 0 for int.
			if (result is T)
				provided = (T)result;
			else
				provided = default(T);

			return provided;
		}

		public object GetProvidedObject(Type type)
		{
			object objectProvided = null;

			if (designer != null)
			{
				try
				{
					// Reflection is used because the type is known only at runtime. Any exception
					// here, from lookup, generic binding or the invoked call, is swallowed and
					// turned into null.
					MethodInfo getProvidedObject = typeof(NorbeTix.UI.Providers.Extenders).GetMethod("GetProvidedStuff").MakeGenericMethod(type);
					objectProvided = getProvidedObject.Invoke(null, new object[] { designer });
				}
				catch
				{
					objectProvided = null;
				}
			}

			return objectProvided;
		}
	}
}
