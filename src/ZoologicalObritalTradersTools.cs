using System;
using System.Collections.Generic;
using System.Linq;

using Verse;
using Verse.AI;
using RimWorld;
using UnityEngine;

namespace ZoologicalOrbitalTraders
{
	/// <summary>
	/// Static helpers behind the settings page's debug buttons: forcing a trade ship's arrival,
	/// spawning every pawn kind, and taming the current map.
	/// </summary>
	public static class ZoologicalObritalTradersTools
	{
		/// <summary>Spawns a <see cref="TradeShip"/> and triggers a letter stating a specific ship has arrived.</summary>
		public static void SpawnSpecificOrbitalTrader(TradeShip tradeShip, Map map, string letterTitle, string letterBody)
		{
			if (tradeShip is null) throw new ArgumentNullException("tradeShip");

			if (map is not null)
			{
				// Above four passing ships the oldest one is dropped first, so a forced arrival
				// never grows the list past five.
				if (map.passingShipManager.passingShips.Count > 4) map.passingShipManager.RemoveShip(map.passingShipManager.passingShips[0]);
				map.passingShipManager.AddShip(tradeShip);
				// Stock is generated only after the ship joins the map's manager.
				tradeShip.GenerateThings();

				Find.LetterStack.ReceiveLetter(letterTitle, letterBody, LetterDefOf.PositiveEvent);
			}
			else Log.Error("You can't spawn a ship outside of a game/map!");
		}

		/// <summary>Spawns a <see cref="TradeShip"/> and triggers a letter stating a specific ship has arrived.</summary>
		public static void SpawnSpecificOrbitalTrader(TraderKindDef traderKind, string traderName, Map map, string letterTitle, string letterBody)
		{
			if (traderKind is null) throw new ArgumentNullException("traderKind");

			// The name is set here because the ship is built from the kind alone; a null name is
			// passed through as given.
			TradeShip tradeShip = new TradeShip(traderKind) { name = traderName };
			SpawnSpecificOrbitalTrader(tradeShip, map, letterTitle, letterBody);
		}

		/// <summary>
		/// Registered as a click tool, so the spawn happens at the cell under the mouse when the
		/// tool is used, not when the button is pressed.
		/// </summary>
		public static DebugTool debugTool_SpawnAllAnimals = new DebugTool("Spawn all animals", SpawnAllAnimals);

		/// <summary>Spawns every animal defined under <see cref="PawnKindDef"/>, or aliens for any faction, on to the map.</summary>
		public static void SpawnAllAnimals() { SpawnAllAnimals(Find.CurrentMap, UI.MouseCell()); }
		/// <summary>Spawns every animal defined under <see cref="PawnKindDef"/>, or aliens for any faction, on to the map.</summary>
		public static void SpawnAllAnimals(Map map, IntVec3 loc)
		{
			if (map is not null)
			{
				int animalCount = 0;
				List<Pawn> animalsSpawned = new List<Pawn>();
				List<PawnKindDef> animalsNotSpawned = new List<PawnKindDef>();

				foreach (PawnKindDef pkd in DefDatabase<PawnKindDef>.AllDefs)
				{
					try
					{
						// Every non-human kind is attempted, so kinds with a default faction (not
						// only animals) end up here too.
						if (pkd.race != ThingDefOf.Human) // Ensure not human NPC
						{
							Faction faction = FactionUtility.DefaultFactionFrom(pkd.defaultFactionType); // Ensure their faction is not hostile to the player
							// Kinds without a default faction spawn wild; kinds whose faction is
							// hostile to the player are only listed as skipped.
							if (faction is null || faction.RelationKindWith(Faction.OfPlayer) != FactionRelationKind.Hostile)
							{
								if (pkd.RaceProps.hasGenders) // Spawn males and females
								{
									// Starts at 1 to skip the first Gender value and spawn one
									// pawn for each remaining value.
									for (int i = 1; i < Enum.GetNames(typeof(Gender)).Length; i++)
									{
										Pawn pawn = PawnGenerator.GeneratePawn(pkd, faction);
										pawn.gender = (Gender)i;
										GenSpawn.Spawn(pawn, loc, map);
										animalCount += 1;
										animalsSpawned.Add(pawn);
									}
								}
								else // Spawn genderless things
								{
									Pawn pawn = PawnGenerator.GeneratePawn(pkd, faction);
									GenSpawn.Spawn(pawn, loc, map);
									animalCount += 1;
									animalsSpawned.Add(pawn);
								}
							}
							else animalsNotSpawned.Add(pkd); // Hostile faction
						}
						else animalsNotSpawned.Add(pkd); // Human
					}
					catch (Exception)
					{
						Log.Error("There was an error trying to spawn " + pkd + "! (Continuing if possible)");
					}
				}

				string stringSpawned = "";
				foreach (Pawn pawn in animalsSpawned)
				{
					stringSpawned += "(" + pawn.kindDef.race + ", " + pawn.gender + "), ";
				}
				// If nothing spawned the string is empty and Substring with length -2 throws
				// before this message is logged.
				Log.Message("Spawned " + animalCount + " animals!\n" + stringSpawned.Substring(0, stringSpawned.Length-2));

				string stringNotSpawned = "";
				foreach (PawnKindDef animalNotSpawned in animalsNotSpawned)
				{
					stringNotSpawned += animalNotSpawned + ", ";
				}
				// Same empty-string case: with no skipped kinds this throws.
				Log.Message(animalsNotSpawned.Count().ToString() + " things NOT spawned!\n" + stringNotSpawned.Substring(0, stringNotSpawned.Length-2));
			}
			else Log.Error("You can't spawn a ship outside of a game/map!");
		}

		public static DebugTool debugTool_TameAllAnimals = new DebugTool("Tame all animals", TameAllAnimals);

		/// <summary>Automatically tames every non-humanlike that can be tamed on the current map.</summary>
		public static void TameAllAnimals() { TameAllAnimals(Find.CurrentMap, Find.CurrentMap.mapPawns.FreeColonists.FirstOrDefault()); }
		/// <summary>Automatically tames every non-humanlike that can be tamed on the specified map.</summary>
		public static void TameAllAnimals(Map map, Pawn tamer)
		{
			if (map is not null)
			{
				if (tamer is null) { Log.Error("You can't tame everything on a map, when you have no free colonist to tame it!"); return; }
				int animalTameCountTotal = 0;

				Log.Message("Number of currently spawned Pawns on map: " + map.mapPawns.AllPawnsSpawnedCount);
				// Copied because recruiting changes pawn factions while the loop runs.
				List<Pawn> everyPawnOnMap = map.mapPawns.AllPawnsSpawned.ListFullCopy();

				List<Pawn> notTameableThings = new List<Pawn>();

				foreach (Pawn pawn in everyPawnOnMap)
				{
					if (TameUtility.CanTame(pawn))
					{
						InteractionWorker_RecruitAttempt.DoRecruit(tamer, pawn, 1f, useAudiovisualEffects: true);
						animalTameCountTotal += 1;
					}
					else if (pawn.Faction != tamer.Faction) notTameableThings.Add(pawn);
				}

				// Errors
				if (notTameableThings.Count != 0)
				{
					string notTameString = "";
					foreach (Pawn pawn in notTameableThings)
					{
						notTameString += "(" + pawn.KindLabel + ", " + pawn.Name + ", (" + pawn + ")), ";
					}
					Log.Error("Failed to tame " + notTameableThings.Count + " Pawns!\n" + notTameString.Substring(0, notTameString.Length-2));
				}

				Log.Message("Number of things tamed: " + animalTameCountTotal);
			}
			else Log.Error("You can't tame everything on a map, when you have no map!");
		}

	}
}
