/*
 * Tests for the mod's settings. Every test shares the static ThrowSet fields and calls Game.Load
 * first, so each test sets the values it checks after that load. Loading restores saved settings,
 * and closing Dialog_ModSettings saves them for the next load. The heading tests check that each
 * rule number, moving reduction and training level produces the matching title text.
 */
using Blues;
using Verse;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void LoadingTheModRestoresSavedSettingsAndBindsTheJob()
	{
		// This is set before loading so the test shows that a value missing from the XML comes
		// back as 80 rather than staying at 5.
		ThrowSet.frenMin = 5;
		BluesThrow mod = Game.Load("<ModSettings><humanCond>3</humanCond><useCarryText>true</useCarryText></ModSettings>");

		Assert.Equal(3, ThrowSet.humanCond);
		Assert.True(ThrowSet.useCarryText);
		Assert.Equal(80, ThrowSet.frenMin);
		Assert.Equal("Carry Pawns", mod.SettingsCategory());
		Assert.Equal(typeof(JobDriver_CarryTo), Defs.BluesThrowToFloor.driverClass);
	}

	[Fact]
	public void WindowEditsSettingsThatTheNextLoadRestores()
	{
		var window = new Dialog_ModSettings(Game.Load());
		window.DoWindowContents();
		window.Click("Menu text: Throw");
		window.Click("or");
		// Clicking the "50" slider at .25f stores 25 in movingRed, which the heading shows as 100
		// - 25 = 75%.
		window.Click("50", .25f);
		Assert.Contains(Widgets.drawn, d => d.text == "Humans: moving at most 75% and opinion at least 80");
		window.Close();

		// These fields are overwritten so that the next load can only bring back the values that
		// closing the window saved.
		ThrowSet.useCarryText = false;
		ThrowSet.humanCond = ThrowSet.movingRed = 1;
		Game.Load(null);
		Assert.True(ThrowSet.useCarryText);
		Assert.Equal(3, ThrowSet.humanCond);
		Assert.Equal(25, ThrowSet.movingRed);

		// After toggling, the drawn list holds just one checkbox entry and one tooltip entry.
		window.Click("Enable the carry option");
		Assert.False(ThrowSet.enableMod);
		Assert.Equal(new[] { "checkbox", "tooltip" }, Widgets.drawn.Select(d => d.kind.Split(' ')[0]));
	}

	[Fact]
	public void ButtonsCycleBackToOneAndRuleOneHidesOpinionAndTraining()
	{
		var window = new Dialog_ModSettings(Game.Load());
		// Each field starts at 3, so one click on its button wraps it back to 1.
		ThrowSet.humanCond = ThrowSet.animalCond = ThrowSet.trainMin = 3;
		window.DoWindowContents();
		window.Click("Bonded");
		window.Click("and");
		window.Click("and");

		Assert.Equal((1, 1, 1), (ThrowSet.humanCond, ThrowSet.animalCond, ThrowSet.trainMin));
		Assert.Equal(3, Widgets.drawn.Count(d => d.kind == "button"));
		Assert.Equal(2, Widgets.drawn.Count(d => d.kind == "slider"));
		Assert.DoesNotContain(Widgets.drawn, d => d.text.StartsWith("Opinion"));
	}

	/// <summary>
	/// With a reduction of 0, rules 1 and 2 read "always", while rule 3 still names the opinion of
	/// 80.
	/// </summary>
	[Theory]
	[InlineData(1, 0, "Humans: always")]
	[InlineData(1, 30, "Humans: moving at most 70%")]
	[InlineData(2, 0, "Humans: always")]
	[InlineData(2, 30, "Humans: moving at most 70% or opinion at least 80")]
	[InlineData(3, 0, "Humans: opinion at least 80")]
	[InlineData(3, 30, "Humans: moving at most 70% and opinion at least 80")]
	public void HumanHeadingNamesTheRuleWithItsNumbers(int cond, int red, string heading)
	{
		BluesThrow mod = Game.Load();
		(ThrowSet.humanCond, ThrowSet.movingRed) = (cond, red);
		Assert.Equal(heading, mod.GetDynamicHumanTitle());
	}

	/// <summary>
	/// Training levels 1, 2 and 3 read as tamed, obedient and bonded to the carrier.
	/// </summary>
	[Theory]
	[InlineData(1, 0, 1, "Animals: always")]
	[InlineData(1, 40, 1, "Animals: moving at most 60%")]
	[InlineData(2, 0, 2, "Animals: always")]
	[InlineData(2, 40, 1, "Animals: moving at most 60% or tamed")]
	[InlineData(3, 0, 3, "Animals: bonded to the carrier")]
	[InlineData(3, 40, 2, "Animals: moving at most 60% and obedient or bonded to the carrier")]
	public void AnimalHeadingNamesTheRuleWithItsNumbersAndTraining(int cond, int red, int train, string heading)
	{
		BluesThrow mod = Game.Load();
		(ThrowSet.animalCond, ThrowSet.animalRed, ThrowSet.trainMin) = (cond, red, train);
		Assert.Equal(heading, mod.GetDynamicAnimalTitle());
	}

	/// <summary>
	/// Values 0 and 4 give the same labels as 1.
	/// </summary>
	[Theory]
	[InlineData(0, "only", "Tamed")]
	[InlineData(2, "or", "Trained")]
	[InlineData(4, "only", "Tamed")]
	public void OperatorAndTrainingLabelsFallBackOutsideOneToThree(int value, string op, string training)
	{
		BluesThrow mod = Game.Load();
		Assert.Equal(op, mod.GetOperatorLabel(value));
		Assert.Equal(training, (string)mod.AnimalHoist(value));
	}
}
