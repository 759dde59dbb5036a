using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ReKillers.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReKillers.Tests
{
	// Each test starts from an empty world and its own prefs file, and runs the game as the host does.
	public abstract class HostTest : IDisposable
	{
		protected readonly List<string> log = new List<string>();
		/// <summary>
		/// Each test gets its own temp prefs file, so no saved value carries from one test to the
		/// next.
		/// </summary>
		readonly string prefsPath = Path.Combine(Path.GetTempPath(), "rekillers-test-" + Guid.NewGuid() + ".txt");

		protected HostTest()
		{
			// The environment variable and Engine are shared by the whole process. This is why the
			// assembly turns off parallel test runs.
			Environment.SetEnvironmentVariable("REKILLERS_PREFS", prefsPath);
			Engine.Reset();
			Engine.Log = log.Add;
		}

		protected void Run(params string[] lines)
		{
			foreach (string line in lines)
			{
				Host.Host.Run(line);
			}
		}

		protected bool Active(string name)
		{
			return GameObject.Find(name) != null;
		}

		protected bool Logged(string text)
		{
			return log.Any(l => l.Contains(text));
		}

		// A script's exception is logged, as Unity does, and fails the test here.
		public void Dispose()
		{
			// The error is read first and cleanup runs before the assert, so a failing test still
			// resets the engine and deletes its file.
			string error = log.FirstOrDefault(l => l.Contains("Exception:"));
			Engine.Reset();
			Engine.Log = Console.WriteLine;
			File.Delete(prefsPath);
			Assert.True(error == null, error);
		}
	}
}
