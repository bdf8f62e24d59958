/*
 * Mod entry point. It loads the persisted settings once and repairs a commonality that is still
 * NaN. After game data finishes loading, it writes that commonality into the zoological trader
 * def. The settings page is handled by the settings class, so changes made there only reach the
 * def at the next startup.
 */
using System;
using System.Linq;
using Verse;
using RimWorld;
using UnityEngine;

namespace ZoologicalOrbitalTraders
{
	public class ZoologicalOrbitalTraders : Mod
	{
		public static ZoologicalOrbitalTradersSettings Settings { get; private set; }

		public ZoologicalOrbitalTraders(ModContentPack content) : base(content)
		{
			Settings = GetSettings<ZoologicalOrbitalTradersSettings>();

			// Fix chance bung-up on loading data from updated mod
			if (Settings.zoologicalOrbitalTrader_commonality.Equals(Single.NaN))
				Settings.zoologicalOrbitalTrader_commonality = ModLister.HasActiveModWithName("Let's Trade!") ? 10 : 1;

			// Deferred because the trader def is only in DefDatabase once loading has finished.
			LongEventHandler.ExecuteWhenFinished(ChangeCommonalityOfTraderKindDef_ZoologicalOrbitalTrader);
		}

		public override void DoSettingsWindowContents(Rect inRect)
		{
			base.DoSettingsWindowContents(inRect);
			GetSettings<ZoologicalOrbitalTradersSettings>().DoWindowContents(inRect);
		}

		public override string SettingsCategory()
		{
			return "Zoological Orbital Traders";
		}

		public void ChangeCommonalityOfTraderKindDef_ZoologicalOrbitalTrader()
		{
			TraderKindDef traderKindDef = DefDatabase<TraderKindDef>.GetNamed("Orbital_ZoologicalTrader");
			traderKindDef.commonality = Settings.zoologicalOrbitalTrader_commonality;
		}
	}
}
