using System;
using System.IO;
using System.Runtime.CompilerServices;

// The engine stand-in is one process-wide player loop, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Casino.Tests
{
	static class TestEnvironment
	{
		/// <summary>PlayerPrefs of the tests go to a folder of their own, not the player's.</summary>
		[ModuleInitializer]
		internal static void Init()
		{
			var path = Path.Combine(Path.GetTempPath(), "casino-tests-" + Environment.ProcessId);
			Directory.CreateDirectory(path);
			Environment.SetEnvironmentVariable("CASINO_DATA_PATH", path);
		}
	}
}
