// A plain stand-in for the host game, not the game: the members the mod calls, with plain rules.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
	public class TraderKindDef : Def
	{
		public bool orbital;
		public float commonality = 1;
	}

	/// <summary>A trader passing in orbit; its stock is one wild pawn of each non-human kind.</summary>
	public class TradeShip
	{
		public TraderKindDef def;
		public string name;
		public List<Thing> things = new List<Thing>();

		public TradeShip(TraderKindDef def) { this.def = def; }

		public void GenerateThings()
		{
			things.AddRange(DefDatabase<PawnKindDef>.AllDefs.Where(k => !k.RaceProps.Humanlike).Select(k => PawnGenerator.GeneratePawn(k, null)));
		}
	}

	/// <summary>Keeps a map's passing ships in arrival order.</summary>
	public class PassingShipManager
	{
		public List<TradeShip> passingShips = new List<TradeShip>();

		public void AddShip(TradeShip ship) => passingShips.Add(ship);

		public void RemoveShip(TradeShip ship) => passingShips.Remove(ship);
	}

	public class FactionDef : Def
	{
		public bool hostileToPlayer;
	}

	public enum FactionRelationKind { Hostile, Neutral }

	public class Faction
	{
		public static readonly Faction OfPlayer = new Faction { def = new FactionDef { defName = "PlayerColony" } };

		public FactionDef def;

		/// <summary>Hostile when one side is the player and the other's def is hostile to the player.</summary>
		public FactionRelationKind RelationKindWith(Faction other)
		{
			bool hostile = (this == OfPlayer && other.def.hostileToPlayer) || (other == OfPlayer && def.hostileToPlayer);
			return hostile ? FactionRelationKind.Hostile : FactionRelationKind.Neutral;
		}

		public override string ToString() => def.defName;
	}

	/// <summary>One faction for each faction def, made when first asked for.</summary>
	public static class FactionUtility
	{
		static readonly List<Faction> factions = new List<Faction> { Faction.OfPlayer };

		public static Faction DefaultFactionFrom(FactionDef ft)
		{
			if (ft == null) return null;
			Faction faction = factions.Find(f => f.def == ft);
			if (faction == null) factions.Add(faction = new Faction { def = ft });
			return faction;
		}
	}

	public static class InteractionWorker_RecruitAttempt
	{
		public static void DoRecruit(Pawn recruiter, Pawn recruitee, float chance, bool useAudiovisualEffects)
		{
			recruitee.Faction = recruiter.Faction;
		}
	}

	public static class ThingDefOf
	{
		public static ThingDef Human = new ThingDef { defName = "Human", race = new RaceProperties { Humanlike = true, hasGenders = true } };
	}

	public static class LetterDefOf
	{
		public static LetterDef PositiveEvent = new LetterDef { defName = "PositiveEvent" };
	}
}
