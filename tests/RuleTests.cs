using Blues;
using RimWorld;
using Verse;
using Xunit;

// ThrowSet is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
	[Fact]
	public void ClickerIsRefusedDownedHostileAcceptedAndNoReductionPassesAnyMoving()
	{
		var ann = new Pawn { Faction = Faction.OfPlayer };
		var enemy = new Pawn { Downed = true, Faction = new Faction { hostileToPlayer = true } };
		var context = new FloatMenuContext(new List<Pawn> { ann }, default);
		ThrowSet.allowEnemy = false;
		Assert.False(new ThrowMenuProvider().TargetPawnValid(ann, context));
		Assert.True(new ThrowMenuProvider().TargetPawnValid(enemy, context));

		ThrowSet.movingRed = 0;
		enemy.health.capacities.levels[PawnCapacityDefOf.Moving] = 1f;
		Assert.Equal(99f, ThrowSet.MovCap);
		Assert.True(ThrowMenuProvider.IsIncapped(enemy, false));
	}
}
