/*
 * Exercises ThrowMenuProvider on a 10x10 map with the colonist Ann at (1, 1) and the downed Bob at
 * (5, 1). The tests cover the options a right-click gives, the job that follows a chosen option
 * and a clicked cell, and how a reservation shuts out a second carrier. Table-driven theories
 * check the rules for targets, trust, impairment and carriers, setting ThrowSet fields directly.
 */
using Blues;
using RimWorld;
using Verse;
using Verse.AI;
using Xunit;

public class MenuTests
{
	readonly Map map = new Map(10, 10);
	readonly Pawn ann, bob;
	readonly ThrowMenuProvider provider = new ThrowMenuProvider();

	public MenuTests()
	{
		// Loading again replaces each provider type's entry in FloatMenuMakerMap.providers instead
		// of adding one, so a right-click runs each provider once.
		Game.Load();
		ann = Spawn(1, 1, new Pawn { Faction = Faction.OfPlayer, LabelShort = "Ann" });
		bob = Spawn(5, 1, new Pawn { Downed = true, gender = Gender.Male, LabelShort = "Bob" });
	}

	Pawn Spawn(int x, int z, Pawn pawn) => (Pawn)GenSpawn.Spawn(pawn, new IntVec3(x, 0, z), map);

	List<FloatMenuOption> RightClick(Pawn target) => FloatMenuMakerMap.GetOptions(new List<Pawn> { ann }, target.Position);

	/// <summary>
	/// The clicked cell is left at (0, 0); the theories call the validity checks on the provider
	/// field directly rather than through GetOptions.
	/// </summary>
	FloatMenuContext Context(Pawn selected) => new FloatMenuContext(new List<Pawn> { selected }, default);

	[Fact]
	public void RightClickOffersThrowOrCarryAndDisablesUnreachable()
	{
		FloatMenuOption option = Assert.Single(RightClick(bob));
		Assert.Equal(("Throw him", false), (option.Label, option.Disabled));
		ThrowSet.useCarryText = true;
		Assert.Equal("Carry Bob", RightClick(bob).Single().Label);
		ann.health.capacities.levels[PawnCapacityDefOf.Moving] = .1f;
		Assert.Empty(RightClick(ann));

		Pawn cy = Spawn(8, 8, new Pawn { Downed = true, LabelShort = "Cy" });
		// These eight walls ring Cy's cell on every side, so no path reaches a cell next to him
		// and the option comes back disabled.
		for (int x = 7; x <= 9; x++) for (int z = 7; z <= 9; z++) if (x != 8 || z != 8) map.walls.Add(new IntVec3(x, 0, z));
		option = Assert.Single(RightClick(cy));
		Assert.Equal(("Ann can't reach Cy", true), (option.Label, option.Disabled));
	}

	[Fact]
	public void ChosenOptionCarriesThePawnOntoTheClickedCell()
	{
		map.walls.Add(new IntVec3(3, 0, 5));
		RightClick(bob).Single().Chosen();
		// (3, 5) is the wall added above; a refused click leaves targeting open, so the next click
		// on (6, 6) is taken.
		Assert.False(Find.Targeter.ClickCell(new IntVec3(3, 0, 5)));
		Assert.True(Find.Targeter.ClickCell(new IntVec3(6, 0, 6)));
		for (int tick = 0; tick < 30 && ann.jobs.curJob != null; tick++) map.Tick();
		Assert.Equal((null, new IntVec3(6, 0, 6), true, null), (ann.jobs.curJob, bob.Position, bob.Spawned, ann.carryTracker.CarriedThing));
	}

	[Fact]
	public void ReservedPawnRefusesASecondCarrierAndSwitchingOffDropsIt()
	{
		RightClick(bob).Single().Chosen();
		Find.Targeter.ClickCell(new IntVec3(8, 0, 8));
		Pawn dan = Spawn(1, 3, new Pawn { Faction = Faction.OfPlayer });
		// Ann's job already holds Bob in map.reservations, so Dan's job fails to reserve him and
		// TryTakeOrderedJob leaves Dan with no job.
		FloatMenuMakerMap.GetOptions(new List<Pawn> { dan }, bob.Position).Single().Chosen();
		Find.Targeter.ClickCell(new IntVec3(2, 0, 8));
		Assert.Null(dan.jobs.curJob);
		for (int tick = 0; tick < 10 && ann.carryTracker.CarriedThing == null; tick++) map.Tick();
		map.Tick();
		// The assertions expect the next tick to end Ann's job as failed; EndCurrentJob(false)
		// drops Bob on Ann's cell and removes her reservations.
		ThrowSet.enableMod = false;
		map.Tick();
		Assert.Equal((null, ann.Position, true), (ann.jobs.curJob, bob.Position, bob.Spawned));
		Assert.Empty(map.reservations);
	}

	[Theory]
	[InlineData(false, true, true, false, 2, 1f, false, true)]
	[InlineData(false, false, true, false, 1, .1f, false, false)]
	[InlineData(false, false, true, true, 1, .1f, false, true)]
	[InlineData(false, false, false, false, 2, 1f, true, true)]
	[InlineData(false, false, false, false, 2, 1f, false, false)]
	[InlineData(false, false, false, false, 3, .1f, false, false)]
	[InlineData(false, false, false, false, 3, .1f, true, true)]
	[InlineData(true, false, false, false, 1, .1f, false, true)]
	[InlineData(true, false, false, false, 1, 1f, true, false)]
	[InlineData(true, false, false, false, 2, 1f, true, true)]
	[InlineData(true, false, false, false, 3, .1f, false, false)]
	[InlineData(true, false, false, false, 3, .1f, true, true)]
	public void TargetRulesFollowHostilityConditionImpairmentAndTrust(bool animal, bool downed, bool hostile, bool allowEnemy, int cond, float moving, bool trusted, bool valid)
	{
		// A trusted animal joins the player's faction; hostile targets get a faction flagged
		// hostile to the player, and all others get no faction.
		var target = new Pawn { animal = animal, Downed = downed, Faction = hostile ? new Faction { hostileToPlayer = true } : animal && trusted ? Faction.OfPlayer : null };
		target.health.capacities.levels[PawnCapacityDefOf.Moving] = moving;
		if (trusted) target.relations.opinions[ann] = 90;
		(ThrowSet.allowEnemy, ThrowSet.humanCond, ThrowSet.animalCond) = (allowEnemy, cond, cond);
		Assert.Equal(valid, provider.TargetPawnValid(target, Context(ann)));
	}

	/// <summary>
	/// By these rows, trainMin 1 trusts only player animals, 2 needs obedience or a bond, and 3
	/// needs a bond with Ann.
	/// </summary>
	[Theory]
	[InlineData(1, true, false, false, true)]
	[InlineData(1, false, true, true, false)]
	[InlineData(2, false, true, false, true)]
	[InlineData(2, false, false, true, true)]
	[InlineData(2, true, false, false, false)]
	[InlineData(3, false, true, false, false)]
	[InlineData(3, false, false, true, true)]
	public void TrustNeedsFactionObedienceOrBondByTrainingLevel(int trainMin, bool player, bool obedient, bool bonded, bool trusted)
	{
		var animal = new Pawn { animal = true, Faction = player ? Faction.OfPlayer : null };
		if (obedient) animal.training.learned.Add(TrainableDefOf.Obedience);
		if (bonded) animal.relations.direct.Add((PawnRelationDefOf.Bond, ann));
		ThrowSet.trainMin = trainMin;
		Assert.Equal(trusted, ThrowMenuProvider.IsGoodBoy(animal, ann));
	}

	/// <summary>
	/// With movingRed 50 the rows treat Moving 0.5 and 0.4 as impaired and 0.6 as not, and with 0
	/// they expect even full Moving to count as impaired.
	/// </summary>
	[Theory]
	[InlineData(50, .5f, true)]
	[InlineData(50, .4f, true)]
	[InlineData(50, .6f, false)]
	[InlineData(0, 1f, true)]
	public void ImpairedMeansMovingAtOrBelowTheCap(int red, float moving, bool impaired)
	{
		ThrowSet.movingRed = red;
		bob.health.capacities.levels[PawnCapacityDefOf.Moving] = moving;
		Assert.Equal(impaired, ThrowMenuProvider.IsIncapped(bob, false));
	}

	[Theory]
	[InlineData("colonist", true)]
	[InlineData("slave", true)]
	[InlineData("stranger", false)]
	[InlineData("downed", false)]
	[InlineData("asleep", false)]
	[InlineData("busy", false)]
	public void OnlyAbleAwakeColonistsWithInterruptibleJobsMayCarry(string state, bool valid)
	{
		var pawn = new Pawn { Faction = state == "stranger" ? null : Faction.OfPlayer, slave = state == "slave", Downed = state == "downed", asleep = state == "asleep" };
		// A current job whose def is not player-interruptible makes the pawn busy.
		if (state == "busy") pawn.jobs.curJob = new Job { def = new JobDef { playerInterruptible = false } };
		Assert.Equal(valid, provider.SelectedPawnValid(pawn, Context(pawn)));
	}
}
