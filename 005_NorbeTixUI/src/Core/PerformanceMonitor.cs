using System;
using System.Diagnostics;
using System.Text;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// The client's performance figures at the moment they are read: how long it has run, managed
	/// and process memory, garbage collections and threads, as text to save to a file.
	/// </summary>
	public static class PerformanceMonitor
	{
		public static string ReadPerformanceData()
		{
			Process process = Process.GetCurrentProcess();
			StringBuilder data = new StringBuilder();
			data.AppendLine("Read at: " + DateTime.Now.ToString("u"));
			data.AppendLine("Running since: " + process.StartTime.ToString("u") + " (" + (DateTime.Now - process.StartTime) + ")");
			data.AppendLine("Managed memory (bytes): " + GC.GetTotalMemory(false));
			data.AppendLine("Working set (bytes): " + process.WorkingSet64);
			data.AppendLine("Private memory (bytes): " + process.PrivateMemorySize64);
			for (int generation = 0; generation <= GC.MaxGeneration; generation++)
				data.AppendLine("Collections of generation " + generation + ": " + GC.CollectionCount(generation));
			data.AppendLine("Threads: " + process.Threads.Count);
			data.AppendLine("Processor time: " + process.TotalProcessorTime);
			return data.ToString();
		}
	}
}
