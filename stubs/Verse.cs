// A plain stand-in for the host game, not the game: the members the mod calls, with plain rules,
// and the host's side that the mod's jobs need (settings files, Defs/ loading, the current map, widgets).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
	/// <summary>A loaded mod's folder.</summary>
	public class ModContentPack
	{
		public string RootDir;

		public ModContentPack(string rootDir) { RootDir = rootDir; }

		/// <summary>Host side: loads each def in the mod's Defs/ folder, its fields from the def's child elements.</summary>
		public void LoadDefs()
		{
			foreach (string file in Directory.GetFiles(Path.Combine(RootDir, "Defs"), "*.xml", SearchOption.AllDirectories))
				foreach (XElement node in XElement.Load(file).Elements())
				{
					Type type = typeof(Def).Assembly.GetTypes().First(t => t.Name == node.Name.LocalName);
					object def = Activator.CreateInstance(type);
					foreach (XElement field in node.Elements())
					{
						var info = type.GetField(field.Name.LocalName);
						info.SetValue(def, Convert.ChangeType(field.Value, info.FieldType, CultureInfo.InvariantCulture));
					}
					typeof(DefDatabase<>).MakeGenericType(type).GetMethod("Add").Invoke(null, new[] { def });
				}
		}
	}

	/// <summary>The class the host constructs for a mod; it keeps the mod's settings in the host's config folder.</summary>
	public abstract class Mod
	{
		public static string ConfigFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HostGame", "Config");

		ModSettings settings;

		protected Mod(ModContentPack content) { }

		string SettingsFile => Path.Combine(ConfigFolder, "Mod_" + GetType().Name + ".xml");

		/// <summary>The mod's settings, read from its file the first time when there is one.</summary>
		public T GetSettings<T>() where T : ModSettings, new()
		{
			if (settings == null)
			{
				settings = new T();
				if (File.Exists(SettingsFile)) Scribe.Run(settings, XElement.Load(SettingsFile), false);
			}
			return (T)settings;
		}

		/// <summary>Host side: writes the settings to the mod's file.</summary>
		public void WriteSettings()
		{
			XElement node = new XElement("SettingsBlock");
			Scribe.Run(settings, node, true);
			Directory.CreateDirectory(ConfigFolder);
			node.Save(SettingsFile);
		}

		public virtual void DoSettingsWindowContents(Rect inRect) { }

		public virtual string SettingsCategory() => "";
	}

	public abstract class ModSettings
	{
		public virtual void ExposeData() { }
	}

	/// <summary>The node that settings are read from or written to.</summary>
	public static class Scribe
	{
		internal static XElement node;
		internal static bool saving;

		internal static void Run(ModSettings settings, XElement from, bool save)
		{
			node = from;
			saving = save;
			settings.ExposeData();
		}
	}

	public static class Scribe_Values
	{
		/// <summary>Writes the value unless it is the default; reads it back, or the default when it is missing.</summary>
		public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
		{
			if (Scribe.saving)
			{
				if (forceSave || !Equals(value, defaultValue)) Scribe.node.Add(new XElement(label, Convert.ToString(value, CultureInfo.InvariantCulture)));
			}
			else
			{
				XElement found = Scribe.node.Element(label);
				value = found == null ? defaultValue : (T)Convert.ChangeType(found.Value, typeof(T), CultureInfo.InvariantCulture);
			}
		}
	}

	public static class ModLister
	{
		/// <summary>Host side: the names of the active mods.</summary>
		public static List<string> activeModNames = new List<string>();

		public static bool HasActiveModWithName(string name) => activeModNames.Contains(name);
	}

	public static class LongEventHandler
	{
		static readonly List<Action> queued = new List<Action>();

		public static void ExecuteWhenFinished(Action action) => queued.Add(action);

		/// <summary>Host side: runs the queued actions once loading has finished.</summary>
		public static void ExecuteQueued()
		{
			foreach (Action action in queued) action();
			queued.Clear();
		}
	}

	public class Def
	{
		public string defName, label;

		public override string ToString() => defName;
	}

	public static class DefDatabase<T> where T : Def
	{
		public static List<T> AllDefs = new List<T>();

		/// <summary>Adds a def, in place of one of the same name.</summary>
		public static void Add(T def)
		{
			AllDefs.RemoveAll(d => d.defName == def.defName);
			AllDefs.Add(def);
		}

		public static T GetNamed(string defName) => AllDefs.Find(d => d.defName == defName) ?? throw new KeyNotFoundException(defName);
	}

	public class RaceProperties
	{
		public bool Humanlike, hasGenders;
	}

	public class ThingDef : Def
	{
		public RaceProperties race;
	}

	public class PawnKindDef : Def
	{
		public ThingDef race;
		public FactionDef defaultFactionType;

		public RaceProperties RaceProps => race.race;
	}

	public class LetterDef : Def { }

	public enum Gender { None, Male, Female }

	public struct IntVec3
	{
		public int x, y, z;

		public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
	}

	public class Thing
	{
		public ThingDef def;
		public IntVec3 Position;

		public override string ToString() => def.defName;
	}

	public class Pawn : Thing
	{
		public PawnKindDef kindDef;
		public Gender gender;
		public Faction Faction;
		public string Name;

		public string KindLabel => kindDef.label ?? kindDef.defName;
	}

	public static class PawnGenerator
	{
		/// <summary>A pawn of that kind, its race and faction.</summary>
		public static Pawn GeneratePawn(PawnKindDef kindDef, Faction faction) => new Pawn { def = kindDef.race, kindDef = kindDef, Faction = faction };
	}

	public static class GenSpawn
	{
		public static Thing Spawn(Thing thing, IntVec3 loc, Map map)
		{
			thing.Position = loc;
			if (thing is Pawn pawn) map.mapPawns.AllPawnsSpawned.Add(pawn);
			return thing;
		}
	}

	public class Map
	{
		public PassingShipManager passingShipManager = new PassingShipManager();
		public MapPawns mapPawns = new MapPawns();
	}

	public class MapPawns
	{
		public List<Pawn> AllPawnsSpawned = new List<Pawn>();

		public int AllPawnsSpawnedCount => AllPawnsSpawned.Count;

		public IEnumerable<Pawn> FreeColonists => AllPawnsSpawned.Where(p => p.Faction == Faction.OfPlayer && p.def.race.Humanlike);
	}

	/// <summary>Host side: starts a game with the game's own pawn kinds and a current map holding one colonist and one wild animal.</summary>
	public static class Game
	{
		static PawnKindDef Kind(string name, RaceProperties race, FactionDef faction = null)
			=> new PawnKindDef { defName = name, race = new ThingDef { defName = name, race = race }, defaultFactionType = faction };

		public static void Start()
		{
			DefDatabase<PawnKindDef>.AllDefs.Clear();
			DefDatabase<PawnKindDef>.AllDefs.AddRange(new[] {
				new PawnKindDef { defName = "Colonist", race = ThingDefOf.Human, defaultFactionType = Faction.OfPlayer.def },
				Kind("Goat", new RaceProperties { hasGenders = true }),
				Kind("Snail", new RaceProperties()),
				Kind("WarBeast", new RaceProperties(), new FactionDef { defName = "Raiders", hostileToPlayer = true }) });
			Find.CurrentMap = new Map();
			foreach (PawnKindDef kind in DefDatabase<PawnKindDef>.AllDefs.Take(2))
				GenSpawn.Spawn(PawnGenerator.GeneratePawn(kind, FactionUtility.DefaultFactionFrom(kind.defaultFactionType)), new IntVec3 { x = 1, z = 1 }, Find.CurrentMap);
		}
	}

	public static class Find
	{
		public static Map CurrentMap;
		public static LetterStack LetterStack = new LetterStack();
	}

	/// <summary>Keeps each letter received and shows it.</summary>
	public class LetterStack
	{
		public List<string> letters = new List<string>();

		public void ReceiveLetter(string label, string text, LetterDef textLetterDef)
		{
			letters.Add(label);
			Console.WriteLine("Letter (" + textLetterDef + "): " + label + "\n" + text);
		}
	}

	public static class UI
	{
		/// <summary>Host side: the map cell under the mouse.</summary>
		public static IntVec3 mouseCell;

		public static IntVec3 MouseCell() => mouseCell;
	}

	public static class Log
	{
		/// <summary>Every line logged, as it is shown.</summary>
		public static List<string> lines = new List<string>();

		public static void Message(string text) => Show("Message: " + text);

		public static void Error(string text) => Show("Error: " + text);

		static void Show(string line)
		{
			lines.Add(line);
			Console.WriteLine(line);
		}
	}

	public static class GenList
	{
		public static List<T> ListFullCopy<T>(this List<T> source) => new List<T>(source);
	}

	public class DebugTool
	{
		public Action clickAction;

		public DebugTool(string label, Action clickAction) { this.clickAction = clickAction; }
	}

	public static class DebugTools
	{
		public static DebugTool curTool;

		/// <summary>Host side: a click on a map cell runs the armed tool there.</summary>
		public static void ClickCell(IntVec3 cell)
		{
			UI.mouseCell = cell;
			curTool?.clickAction();
		}
	}

	/// <summary>Lays labels out one under another, from the top of its rect.</summary>
	public class Listing_Standard
	{
		Rect rect;
		float curY;

		public void Begin(Rect rect)
		{
			this.rect = rect;
			curY = rect.y;
		}

		public void Label(string label, float maxHeight = -1f, string tooltip = null)
		{
			Widgets.Label(new Rect(rect.x, curY, rect.width, 22), tooltip == null ? label : label + " (tooltip: " + tooltip + ")");
			curY += 24;
		}

		public void GapLine()
		{
			Widgets.Label(new Rect(rect.x, curY + 6, rect.width, 1), "----");
			curY += 12;
		}

		public void End() { }
	}

	/// <summary>Each widget keeps what it draws with its rect; a button or checkbox takes the waiting click when it falls in its rect.</summary>
	public static class Widgets
	{
		/// <summary>Host side: what has been drawn, the click waiting for a widget, and text typed into the number field.</summary>
		public static List<(Rect rect, string text)> drawn = new List<(Rect, string)>();
		public static (float x, float y)? click;
		public static string typed;

		static bool Clicked(Rect rect)
		{
			if (click == null || !rect.Contains(click.Value.x, click.Value.y)) return false;
			click = null;
			return true;
		}

		public static void Label(Rect rect, string label) => drawn.Add((rect, label));

		public static bool ButtonText(Rect rect, string label)
		{
			Label(rect, "[" + label + "]");
			return Clicked(rect);
		}

		public static void Checkbox(float x, float y, ref bool checkOn)
		{
			Rect rect = new Rect(x, y, 24, 24);
			if (Clicked(rect)) checkOn = !checkOn;
			Label(rect, checkOn ? "[x]" : "[ ]");
		}

		/// <summary>Typed text fills the buffer, and the value too when it parses.</summary>
		public static void TextFieldNumeric<T>(Rect rect, ref T val, ref string buffer) where T : struct
		{
			if (typed != null)
			{
				buffer = typed;
				typed = null;
				try { val = (T)Convert.ChangeType(buffer, typeof(T), CultureInfo.InvariantCulture); }
				catch (FormatException) { }
			}
			Label(rect, "<" + buffer + ">");
		}
	}
}

namespace Verse.AI
{
	public static class TameUtility
	{
		/// <summary>A wild animal: no faction and not humanlike.</summary>
		public static bool CanTame(Pawn pawn) => pawn.Faction == null && !pawn.def.race.Humanlike;
	}
}
