using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Core.IsolatedCache
{
	/// <summary>
	/// The types the server may send that the client learns at run time: each downloaded
	/// known-types file (an XML list of type names, or one name a line) adds the types it names
	/// from the loaded assemblies.
	/// </summary>
	public static class DynamicKnownTypesHelper
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<string, List<Type>> typesByFile = new Dictionary<string, List<Type>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// All the types learnt so far.
		/// </summary>
		public static Type[] KnownTypes
		{
			get
			{
				lock (sync)
					return typesByFile.Values.SelectMany(t => t).Distinct().ToArray();
			}
		}

		/// <summary>
		/// Starts from no learnt types (a new application run); from now on the framework's known
		/// types (DataPair.GetKnownTypes) include those learnt.
		/// </summary>
		public static void DoInitialize()
		{
			lock (sync)
				typesByFile.Clear();
			DataPair.LearntKnownTypes = () => KnownTypes;
		}

		/// <summary>
		/// Learns the types the file names (replacing what the same file named before). Names
		/// that no loaded assembly holds are skipped.
		/// </summary>
		public static void UpdateKnownType(string fileName, Stream stream)
		{
			string text;
			using (StreamReader reader = new StreamReader(stream))
				text = reader.ReadToEnd();
			IEnumerable<string> names = text.TrimStart().StartsWith("<")
				? XElement.Parse(text).DescendantsAndSelf().Where(e => !e.HasElements).Select(e => (string)e.Attribute("Name") ?? e.Value)
				: text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			List<Type> types = names.Select(n => n.Trim()).Where(n => n.Length > 0).Select(Resolve).Where(t => t != null).ToList();
			lock (sync)
				typesByFile[fileName ?? string.Empty] = types;
		}

		private static Type Resolve(string name)
		{
			Type type = Type.GetType(name, false);
			if (type != null)
				return type;
			foreach (System.Reflection.Assembly assembly in SilverLibraryCache.LoadedAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()))
			{
				type = assembly.GetType(name, false);
				if (type != null)
					return type;
			}
			return null;
		}
	}
}
