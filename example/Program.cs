// Plays the host game's part through the stand-in in stubs/: loads the mod, draws its settings page, passes on
// the user's actions read from standard input, and at the end writes the settings and shows the map.
using System;
using System.IO;
using RimWorld;
using UnityEngine;
using Verse;

// The arguments are the active mods' names; naming "Let's Trade!" puts the commonality on that
// mod's scale.
ModLister.activeModNames.AddRange(args);
// Walk up from the build output to the first folder that holds Defs/, which is the mod's root.
string root = AppContext.BaseDirectory;
while (!Directory.Exists(Path.Combine(root, "Defs"))) root = Path.GetDirectoryName(root);
// The mod is built before its defs load, and the queued actions run after the load, so the
// commonality printed below already has the mod's value.
ModContentPack content = new ModContentPack(root);
Mod mod = new ZoologicalOrbitalTraders.ZoologicalOrbitalTraders(content);
content.LoadDefs();
LongEventHandler.ExecuteQueued();
Console.WriteLine("Orbital_ZoologicalTrader commonality: " + DefDatabase<TraderKindDef>.GetNamed("Orbital_ZoologicalTrader").commonality);
Console.WriteLine("Settings page: " + mod.SettingsCategory());

Rect page = new Rect(0, 0, 800, 600);
void Draw()
{
	Widgets.drawn.Clear();
	mod.DoSettingsWindowContents(page);
}
void Show()
{
	Draw();
	foreach (var (rect, text) in Widgets.drawn) Console.WriteLine(rect + " " + text);
}

Show();
string line;
while ((line = Console.ReadLine()) != null)
{
	string[] words = line.Split(' ');
	Console.WriteLine("> " + line);
	// A bad number or a missing word prints the actions and skips the redraw.
	try
	{
		switch (words[0])
		{
			// The click is cleared after one frame, so a click that no widget took cannot land in
			// a later frame.
			case "click": Widgets.click = (float.Parse(words[1]), float.Parse(words[2])); Draw(); Widgets.click = null; break;
			// Substring(4) drops "type". The text is held until the number field's next frame.
			case "type": Widgets.typed = line.Substring(4).Trim(); Draw(); break;
			case "game": Game.Start(); break;
			case "cell": DebugTools.ClickCell(new IntVec3 { x = int.Parse(words[1]), z = int.Parse(words[2]) }); break;
			default: throw new FormatException();
		}
	}
	catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
	{
		Console.WriteLine("Actions: click X Y | type TEXT | game | cell X Z");
		continue;
	}
	Show();
}

mod.WriteSettings();
Console.WriteLine("Settings written to " + Mod.ConfigFolder);
if (Find.CurrentMap == null) return;
foreach (Pawn pawn in Find.CurrentMap.mapPawns.AllPawnsSpawned)
	Console.WriteLine("Pawn: " + pawn.kindDef + ", " + pawn.gender + ", " + (pawn.Faction?.ToString() ?? "no faction") + ", at " + pawn.Position);
foreach (TradeShip ship in Find.CurrentMap.passingShipManager.passingShips)
	Console.WriteLine("Passing ship: " + ship.name + " (" + ship.def + ", " + ship.things.Count + " things in stock)");
