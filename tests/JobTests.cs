/*
 * Runs the mod's jobs through the stub host and checks what they leave behind. Each test gets a
 * new JobTests instance, whose constructor resets the host's static state. Load then builds the
 * mod, loads its Defs/ and runs the queued actions, in that order. Draw renders the settings page
 * and presses a widget by finding the widget's rect and clicking at its centre. Assertions read
 * the settings, the trader def, the current map and the log, all of which are static and shared
 * across the steps of a test.
 */
using System;
using System.IO;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using Xunit;

namespace ZoologicalOrbitalTraders.Tests
{
	/// <summary>The mod's jobs, run through its own classes as the host joins them. One class, so the host's static state is never shared between tests running at once.</summary>
	public class JobTests
	{
		/// <summary>
		/// The most recently loaded mod; Draw always renders this one.
		/// </summary>
		Mod mod;

		public JobTests()
		{
			// A new empty config folder, so GetSettings finds no settings file unless this test
			// wrote one.
			Mod.ConfigFolder = Path.Combine(Path.GetTempPath(), "zot-tests-" + Guid.NewGuid());
			ModLister.activeModNames.Clear();
			Log.lines.Clear();
			Find.CurrentMap = null;
			DebugTools.curTool = null;
		}

		/// <summary>The host's load: the mod constructed, its Defs/ loaded, then the queued actions run.</summary>
		Mod Load(params string[] activeMods)
		{
			// The names are added, not replaced, so Load() followed by Load("Let's Trade!") leaves
			// Let's Trade! active for the second load.
			ModLister.activeModNames.AddRange(activeMods);
			string root = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(root, "Defs"))) root = Path.GetDirectoryName(root);
			ModContentPack content = new ModContentPack(root);
			// A new instance each time, so it rereads its settings from the file; DefDatabase.Add
			// replaces a def of the same name, so reloading does not duplicate the trader def.
			mod = new ZoologicalOrbitalTraders(content);
			content.LoadDefs();
			LongEventHandler.ExecuteQueued();
			return mod;
		}

		/// <summary>Draws the page and returns what it drew; when a widget's text is given, first a frame with a click in that widget's rect.</summary>
		string[] Draw(string clickOn = null)
		{
			if (clickOn != null)
			{
				Draw();
				// First throws when no drawn widget has exactly this text; "[ ]" is the unticked
				// debug checkbox. A checkbox at (x, y) is 24 by 24, so the click lands at (x + 12,
				// y + 12).
				Rect rect = Widgets.drawn.First(d => d.text == clickOn).rect;
				Widgets.click = (rect.x + rect.width / 2, rect.y + rect.height / 2);
			}
			Widgets.drawn.Clear();
			mod.DoSettingsWindowContents(new Rect(0, 0, 800, 600));
			// With a click, three frames are drawn: one to find the rect, one in which the widget
			// consumes the click, and a final plain one whose lines are returned, so they show the
			// click's effect.
			return clickOn == null ? Widgets.drawn.Select(d => d.text).ToArray() : Draw();
		}

		static float Commonality => ZoologicalOrbitalTraders.Settings.zoologicalOrbitalTrader_commonality;

		static float TraderCommonality => DefDatabase<TraderKindDef>.GetNamed("Orbital_ZoologicalTrader").commonality;

		/// <summary>
		/// Listed in the same order as the value arrays in Presets_TakeTheirValueOnTheScaleInUse.
		/// </summary>
		static readonly string[] presets = { "[Never]", "[Rare]", "[Uncommon]", "[Average (default)]", "[Common]", "[Very Common]", "[Abundant]" };

		static string[] Errors => Log.lines.Where(l => l.StartsWith("Error: ")).ToArray();

		[Fact]
		public void Load_UnsetCommonalityDefaultsByDetectedModAndReachesTheDef()
		{
			Load();
			Assert.Equal(1, TraderCommonality);
			Load("Let's Trade!");
			// With no saved value, the commonality is 1 without Let's Trade! and 10 with it.
			Assert.Equal(10, TraderCommonality);
		}

		[Fact]
		public void SettingsPage_DrawsItsLinesAndTheDebugButtonsOnlyWhileTicked()
		{
			Assert.Equal("Zoological Orbital Traders", Load().SettingsCategory());
			string[] drawn = Draw();
			// Matched with StartsWith, so the lines that carry tooltips only need their opening
			// text.
			string[] expected = { "Vanilla detected!", "Using vanilla trader-spawning chances. (tooltip: Let's Trade! is <b>not</b> installed!",
				"[Change spawn-chance calculator]", "Commonality: 1 (tooltip:", "(After changing", "<1>", "[Set]", "Show debug controls: ", "[ ]" };
			foreach (string line in expected.Concat(presets)) Assert.Contains(drawn, d => d.StartsWith(line));
			string[] debugButtons = { "[Force spawn a Zoological Orbital Trader]", "[Tool: Spawn all animals]", "[Tame everything on map]" };
			Assert.Empty(debugButtons.Intersect(drawn));
			// Intersect keeps the drawn order, so this also checks that the three buttons appear
			// in this order once the box is ticked.
			Assert.Equal(debugButtons, Draw("[ ]").Intersect(debugButtons));
		}

		[Fact]
		public void Presets_TakeTheirValueOnTheScaleInUse()
		{
			Load();
			float[] vanilla = { 0, 0.33f, 0.66f, 1, 1.5f, 2, 3 };
			for (int i = 0; i < presets.Length; i++) { Draw(presets[i]); Assert.Equal(vanilla[i], Commonality); }
			Load("Let's Trade!");
			float[] letsTrade = { 0, 2, 5, 10, 15, 20, 40 };
			for (int i = 0; i < presets.Length; i++) { Draw(presets[i]); Assert.Equal(letsTrade[i], Commonality); }
		}

		[Fact]
		public void ChangeCalculator_MovesAPresetToTheSamePresetOnTheOtherScale()
		{
			Load();
			Draw("[Common]");
			// Index 1 is the line that names the scale in use.
			Assert.Contains("Using Let's Trade!", Draw("[Change spawn-chance calculator]")[1]);
			// Common is 1.5 on the vanilla scale and 15 on the Let's Trade! scale; switching back
			// returns 1.5.
			Assert.Equal(15, Commonality);
			Draw("[Change spawn-chance calculator]");
			Assert.Equal(1.5f, Commonality);
		}

		[Fact]
		public void CustomValue_TakesEffectOnlyOnSet()
		{
			Load();
			// The next frame consumes the typed text. The mod keeps the buffer, so it still shows
			// 3.5 in the frames drawn for the Set click.
			Widgets.typed = "3.5";
			Assert.Contains("<3.5>", Draw());
			Assert.Equal(1, Commonality);
			Draw("[Set]");
			Assert.Equal(3.5f, Commonality);
		}

		[Fact]
		public void ChangeCalculator_ScalesAValueThatIsNoPreset()
		{
			Load();
			Widgets.typed = "3.5";
			Draw("[Set]");
			Draw("[Change spawn-chance calculator]");
			// 3.5 matches no preset, so it is scaled rather than mapped: it becomes 35, and 3.5
			// again after switching back.
			Assert.Equal(35, Commonality);
			Draw("[Change spawn-chance calculator]");
			Assert.Equal(3.5f, Commonality);
		}

		[Fact]
		public void SavedSettings_ComeBackAtTheNextStartAndReachTheDef()
		{
			Load();
			Draw("[Common]");
			Draw("[ ]");
			// Writes Common and the ticked debug box; the next Load builds a new mod instance that
			// reads them back.
			mod.WriteSettings();
			Load();
			Assert.Equal(1.5f, TraderCommonality);
			Assert.Contains("[x]", Draw());
		}

		[Fact]
		public void ForceTrader_BringsTheNamedShipWithStockAndALetter()
		{
			Load();
			// Without a started game there is no map, and the buttons only log errors, as
			// DebugButtons_WithNoMap shows.
			Game.Start();
			Draw("[ ]");
			Draw("[Force spawn a Zoological Orbital Trader]");
			TradeShip ship = Find.CurrentMap.passingShipManager.passingShips.Single();
			Assert.Equal(("The Buggers", "Orbital_ZoologicalTrader"), (ship.name, ship.def.defName));
			Assert.NotEmpty(ship.things);
			// Last, because the letter stack is static and not reset between tests.
			Assert.Equal("Zoological trader", Find.LetterStack.letters.Last());
		}

		[Fact]
		public void ForceTrader_TheOldestOfFiveShipsLeaves_AndNoShipOrKindThrows()
		{
			Load();
			Game.Start();
			var ships = Find.CurrentMap.passingShipManager.passingShips;
			// Five ships are already present, so the forced trader pushes out Ship 0, the oldest,
			// and five ships remain.
			for (int i = 0; i < 5; i++) ships.Add(new TradeShip(null) { name = "Ship " + i });
			Draw("[ ]");
			Draw("[Force spawn a Zoological Orbital Trader]");
			Assert.Equal(new[] { "Ship 1", "Ship 2", "Ship 3", "Ship 4", "The Buggers" }, ships.Select(s => s.name));
			Assert.Throws<ArgumentNullException>(() => ZoologicalObritalTradersTools.SpawnSpecificOrbitalTrader((TradeShip)null, Find.CurrentMap, "", ""));
			Assert.Throws<ArgumentNullException>(() => ZoologicalObritalTradersTools.SpawnSpecificOrbitalTrader((TraderKindDef)null, "", Find.CurrentMap, "", ""));
		}

		[Fact]
		public void DebugButtons_WithNoMap_LogErrorsAndDoNothing()
		{
			Load();
			Draw("[ ]");
			Draw("[Force spawn a Zoological Orbital Trader]");
			Draw("[Tool: Spawn all animals]");
			Draw("[Tame everything on map]");
			// One error for each of the three buttons. The spawn tool is never armed, and the two
			// direct calls with a null map add the fourth and fifth errors.
			Assert.Equal(3, Errors.Length);
			Assert.Null(DebugTools.curTool);
			ZoologicalObritalTradersTools.SpawnAllAnimals(null, new IntVec3());
			ZoologicalObritalTradersTools.TameAllAnimals(null, null);
			Assert.Equal(5, Errors.Length);
		}

		[Fact]
		public void SpawnAllAnimals_SpawnsEachPeacefulNonHumanKindAtTheClickedCell()
		{
			Load();
			Game.Start();
			Draw("[ ]");
			Draw("[Tool: Spawn all animals]");
			// Sets the mouse cell and runs the armed tool there. Game.Start already placed two
			// pawns at (1, 1), so only pawns at (5, 7) are counted.
			DebugTools.ClickCell(new IntVec3 { x = 5, z = 7 });
			var spawned = Find.CurrentMap.mapPawns.AllPawnsSpawned.Where(p => p.Position.x == 5 && p.Position.z == 7);
			// A kind with genders yields one pawn of each, and a kind without them yields one with
			// Gender.None. The humanlike Colonist and the WarBeast, whose faction is hostile, are
			// listed as not spawned.
			Assert.Equal(new[] { "Goat Male", "Goat Female", "Snail None" }, spawned.Select(p => p.kindDef + " " + p.gender));
			Assert.Equal("Message: 2 things NOT spawned!\nColonist, WarBeast", Log.lines.Last());
		}

		[Fact]
		public void SpawnAllAnimals_LogsAKindThatFailsAndSpawnsTheOthers()
		{
			Load();
			Game.Start();
			DefDatabase<PawnKindDef>.AllDefs.Insert(0, new PawnKindDef { defName = "NoRace" });
			ZoologicalObritalTradersTools.SpawnAllAnimals(Find.CurrentMap, new IntVec3());
			Assert.Equal(new[] { "Error: There was an error trying to spawn NoRace! (Continuing if possible)" }, Errors);
			// The two pawns from Game.Start, plus two goats and a snail; the failing kind stops
			// nothing else.
			Assert.Equal(5, Find.CurrentMap.mapPawns.AllPawnsSpawnedCount);
			Assert.StartsWith("Message: 2 things NOT spawned!", Log.lines.Last());
		}

		[Fact]
		public void TameEverything_TamesWildPawnsAndReportsOtherFactionsOnly()
		{
			Load();
			Game.Start();
			PawnKindDef warBeast = DefDatabase<PawnKindDef>.GetNamed("WarBeast");
			// The WarBeast is spawned third, under its hostile Raiders faction, so Take(2) below
			// covers only the colonist and the goat.
			GenSpawn.Spawn(PawnGenerator.GeneratePawn(warBeast, FactionUtility.DefaultFactionFrom(warBeast.defaultFactionType)), new IntVec3(), Find.CurrentMap);
			Draw("[ ]");
			Draw("[Tame everything on map]");
			Assert.All(Find.CurrentMap.mapPawns.AllPawnsSpawned.Take(2), p => Assert.Equal(Faction.OfPlayer, p.Faction));
			Assert.Equal("Message: Number of things tamed: 1", Log.lines.Last());
			// Only the goat counts as tamed, and the colonist, already the player's, is not
			// reported; the WarBeast is listed by kind, an empty name and its race.
			Assert.Equal(new[] { "Error: Failed to tame 1 Pawns!\n(WarBeast, , (WarBeast))" }, Errors);
		}
	}
}
