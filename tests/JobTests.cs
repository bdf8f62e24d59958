using System;
using System.IO;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace ZoologicalOrbitalTraders.Tests
{
	/// <summary>The mod's jobs, run through its own classes as the host joins them. One class, so the host's static state is never shared between tests running at once.</summary>
	public class JobTests
	{
		public JobTests()
		{
			Mod.ConfigFolder = Path.Combine(Path.GetTempPath(), "zot-tests-" + Guid.NewGuid());
			ModLister.activeModNames.Clear();
			Log.lines.Clear();
		}

		/// <summary>The host's load: the mod constructed, its Defs/ loaded, then the queued actions run.</summary>
		static Mod Load(params string[] activeMods)
		{
			ModLister.activeModNames.AddRange(activeMods);
			string root = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "Defs"))) root = Path.GetDirectoryName(root);
			ModContentPack content = new ModContentPack(root);
			Mod mod = new ZoologicalOrbitalTraders(content);
			content.LoadDefs();
			LongEventHandler.ExecuteQueued();
			return mod;
		}

		static float TraderCommonality => DefDatabase<TraderKindDef>.GetNamed("Orbital_ZoologicalTrader").commonality;

		[Fact]
		public void Load_UnsetCommonalityDefaultsByDetectedModAndReachesTheDef()
		{
			Load();
			Assert.Equal(1, TraderCommonality);
			Load("Let's Trade!");
			Assert.Equal(10, TraderCommonality);
		}
	}
}
