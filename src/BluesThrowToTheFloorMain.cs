/*
 * Holds the add-on's settings as static fields, saves and loads them, and draws the window that
 * edits them. The fields are static so the menu provider and job driver read them directly, while
 * ExposeData persists them and the Mod constructor loads them through GetSettings.
 * DoSettingsWindowContents runs every GUI frame and writes slider and button results straight into
 * ThrowSet. Its section headings come from GetDynamicHumanTitle and GetDynamicAnimalTitle, which
 * choose a translation key for the current combination of values and pass it the matching numbers.
 */
using RimWorld;
using Verse;
using Verse.AI;
using UnityEngine;

namespace Blues
{
	public class ThrowSet : ModSettings
	{
		public static bool enableMod = true;
		public static bool useCarryText = false;

		public static int trainMin = 1; //1 = tame, 2 = trained or bonded, 3 = bonded

		public static int animalCond = 2; //1 means only the moving threshold, 2 means moving threshold or training, 3 means both
		public static int humanCond = 2; //1 means only the moving threshold, 2 means moving threshold or opinion, 3 means both

		public static int frenMin = 80; //opinion threshold

		public static int movingRed = 50; //Threshold for lowest moving/animal moving thresholds
		public static int animalRed = 50; //Threshold for lowest moving/animal moving thresholds

		public static bool allowEnemy = false; //Whether hostiles can be picked up at all

		/// <summary>
		/// Each default matches the field initializer, so a key missing from the settings file
		/// restores the same value the game starts with.
		/// </summary>
		public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Values.Look(ref enableMod, "enableMod", true, false);
			Scribe_Values.Look(ref useCarryText, "useCarryText", false, false);
			Scribe_Values.Look(ref trainMin, "trainMin", 1, false);
			Scribe_Values.Look(ref animalCond, "animalCond", 2, false);
			Scribe_Values.Look(ref humanCond, "humanCond", 2, false);
			Scribe_Values.Look(ref frenMin, "frenMin", 80, false);
			Scribe_Values.Look(ref movingRed, "movingRed", 50, false);
			Scribe_Values.Look(ref animalRed, "animalRed", 50, false);
			Scribe_Values.Look(ref allowEnemy, "allowEnemy", false, false);

		}

		/// <summary>
		/// A reduction of 0 returns 99, so practically any Moving level passes the threshold.
		/// Otherwise movingRed 30 gives 1 - 0.3 = 0.7, passing pawns moving at 70% or less, and 100
		/// gives 0, passing only pawns that cannot move.
		/// </summary>
		public static float MovCap
		{
			get
			{
				return movingRed == 0 ? 99f : 1f - (movingRed * 0.01f);
			}
		}

		public static float AniCap
		{
			get
			{
				return animalRed == 0 ? 99f : 1f - (animalRed * 0.01f);
			}
		}

		/// <summary>
		/// Read-only; the settings window writes frenMin directly.
		/// </summary>
		public static int FrenMin
		{
			get
			{
				return frenMin;
			}
		}
	}

	public class BluesThrow : Mod
	{
		public BluesThrow(ModContentPack mod) : base(mod)
		{
			// Loads the saved values into ThrowSet's static fields when the mod is constructed, so
			// the menu reads saved settings rather than initializers.
			GetSettings<ThrowSet>();
		}

		public override string SettingsCategory()
		{
			return "BluesThrowMain".Translate();
		}

		public string GetOperatorLabel(int i)
		{
			// Values outside 1–3 keep this default key: 1 shows no operator, 2 "or", 3 "and".
			string ops = "BluesOpNone";
			switch (i)
			{
				case 1:
					ops = "BluesOpNone";
					break;
				case 2:
					ops = "BluesOpOr";
					break;
				case 3:
					ops = "BluesOpAnd";
					break;
			}
			return ops.Translate();
		}

		public TaggedString AnimalHoist(int i)
		{
			// Same fallback as the operator label: anything outside 1–3 shows the tamed text.
			string key = "BluesAnimalHoistTamed";
			switch (i)
			{
				case 1:
					key = "BluesAnimalHoistTamed";
					break;
				case 2:
					key = "BluesAnimalHoistTrained";
					break;
				case 3:
					key = "BluesAnimalHoistBonded";
					break;
			}
			return key.Translate();
		}

		public string GetDynamicHumanTitle()
		{
			string titleKey;
			// A reduction of 0 means the movement test admits everyone, so the keys switch to the
			// Always or OnlyB variants that carry no percentage.
			bool hasRedMoving = ThrowSet.movingRed > 0;
			int scopeMoving = 100 - ThrowSet.movingRed;
			int scopeOpinion = ThrowSet.FrenMin;

			if (ThrowSet.humanCond == 1)
			{
				titleKey = hasRedMoving ? "BluesHumansOnlyA" : "BluesHumansAlways";
			}
			else if (ThrowSet.humanCond == 2)
			{
				titleKey = hasRedMoving ? "BluesHumansOr" : "BluesHumansAlways";
			}
			else
			{
				titleKey = hasRedMoving ? "BluesHumansAnd" : "BluesHumansOnlyB";
			}

			// Arguments must match what each key expects. With humanCond 2 both numbers are passed
			// even for the Always key; movingRed 30 and frenMin 80 give 70 and 80. The final
			// return covers humanCond 3 with movingRed 0, where only the opinion threshold
			// applies.
			if (ThrowSet.humanCond == 3 && hasRedMoving)
			{
				return titleKey.Translate(scopeMoving, scopeOpinion);
			}
			if (ThrowSet.humanCond == 2)
			{
				return titleKey.Translate(scopeMoving, scopeOpinion);
			}
			if (ThrowSet.humanCond == 1 && hasRedMoving)
			{
				return titleKey.Translate(scopeMoving);
			}
			if (ThrowSet.humanCond == 1)
			{
				return titleKey.Translate();
			}

			return titleKey.Translate(scopeOpinion);

		}


		public string GetDynamicAnimalTitle()
		{
			string titleKey = "";
			bool hasRedMoving = ThrowSet.animalRed > 0;
			int scopeMoving = 100 - ThrowSet.animalRed;



			if (ThrowSet.animalCond == 1)
			{
				titleKey = hasRedMoving ? "BluesAnimalsOnlyA" : "BluesAnimalsAlways";
			}
			if (ThrowSet.animalCond == 2)
			{
				titleKey = hasRedMoving ? "BluesAnimalsOr" : "BluesAnimalsAlways";
			}
			if (ThrowSet.animalCond == 3)
			{
				titleKey = hasRedMoving ? "BluesAnimalsAnd" : "BluesAnimalsOnlyB";
			}

			// The training level is translated separately and passed as an argument, so the
			// heading names the current requirement.
			string trainedKey = "";

			if (ThrowSet.trainMin == 1)
			{
				trainedKey = "BluesAnimalCond1";
			}
			if (ThrowSet.trainMin == 2)
			{
				trainedKey = "BluesAnimalCond2";
			}
			if (ThrowSet.trainMin == 3)
			{
				trainedKey = "BluesAnimalCond3";
			}

			// Same branch order as the human heading; the final return covers animalCond 3 with
			// animalRed 0 and passes only the training text.
			if (ThrowSet.animalCond == 3 && hasRedMoving)
			{
				return titleKey.Translate(scopeMoving, trainedKey.Translate());
			}
			if (ThrowSet.animalCond == 2)
			{
				return titleKey.Translate(scopeMoving, trainedKey.Translate());
			}
			if (ThrowSet.animalCond == 1 && hasRedMoving)
			{
				return titleKey.Translate(scopeMoving);
			}
			if (ThrowSet.animalCond == 1)
			{
				return titleKey.Translate();
			}

			return titleKey.Translate(trainedKey.Translate());

		}



		/// <summary>
		/// Runs every GUI frame; each widget draws and returns its new value in the same call, so
		/// assignments to ThrowSet take effect immediately.
		/// </summary>
		public override void DoSettingsWindowContents(Rect rect)
		{
			base.DoSettingsWindowContents(rect);
			Listing_Standard listingStandard = new Listing_Standard();
			listingStandard.Begin(rect.ContractedBy(10f));
			listingStandard.CheckboxLabeled("BluesEnableMod".Translate(), ref ThrowSet.enableMod, "BluesDisableMod".Translate());

			// While disabled, every other control is hidden, but the stored values are kept.
			if (ThrowSet.enableMod)
			{
				GUI.color = Color.gray;
				listingStandard.Label("<i>" + "BluesDownedNote".Translate() + "</i>");
				listingStandard.Gap();
				GUI.color = Color.white;

				Rect textRect = listingStandard.GetRect(24f);

				string menuText = ThrowSet.useCarryText ? "BluesMenuTextCarry".Translate() : "BluesMenuTextThrow".Translate();


				if (Widgets.ButtonText(textRect.LeftPart(0.4f), "BluesMenuTextOption".Translate(menuText)))
				{
					ThrowSet.useCarryText = !ThrowSet.useCarryText;
				}
				listingStandard.GapLine(70);


				listingStandard.Label(GetDynamicHumanTitle());
				listingStandard.Gap(30);

				Rect labelContainerMoveCom = listingStandard.GetRect(24f);
				// Labels use a left column of 42.5% and a right column starting at 57.5%, leaving
				// the middle free for the operator button drawn below.
				Rect labelMoveCom = new Rect(labelContainerMoveCom.x, labelContainerMoveCom.y, labelContainerMoveCom.width * .425f, labelContainerMoveCom.height);
				Rect labelContainerOpinion = new Rect(labelContainerMoveCom.x + labelContainerMoveCom.width * .575f, labelContainerMoveCom.y, labelContainerMoveCom.width * .425f, labelContainerMoveCom.height);

				GUI.color = Color.gray;
				// Shows the cap as a percentage: movingRed 50 displays 50, matching MovCap 0.5.
				Widgets.Label(labelMoveCom, "BluesMovingCap".Translate(100 - ThrowSet.movingRed));
				if (ThrowSet.humanCond > 1)
				{
					Widgets.Label(labelContainerOpinion, "BluesFrenMin".Translate(ThrowSet.FrenMin));
				}
				GUI.color = Color.white;
				Rect settingContainerMovingCom = listingStandard.GetRect(24f);
				Rect settingMovingCom = new Rect(settingContainerMovingCom.x, settingContainerMovingCom.y, settingContainerMovingCom.width * .4f, settingContainerMovingCom.height);
				Rect settingContainerMoveOpinionOperator = new Rect(settingContainerMovingCom.x + settingContainerMovingCom.width * .47f, settingContainerMovingCom.y - 5f, settingContainerMovingCom.width * .05f, settingContainerMovingCom.height);
				Rect settingContainerOpinion = new Rect(settingContainerMovingCom.x + settingContainerMovingCom.width * .575f, settingContainerMovingCom.y, settingContainerMovingCom.width * .425f, settingContainerMovingCom.height);

				// The slider returns a float; the cast truncates it to a whole percent.
				ThrowSet.movingRed = (int)Widgets.HorizontalSlider(settingMovingCom, ThrowSet.movingRed, 0f, 100f);

				if (Widgets.ButtonText(settingContainerMoveOpinionOperator, GetOperatorLabel(ThrowSet.humanCond), false))

				{
					// Each click cycles the human rule 1 → 2 → 3 → 1.
					ThrowSet.humanCond++;
					if (ThrowSet.humanCond > 3) ThrowSet.humanCond = 1;
				}


				// The opinion threshold only matters for rules 2 and 3, so its slider is shown
				// only then; the value is kept while hidden.
				if (ThrowSet.humanCond > 1)
				{
					ThrowSet.frenMin = (int)Widgets.HorizontalSlider(settingContainerOpinion, ThrowSet.frenMin, 0f, 100f);
				}

				listingStandard.Gap(30);

				Rect enemyContainer = listingStandard.GetRect(24);

				Rect checkboxAllowEnemy = new Rect(enemyContainer.x, enemyContainer.y, enemyContainer.width * .4f, enemyContainer.height);
				// Grayed while hostiles are disallowed, so the off state reads as inactive.
				GUI.color = ThrowSet.allowEnemy ? Color.white : Color.gray;

				Widgets.CheckboxLabeled(checkboxAllowEnemy, "BluesAllowEnemy".Translate(), ref ThrowSet.allowEnemy);

				GUI.color = Color.white;

				// The tooltip covers the same rect as the checkbox.
				TooltipHandler.TipRegion(checkboxAllowEnemy, "BluesEnemyDesc".Translate());

				listingStandard.GapLine(70);


				listingStandard.Label(GetDynamicAnimalTitle());
				listingStandard.Gap(30);
				Rect labelContainerAnimalMoveCom = listingStandard.GetRect(24f);
				Rect labelAnimalMoveCom = new Rect(labelContainerAnimalMoveCom.x, labelContainerAnimalMoveCom.y, labelContainerAnimalMoveCom.width * .425f, labelContainerAnimalMoveCom.height);

				GUI.color = Color.gray;
				Widgets.Label(labelAnimalMoveCom, "BluesAnimalCap".Translate(100 - ThrowSet.animalRed));
				GUI.color = Color.white;

				Rect settingContainerAnimalMovingCom = listingStandard.GetRect(24f);
				Rect settingAnimalMovingCom = new Rect(settingContainerAnimalMovingCom.x, settingContainerAnimalMovingCom.y, settingContainerAnimalMovingCom.width * .4f, settingContainerAnimalMovingCom.height);
				Rect settingContainerMoveTrainedOperator = new Rect(settingContainerAnimalMovingCom.x + settingContainerAnimalMovingCom.width * .47f, settingContainerAnimalMovingCom.y - 5f, settingContainerAnimalMovingCom.width * .05f, settingContainerAnimalMovingCom.height);
				// The training-level button gets a narrower 20% column to the right of the
				// operator.
				Rect settingContainerTrained = new Rect(settingContainerAnimalMovingCom.x + settingContainerAnimalMovingCom.width * .575f, settingContainerAnimalMovingCom.y - 5f, settingContainerAnimalMovingCom.width * .2f, settingContainerAnimalMovingCom.height);

				ThrowSet.animalRed = (int)Widgets.HorizontalSlider(settingAnimalMovingCom, ThrowSet.animalRed, 0f, 100f);

				if (Widgets.ButtonText(settingContainerMoveTrainedOperator, GetOperatorLabel(ThrowSet.animalCond), false))

				{
					ThrowSet.animalCond++;
					if (ThrowSet.animalCond > 3) ThrowSet.animalCond = 1;
				}


				// The training button appears only when the animal rule uses training; each click
				// cycles trainMin 1 → 2 → 3 → 1.
				if (ThrowSet.animalCond > 1)
				{
					if (Widgets.ButtonText(settingContainerTrained, AnimalHoist(ThrowSet.trainMin), false))

					{
						ThrowSet.trainMin++;
						if (ThrowSet.trainMin > 3) ThrowSet.trainMin = 1;
					}
				}
			}


			// Closes the listing opened by Begin; both calls must run in every frame.
			listingStandard.End();
		}



	}

}
