/*
 * Decides whether the generated service client dlls are stale, orders assemblies by their
 * reference counts, and manages a directory of generated code files named by dll and type joined
 * with DELIMITER. NeedsUpdate compares the older write time of the two client dlls with the newest
 * change among data-type entities read through the ORM, and among the contract assemblies and
 * everything they reference, walked recursively with a cache for each call.
 * SortAssembliesByRefCount sorts in place by a recursive count of references that land in the
 * given set. The code-file methods share IsCodeFileName and ParseCodeFile, so listing, deleting
 * and parsing use one naming rule, and GeneratedCodeInfo groups the parsed type names by dll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DecisionsFramework;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.DataStructure;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;

namespace ZenreLia.ServicesClients.Utilities
{
	public static class ServiceClientHelper
	{
		// Type names and ordinary dll file names hold no "#", so a code file name has exactly two parts.
		public const string DELIMITER = "#";

		private static Log log = new Log("Server");

		/// <summary>
		/// Example: the .NET dll was written at 10:00 and the SL dll at 09:00, so dllTime is 09:00.
		/// A data type modified at 09:30 makes the result true.
		/// </summary>
		internal static bool NeedsUpdate(Assembly[] contractAssemblies)
		{
			//find the write time of the dlls
			string clientsDLLLocationNET = Path.Combine(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.Net.dll");
			string clientsDLLLocationSL = Path.Combine(Settings.GetSettings().ServiceClientDLLLocation, "ServicesClients.SL.dll");

			//if one of the clients doesn't exist we need to update
			if(File.Exists(clientsDLLLocationNET) == false)
			{
				log.LogDebug(null, "Services Clients dll doesn't exists, update is needed. FileName :" + clientsDLLLocationNET);
				return true;
			}
			if(File.Exists(clientsDLLLocationSL) == false)
			{
				log.LogDebug(null, "Services Clients dll doesn't exists, update is needed. FileName :" + clientsDLLLocationSL);
				return true;
			}

			//get the write time of the older clients dll
			DateTime dllTime = new FileInfo(clientsDLLLocationNET).LastWriteTime;
			DateTime dllTimeSL = new FileInfo(clientsDLLLocationSL).LastWriteTime;
			// The older of the two times is kept, so a stale copy of either dll triggers an
			// update.
			if(dllTimeSL < dllTime)
				dllTime = dllTimeSL;

			//get data type last change date
			DateTime dataTypeTime = GetLastDataTypeDate();
			//get contract assemblies last change time
			DateTime serviceAssemblyTime = GetLastServiceAssemblyDate(contractAssemblies);

			//we need the latest change in one of them
			if(serviceAssemblyTime > dataTypeTime)
				dataTypeTime = serviceAssemblyTime;

			// The comparison is strict, so equal times mean no update. With no data types and no
			// readable assemblies, both sides are DateTime.MinValue and the result is false.
			return dataTypeTime > dllTime;
		}

		private static DateTime GetLastServiceAssemblyDate(Assembly[] contractAssemblies)
		{
			ORM<ServiceRegistration> serviceRegisterationOrm = new ORM<ServiceRegistration>();

			// The set drops assemblies that appear more than once in the input.
			HashSet<Assembly> assmExploration = new HashSet<Assembly>(contractAssemblies);

			DateTime maxDate = DateTime.MinValue;
			// One cache is shared across all roots, so a dependency common to several contract
			// assemblies is read once.
			Dictionary<Assembly, DateTime> alreadyCalced = new Dictionary<Assembly, DateTime>();

			foreach(Assembly assm in assmExploration)
			{
				DateTime assmLastWrite;
				if(alreadyCalced.ContainsKey(assm))
					assmLastWrite = alreadyCalced[assm];
				else
					assmLastWrite = FindAssemblyLastDateRec(assm, alreadyCalced);
				if(assmLastWrite > maxDate)
					maxDate = assmLastWrite;
			}

			return maxDate;
		}

		/// <summary>
		/// Returns the newest last-write time of the assembly and of every assembly it references,
		/// depth first. The cache entry is written with the assembly's own time before recursing,
		/// so in a reference cycle A→B→A, B reads A's own time rather than recursing forever, and
		/// its result can miss times found later in A.
		/// </summary>
		private static DateTime FindAssemblyLastDateRec(Assembly assembly, Dictionary<Assembly, DateTime> cache)
		{
			log.LogDebug(null, "FindAssemblyLastDateRec :: '{0}'", assembly);
			if(cache.ContainsKey(assembly))
				return cache[assembly];

			DateTime result = DateTime.MinValue;

			// Assemblies with no file location, such as in-memory ones, give DateTime.MinValue for
			// their own time.
			if(!string.IsNullOrEmpty(assembly.Location))
			{
				FileInfo fi = new FileInfo(assembly.Location);
				result = fi.LastWriteTime;
			}

			cache[assembly] = result;			

			foreach(AssemblyName assmName in assembly.GetReferencedAssemblies())
			{
				Assembly referencedAssm;
				try
				{
					// A reference that fails to load is logged and skipped, so its time is not
					// counted.
					referencedAssm = Assembly.Load(assmName);
				}
				catch(Exception ex)
				{
					log.LogError(null, ex, "error loading referenced assembly :" + assmName);
					continue;
				}

				if(referencedAssm == null)
					continue;

                log.LogDebug(null, $"looking for referenced assembly {referencedAssm}");
				DateTime lastTime;
				if(cache.ContainsKey(referencedAssm))
					lastTime = cache[referencedAssm];
				else
					lastTime = FindAssemblyLastDateRec(referencedAssm, cache);

				if(lastTime > result)
					result = lastTime;
			}

			// The placeholder written before recursion is replaced with the maximum found.
			cache[assembly] = result;

			return result;
		}

		/// <summary>
		/// Returns the newest ModifiedDate among entity headers whose entity_type_name is one of
		/// the three data type class names, or DateTime.MinValue when there are none.
		/// </summary>
		public static DateTime GetLastDataTypeDate()
		{
			DateTime maxDate = DateTime.MinValue;

			ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>();

			FieldInListCondition condition = new FieldInListCondition("entity_type_name");
			condition.Values.Add(typeof(DefinedDataStructure).FullName);
			condition.Values.Add(typeof(EnumDataType).FullName);
			condition.Values.Add(typeof(NativeDataType).FullName);

			EntityHeaderData[] headers = orm.Fetch(new WhereCondition[] { condition }, false);

			foreach(EntityHeaderData header in headers)
			{
				if(header.ModifiedDate > maxDate)
					maxDate = header.ModifiedDate;
			}

			return maxDate;
		}

		/// <summary>
		/// Sorts in ascending order, so assemblies with fewer counted references come first.
		/// Example: A references B, B references C, and all three are in the set. C counts 0, B
		/// counts 1, and A counts 1 for B plus B's 1, which is 2, so the order is C, B, A.
		/// </summary>
		public static void SortAssembliesByRefCount(Assembly[] assemblies)
		{
			if(assemblies == null)
				throw new ArgumentNullException("assemblies");
			
			HashSet<Assembly> assemblySet = new HashSet<Assembly>();
			
			foreach(Assembly assembly in assemblies)
			{
				if(assemblySet.Contains(assembly) == false)
					assemblySet.Add(assembly);
			}
			
			Dictionary<Assembly, int> refCount = new Dictionary<Assembly, int>();
			
			foreach(Assembly assembly in assemblies)
			{
				log.LogDebug(null, "calculating ref count for assembly : " + assembly);
				// An assembly may already be counted through an earlier assembly's recursion.
				if(refCount.ContainsKey(assembly))
					continue;
				//loads all referenced assemblies
				CalcRefCount(assembly, assemblySet, refCount);
			}
			
			//sorts the assemblies by ref count
			Array.Sort<Assembly>(assemblies, (x1, x2)=>
			                     {
			                     	// Every input assembly was counted by the loop above, so these
			                     	// checks do not fire for this array.
			                     	if(refCount.ContainsKey(x1) == false)
			                     		throw new Exception("ref count was not calculated for assembly " + x1);
			                     	if(refCount.ContainsKey(x2) == false)
			                     		throw new Exception("ref count was not calculated for assembly " + x2);
			                     	return refCount[x1].CompareTo(refCount[x2]);
			                     });
		}
		
		/// <summary>
		/// Counts each direct reference that is in the set, plus the recursive count of every
		/// referenced assembly that loads, whether or not it is in the set. A dependency reached by
		/// two paths is counted on both paths.
		/// </summary>
		private static int CalcRefCount(Assembly current, HashSet<Assembly> assemblies, Dictionary<Assembly, int> refCount)
		{
			if(refCount.ContainsKey(current))
				return refCount[current];
			
			log.LogDebug(null, "CalcRefCount :: " + current);
			
			int result = 0;
			// A count of 0 is stored before recursing, so a reference cycle that comes back here
			// reads 0 instead of looping.
			refCount.Add(current, result);
			
			foreach(AssemblyName assmName in current.GetReferencedAssemblies())
			{
				Assembly assembly;
				try
				{
					assembly = Assembly.Load(assmName);
				}
				catch(Exception ex)
				{
					log.LogError(null, ex, "error loading referenced assembly :" + assmName);
					continue;
				}

				if(assembly == null)
					continue;

                log.LogDebug(null, $"looking for referenced assembly :: {assembly}");
				
				if(assemblies.Contains(assembly))
					result++;
				
				if(refCount.ContainsKey(assembly))
					result += refCount[assembly];
				else
					result += CalcRefCount(assembly, assemblies, refCount);
			}
			
			refCount[current] = result;
			
			return result;
		}

		/// <summary>
		/// Groups code files named DLL#TYPE.cs by dll name. Each group keeps the write time of the
		/// first file seen for that dll, which depends on file order.
		/// </summary>
		public static GeneratedCodeInfo[] ParseCodeDirectory(string codeDirectoryPath)
		{			
			if(codeDirectoryPath == null)
				throw new ArgumentNullException("codeDirectoryPath");
			
			Dictionary<string, GeneratedCodeInfo> types = new Dictionary<string, GeneratedCodeInfo>();
			
			DirectoryInfo di = new DirectoryInfo(codeDirectoryPath);
			
			if(di.Exists == false)
				throw new Exception("code directory " + codeDirectoryPath + " does not exist");
			
			// Only the top level of the directory is read; subdirectories are not searched.
			foreach(FileInfo fi in di.GetFiles())
			{
				if(IsCodeFileName(fi.Name) == false)
					continue;

				string dllName;
				string typeName;
				ParseCodeFile(fi.Name, out dllName, out typeName);

				if(types.ContainsKey(dllName) == false)
					types.Add(dllName, new GeneratedCodeInfo(dllName, fi.LastWriteTime));

				types[dllName].AddType(typeName);
			}
			
			return types.Values.ToArray();
		}
		
		/// <summary>
		/// Deletes every file whose name is not DLL#TYPE.cs.
		/// </summary>
		public static void RemoveNonCodeFiles(string codeDirectoryPath)
		{
			if(codeDirectoryPath == null)
				throw new ArgumentNullException("codeDirectoryPath");
			
			DirectoryInfo di = new DirectoryInfo(codeDirectoryPath);
			
			if(di.Exists == false)
				throw new Exception("code directory " + codeDirectoryPath + " does not exist");
			
			foreach(FileInfo fi in di.GetFiles())
			{
				if(IsCodeFileName(fi.Name) == false)
					fi.Delete();
			}
		}

		public static void RemoveCodeFileByDllName(string codeDirectoryPath, string dllName)
		{
			if(codeDirectoryPath == null)
				throw new ArgumentNullException("codeDirectoryPath");
			if(dllName == null)
				throw new ArgumentNullException("dllName");

			DirectoryInfo di = new DirectoryInfo(codeDirectoryPath);
			
			if(di.Exists == false)
				throw new Exception("code directory " + codeDirectoryPath + " does not exist");
			
			// The wildcard can match names with a further DELIMITER in the type part, such as
			// X.dll#A#B.cs. The IsCodeFileName check below keeps those files.
			foreach(FileInfo fi in di.GetFiles(dllName + DELIMITER + "*.cs"))
			{
				if(IsCodeFileName(fi.Name))
					fi.Delete();
			}
		}
		
		/// <summary>
		/// Throws for a name that fails IsCodeFileName. Example: "X.dll#Order.cs" gives dllName
		/// "X.dll" and typeName "Order".
		/// </summary>
		public static void ParseCodeFile(string fileName, out string dllName, out string typeName)
		{
			if(IsCodeFileName(fileName) == false)
				throw new Exception("file name " + fileName + " is not a valid code file name");
			
			//DLL#SERVICE.cs
			fileName = Path.GetFileNameWithoutExtension(fileName);
			//DLL#SERVICE
			string[] tokens = fileName.Split(new string[]{DELIMITER}, StringSplitOptions.None);

			dllName = tokens[0];
			typeName = tokens[1];
		}
		
		public static bool IsCodeFileName(string fileName)
		{
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			
			// The extension check ignores case, so ".CS" is accepted.
			if(fileName.ToLower().EndsWith(".cs") == false)
				return false;
			
			fileName = Path.GetFileNameWithoutExtension(fileName);
			// Empty parts are dropped here but kept when ParseCodeFile splits, so a name like
			// "a##b.cs" passes this check and then parses into an empty type name.
			return fileName.Split(new string[]{DELIMITER}, StringSplitOptions.RemoveEmptyEntries).Length == 2;
		}
		
		/// <summary>
		/// The result round-trips through ParseCodeFile back to the dll file name and typeName. A
		/// typeName that contains DELIMITER yields a name that IsCodeFileName rejects.
		/// </summary>
		public static string MakeCodeFile(Assembly assembly, string typeName)
		{
			// The dll part includes the file extension, such as "X.dll#Type.cs".
			return Path.GetFileName(assembly.Location) + DELIMITER + typeName + ".cs";
		}
	}
	
	/// <summary>
	/// Holds one dll name, a single write time, and a set of type names with no duplicates, as
	/// built by ParseCodeDirectory.
	/// </summary>
	public class GeneratedCodeInfo
	{
		public GeneratedCodeInfo(string dllName, DateTime lastChangedOn)
		{
			this.dllName = dllName;
			this.lastChangedOn = lastChangedOn;
		}
		
		private string dllName;
		
		public string DllName 
		{
			get { return dllName; }
		}
		
		private HashSet<string> generatedTypes = new HashSet<string>();
		
		public string[] GeneratedTypes 
		{
			// Each read returns a new array, so changing it does not change the set.
			get { return generatedTypes.ToArray(); }
		}
		
		private DateTime lastChangedOn;
		
		public DateTime LastChangedOn 
		{
			get { return lastChangedOn; }
		}

		public void AddType(string typeName)
		{
			// A repeated type name throws instead of being ignored.
			if(generatedTypes.Contains(typeName))
				throw new Exception("typeName " + typeName + " already exist");
			generatedTypes.Add(typeName);
		}
	}
}
