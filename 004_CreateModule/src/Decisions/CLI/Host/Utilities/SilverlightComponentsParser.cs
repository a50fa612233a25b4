/*
 * Loads an assembly from a file and collects its types that carry either of two attributes,
 * turning each match into a SilverComponent. The attributes are identified by their
 * assembly-qualified names. Load must run before Parse. Load first registers the reference
 * directories through SilverlightAssemblyResolverSetup, then loads the file, and a second call
 * does nothing. Parse switches AssemblyHandling to ignore versions while it reads the types, then
 * restores the earlier setting.
 */
using System;
using System.Reflection;
using DecisionsFramework.Utilities;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using System.Collections.Generic;

namespace Decisions.CLI.Host.Utilities
{
	class SilverlightComponentsParser
	{
		/// <summary>
		/// Attributes are matched by exact string comparison, so a name that differs in version,
		/// culture or key text does not match.
		/// </summary>
		private const string AUTOREGISTER_FORMCOMP_FULLNAME = "DecisionsFramework.Design.AutoRegisterFormComponent, DecisionsFramework.SL, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string AUTOREGISTER_SILVERPART_FULLNAME = "DecisionsFramework.Design.AutoRegisterSilverPart, DecisionsFramework.SL, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

		private readonly string assemblyPath;
		private Assembly assembly;

		private String[] referencesDirectories;

		public SilverlightComponentsParser(string assemblyPath, string[] referencesDirectories)
		{
			if (string.IsNullOrEmpty(assemblyPath))
				throw new ArgumentException("assemblyPath cannot be null nor empty", "assemblyPath");

			this.assemblyPath = assemblyPath;
			this.referencesDirectories = referencesDirectories;
		}

		public string AssemblyPath
		{
			get { return assemblyPath; }
		}

		public void Load()
		{
			if (assembly != null)
				return;

			// The directories are registered before LoadFrom so they are already in place when the
			// assembly loads.
			SilverlightAssemblyResolverSetup.SetupResolver(referencesDirectories);

			assembly = Assembly.LoadFrom(assemblyPath);

			if (assembly == null)
				throw new Exception(string.Format("assembly '{0}' could not be loaded", assemblyPath));
		}

		public SilverComponent[] Parse()
		{
			if (assembly == null)
				throw new Exception("no assembly was loaded. Call Load method first.");

			List<SilverComponent> result = new List<SilverComponent>();

			// The previous setting is saved so the finally block can restore it even when GetTypes
			// or the attribute reads throw.
			var oldMatchingType = AssemblyHandling.MatchingType;
			AssemblyHandling.MatchingType = AssemblyMatching.IgnoreVersion;

			try
			{
				foreach (Type compType in assembly.GetTypes())
				{
					object[] attrs = compType.GetCustomAttributes(false);

					// A type with both attributes, or with one attribute applied more than once,
					// adds one entry for each attribute.
					foreach (object attr in attrs)
					{
						if (attr.GetType().AssemblyQualifiedName == AUTOREGISTER_FORMCOMP_FULLNAME)
						{
							result.Add(GetFormComponent(attr, compType));
						}
						else if (attr.GetType().AssemblyQualifiedName == AUTOREGISTER_SILVERPART_FULLNAME)
						{
							result.Add(GetSilverPart(attr, compType));
						}
					}
				}
			}
			finally
			{
				AssemblyHandling.MatchingType = oldMatchingType;
			}

			return result.ToArray();
		}

		private SilverComponent GetFormComponent(object attr, Type compType)
		{
			var attrType = attr.GetType();

			// The attribute's type is only known at run time, so Name and Category are read by
			// reflection. If either property is missing, GetProperty returns null and the GetValue
			// call throws.
			return new SilverComponent()
			{
				Name = (string)attrType.GetProperty("Name").GetValue(attr, null),
				Category = (string)attrType.GetProperty("Category").GetValue(attr, null),
				ClassName = compType.AssemblyQualifiedName,
				Type = ComponentType.FormComponent
			};
		}

		private SilverComponent GetSilverPart(object attr, Type compType)
		{
			var attrType = attr.GetType();

			// Builds the same record as GetFormComponent and differs only in the Type value.
			return new SilverComponent()
			{
				Name = (string)attrType.GetProperty("Name").GetValue(attr, null),
				Category = (string)attrType.GetProperty("Category").GetValue(attr, null),
				ClassName = compType.AssemblyQualifiedName,
				Type = ComponentType.SilverPart
			};
		}
	}
}
