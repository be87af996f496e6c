// Test helper: starts the program as Host does (Session.Start on a scene, a seed, an input file and a data folder)
// and collects what the game logs.
using System;
using System.Collections.Generic;
using System.IO;
using Crest.Host;
using UnityEngine;

namespace Crest.Tests
{
	public sealed class Play : IDisposable
	{
		public readonly List<string> Log = new List<string>();
		public readonly string DataDir;

		public Play(string scene, int seed = 1, IEnumerable<string> input = null, string dataDir = null)
		{
			// A fresh temporary folder for each run unless one is given, so data saved by one test
			// does not reach another.
			DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "crest-test-" + Guid.NewGuid().ToString("N"));
			// Subscribed before Session.Start, so messages logged while loading are collected.
			Engine.Logged += OnLog;
			string inputFile = null;
			if (input != null)
			{
				// The input lines go to a file because RunOptions takes the input as a path.
				inputFile = Path.Combine(Path.GetTempPath(), "crest-input-" + Guid.NewGuid().ToString("N") + ".txt");
				File.WriteAllLines(inputFile, input);
			}
			Session.Start(new RunOptions { scene = scene, seed = seed, input = inputFile, data = DataDir });
		}

		void OnLog(LogType type, string message)
		{
			Log.Add(message);
		}

		public int Frames(int n)
		{
			return Engine.Run(n);
		}

		public void Dispose()
		{
			Engine.Shutdown();
			// Engine.Logged belongs to the type, so without this the handler would keep filling
			// this Log during later runs.
			Engine.Logged -= OnLog;
		}
	}
}
