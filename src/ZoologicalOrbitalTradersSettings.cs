/*
 * Holds the persisted commonality and debug toggle, and draws the mod's settings page. Commonality
 * comes from one of two seven-step preset tables, one per spawn-chance scale, or is typed into a
 * numeric field and committed with Set. A mode button converts the current value between the two
 * scales. Debug controls call the static tools to force a trader, equip the spawn-all-animals
 * tool, or tame everything on the current map.
 */
using System;
using Verse;
using RimWorld;
using UnityEngine;

namespace ZoologicalOrbitalTraders
{
	public class ZoologicalOrbitalTradersSettings : ModSettings
	{
		/// <summary>
		/// NaN marks a value that was never set; the mod constructor replaces it with 10 or 1,
		/// depending on whether the trade mod is active.
		/// </summary>
		public float zoologicalOrbitalTrader_commonality = Single.NaN;

		public bool showDebugSettings = false;

		/// <summary>
		/// Cleared after the first draw so the edit buffers are filled only once; refreshing them
		/// every frame would overwrite whatever the user is typing.
		/// </summary>
		private bool isFirstFrame = true;

		/// <summary>
		/// Matches the length of both preset tables and the seven preset buttons, which use indices
		/// 0 through 6.
		/// </summary>
		public const int commonalityPresets = 7;
		/// <summary>
		/// Index-aligned with the vanilla table, so the same index is the same rarity tier on
		/// either scale; for example, index 3 is 10 here and 1 there.
		/// </summary>
		readonly float[] arrayCommonalityLetsTrade = new float[] { 0, 2, 5, 10, 15, 20, 40 };
		public float[] arrayCommonalityVanilla = new float[] { 0, 0.33f, 0.66f, 1, 1.5f, 2, 3 };

		/// <summary>
		/// Chooses which table the presets read from. It starts from whether the mod is active and
		/// is not saved in ExposeData, so it resets each session.
		/// </summary>
		private bool considerLetsTrade = ModLister.HasActiveModWithName("Let's Trade!");

		/// <summary>
		/// Text and parsed value behind the custom numeric field; the parsed value only reaches the
		/// setting when Set is pressed.
		/// </summary>
		private string editBufferString = "";
		private float editBufferFloat;

		public void DoWindowContents(Rect canvas)
		{
			Listing_Standard ls = new Listing_Standard();
			ls.Begin(canvas);

			// On the first frame update the textfield values from the prefs, can't do in constructor as prefs load after the constructor first runs.
			if (isFirstFrame)
			{
				UpdateDisplayValues();
				isFirstFrame = false;
			}

			#region Settings
			ls.Label(((ModLister.HasActiveModWithName("Let's Trade!")) ? "Let's Trade!" : "Vanilla") + " detected!");
			ls.Label("Using " + ((considerLetsTrade) ? "Let's Trade!" : "vanilla") + " trader-spawning chances.", -1f,
				"Let's Trade! " + ((ModLister.HasActiveModWithName("Let's Trade!")) ? "<b>is</b>" : "is <b>not</b>") + " installed!\n"
				+ "(And that's okay.)\n"
				+ "(However, using the wrong mode will cause either extemely few, or extremely many too show up.)");

			Rect changeMethodButton = new Rect(canvas.width - canvas.width/3, 18, canvas.width/3, 28);
			if (Widgets.ButtonText(changeMethodButton, "Change spawn-chance calculator"))
			{
				considerLetsTrade = !considerLetsTrade; // Change mode

				// check if current value is also a preset, and adjust it instead of directly multiplying (which will leave it at a non-preset value most of the time)
				int presetIndex = Array.IndexOf((considerLetsTrade) ? arrayCommonalityVanilla : arrayCommonalityLetsTrade, zoologicalOrbitalTrader_commonality);
				// Looked up in the table of the mode just left. For example, vanilla 0.66 is index
				// 2, which becomes 5 on the Let's Trade! scale. A non-preset value is scaled
				// instead, so 0.5 becomes 5; 0 also takes that path but stays 0 either way.
				if (0 < presetIndex && presetIndex < commonalityPresets)
					zoologicalOrbitalTrader_commonality = ((considerLetsTrade) ? arrayCommonalityLetsTrade : arrayCommonalityVanilla)[presetIndex];
				else zoologicalOrbitalTrader_commonality = (zoologicalOrbitalTrader_commonality*((considerLetsTrade)?10:0.1f));

				UpdateDisplayValues(); // Update numbers shown
			}

			ls.GapLine();

			ls.Label("Commonality: " + zoologicalOrbitalTrader_commonality.ToString(), -1f,
				"How common Zoological Orbital Traders are."
				+ "\nVanilla traders have values of 0~3."
				+ ( (ModLister.HasActiveModWithName("Let's Trade!")) ? "\nLet's Trade! has values 0~40." : ""));
			ls.Label("(After changing this value please restart RimWorld for the new settings to take effect.)");


			// Preset Buttons
			float[] buttonPos = new float[] { canvas.width*0.675f, canvas.height*0.125f, canvas.width/4, 28};

			// Seven buttons are stacked 28 pixels apart, starting an eighth of the way down the
			// canvas; each sets the current mode's preset at its own index and refreshes the edit
			// buffers.
			Rect presetButtonNone = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*0, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonNone, "Never"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[0] : arrayCommonalityVanilla[0];
				UpdateDisplayValues();
			}
			Rect presetButtonRare = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*1, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonRare, "Rare"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[1] : arrayCommonalityVanilla[1];
				UpdateDisplayValues();
			}
			Rect presetButtonUncommon = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*2, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonUncommon, "Uncommon"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[2] : arrayCommonalityVanilla[2];
				UpdateDisplayValues();
			}
			Rect presetButtonDefault = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*3, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonDefault, "Average (default)"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[3] : arrayCommonalityVanilla[3];
				UpdateDisplayValues();
			}
			Rect presetButtonCommon = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*4, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonCommon, "Common"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[4] : arrayCommonalityVanilla[4];
				UpdateDisplayValues();
			}
			Rect presetButtonVeryCommon = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*5, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonVeryCommon, "Very Common"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[5] : arrayCommonalityVanilla[5];
				UpdateDisplayValues();
			}
			Rect presetButtonAbundant = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*6, buttonPos[2], buttonPos[3]);
			if (Widgets.ButtonText(presetButtonAbundant, "Abundant"))
			{
				zoologicalOrbitalTrader_commonality = (considerLetsTrade) ? arrayCommonalityLetsTrade[6] : arrayCommonalityVanilla[6];
				UpdateDisplayValues();
			}

			// Custom Settings
			Rect numericCustomSetting = new Rect(buttonPos[0], buttonPos[1] + buttonPos[3]*7, buttonPos[2] - buttonPos[2]/5, buttonPos[3]);
			Widgets.TextFieldNumeric<float>(numericCustomSetting, ref editBufferFloat, ref editBufferString);

			Rect setCustomButton = new Rect(buttonPos[0] + buttonPos[2]*4/5, buttonPos[1] + buttonPos[3]*7, buttonPos[2]/5, buttonPos[3]);
			if (Widgets.ButtonText(setCustomButton, "Set"))
			{
				zoologicalOrbitalTrader_commonality = editBufferFloat;
			}
			#endregion

			#region Developer Tools
			float[] debugPos = new float[] { 0, canvas.height*0.55f, canvas.width*0.4f, 28};
			Widgets.Label(new Rect(debugPos[0], debugPos[1], canvas.width*0.165f, debugPos[3]), "Show debug controls: ");
			Widgets.Checkbox(canvas.width*0.165f, debugPos[1], ref showDebugSettings);
			if (showDebugSettings)
			{
				Rect debugSpawnTrader = new Rect(debugPos[0], debugPos[1] + debugPos[3]*1, debugPos[2], debugPos[3]);
				if (Widgets.ButtonText(debugSpawnTrader, "Force spawn a Zoological Orbital Trader"))
				{
					if (Find.CurrentMap is not null)
					{
						TraderKindDef traderKindDef = DefDatabase<TraderKindDef>.GetNamed("Orbital_ZoologicalTrader");
						// Builds a ship from the zoological trader def, adds it to the current
						// map's passing ships (dropping the first listed ship when more than four
						// are present), generates its stock and posts a letter.
						ZoologicalObritalTradersTools.SpawnSpecificOrbitalTrader(traderKindDef, "The Buggers", Find.CurrentMap, "Zoological trader",
							"A requested tradeship has arrived.\n\nThey are known to aid with debugging. They are a zoological trader.\n\nThey are not affiliated with any faction.");
					}
					else Log.Error("You can't spawn a ship outside of a game/map!");
				}

				Rect debugSpawnAllAnimals = new Rect(debugPos[0], debugPos[1] + debugPos[3]*2, debugPos[2], debugPos[3]);
				if (Widgets.ButtonText(debugSpawnAllAnimals, "Tool: Spawn all animals"))
				{
					if (Find.CurrentMap is not null)
					{
						// Only equips the tool; the spawn runs later through the tool's action, at
						// the mouse cell on the current map.
						DebugTools.curTool = ZoologicalObritalTradersTools.debugTool_SpawnAllAnimals;
					}
					else Log.Error("This debug tool cannot be equiped outside of a game/map!");
				}

				Rect debugTameEverything = new Rect(debugPos[0], debugPos[1] + debugPos[3]*3, debugPos[2], debugPos[3]);
				if (Widgets.ButtonText(debugTameEverything, "Tame everything on map"))
				{
					if (Find.CurrentMap != null)
					{
						// Uses the first free colonist on the current map as the tamer, and logs
						// an error if there is none.
						ZoologicalObritalTradersTools.TameAllAnimals();
					}
					else Log.Error("You can't tame everything on a map, when you are not on a map!");
				}
			}
			#endregion

			ls.End();
		}

		public override void ExposeData()
		{
			base.ExposeData();
			// Stored under the key "commonality". With forceSave false, a value equal to the
			// 10-or-1 default is not written, and a missing key loads as that default.
			Scribe_Values.Look(ref zoologicalOrbitalTrader_commonality, "commonality",
				((ModLister.HasActiveModWithName("Let's Trade!")) ? 10 : 1),
			false);
			Scribe_Values.Look(ref showDebugSettings, "show_debug_settings");
		}

		/// <summary>
		/// Call after any change to the commonality that the custom field should show, so the
		/// buffer text and value match the stored setting.
		/// </summary>
		public void UpdateDisplayValues()
		{
			editBufferString = zoologicalOrbitalTrader_commonality.ToString();
			editBufferFloat = zoologicalOrbitalTrader_commonality;
		}
	}
}
