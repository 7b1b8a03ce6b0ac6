// Stand-in for RimWorld (namespace RimWorld): only the members the mod, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld;
[AttributeUsage(AttributeTargets.Class)]
public class DefOfAttribute : Attribute { }

public static class DefOfHelper
{
	/// <summary>
	/// Empty here; in RimWorld this call warns when a DefOf class is used before its fields are
	/// bound.
	/// </summary>
	public static void EnsureInitializedInCtor(Type defOf) { }
}

public class TrainableDef : Def { }

public class PawnRelationDef : Def { }

public static class PawnCapacityDefOf
{
	/// <summary>
	/// Fixed defs here, where RimWorld fills PawnCapacityDefOf from the loaded defs.
	/// </summary>
	public static readonly PawnCapacityDef Moving = new PawnCapacityDef { defName = "Moving" };
	public static readonly PawnCapacityDef Manipulation = new PawnCapacityDef { defName = "Manipulation" };
}

public static class TrainableDefOf
{
	public static readonly TrainableDef Obedience = new TrainableDef { defName = "Obedience" };
}

public static class PawnRelationDefOf
{
	public static readonly PawnRelationDef Bond = new PawnRelationDef { defName = "Bond" };
}

public class Faction
{
	public static readonly Faction OfPlayer = new Faction();
	public bool hostileToPlayer;
}

public class Pawn_TrainingTracker
{
	public readonly HashSet<TrainableDef> learned = new HashSet<TrainableDef>();

	public bool HasLearned(TrainableDef td) => learned.Contains(td);
}

public class Pawn_RelationsTracker
{
	public readonly List<(PawnRelationDef def, Pawn other)> direct = new List<(PawnRelationDef, Pawn)>();
	public readonly Dictionary<Pawn, int> opinions = new Dictionary<Pawn, int>();

	public bool DirectRelationExists(PawnRelationDef def, Pawn otherPawn) => direct.Contains((def, otherPawn));

	public int OpinionOf(Pawn other) => opinions.TryGetValue(other, out int opinion) ? opinion : 0;
}

public static class PawnUtility
{
	public static bool Awake(this Pawn p) => !p.asleep;

	public static bool AnimalOrWildMan(this Pawn p) => p.animal || p.wildMan;

	/// <summary>
	/// Hostility here is only whether either faction is flagged hostileToPlayer, so two different
	/// factions count as hostile when one is flagged; RimWorld decides from the relation between
	/// the two factions.
	/// </summary>
	public static bool HostileTo(this Thing t, Faction fac) => t.Faction != null && fac != null && t.Faction != fac && (t.Faction.hostileToPlayer || fac.hostileToPlayer);

	public static string GetObjective(this Gender gender) => gender == Gender.Male ? "him" : gender == Gender.Female ? "her" : "it";
}

public class FloatMenuContext(List<Pawn> selectedPawns, IntVec3 clickedCell)
{
	public readonly List<Pawn> allSelectedPawns = selectedPawns;
	public readonly IntVec3 ClickedCell = clickedCell;

	public Pawn FirstSelectedPawn => allSelectedPawns[0];
}

public abstract class FloatMenuOptionProvider
{
	protected abstract bool Drafted { get; }

	protected abstract bool Undrafted { get; }

	protected abstract bool Multiselect { get; }

	protected virtual bool RequiresManipulation => false;

	public virtual bool SelectedPawnValid(Pawn pawn, FloatMenuContext context) => true;

	public virtual bool TargetPawnValid(Pawn pawn, FloatMenuContext context) => true;

	protected virtual FloatMenuOption GetSingleOptionFor(Pawn clickedPawn, FloatMenuContext context) => null;

	internal IEnumerable<FloatMenuOption> GetOptions(FloatMenuContext context)
	{
		if (context.allSelectedPawns.Count > 1 && !Multiselect) yield break;
		foreach (Pawn p in context.allSelectedPawns)
			if (!(p.Drafted ? Drafted : Undrafted) || RequiresManipulation && p.health.capacities.GetLevel(PawnCapacityDefOf.Manipulation) <= 0f || !SelectedPawnValid(p, context)) yield break;
		foreach (Pawn target in context.FirstSelectedPawn.Map.Pawns.Where(t => t.Position == context.ClickedCell).ToList())
		{
			FloatMenuOption option = TargetPawnValid(target, context) ? GetSingleOptionFor(target, context) : null;
			if (option != null) yield return option;
		}
	}
}

public static class FloatMenuMakerMap
{
	public static readonly Dictionary<Type, FloatMenuOptionProvider> providers = new Dictionary<Type, FloatMenuOptionProvider>();

	public static List<FloatMenuOption> GetOptions(List<Pawn> selectedPawns, IntVec3 clickedCell) =>
		providers.Values.SelectMany(p => p.GetOptions(new FloatMenuContext(selectedPawns, clickedCell))).ToList();
}

public class Targeter
{
	private TargetingParameters parameters;
	private Action<LocalTargetInfo> action;
	private Pawn caster;

	public void BeginTargeting(TargetingParameters targetParams, Action<LocalTargetInfo> action, Pawn caster = null)
	{
		parameters = targetParams;
		this.action = action;
		this.caster = caster;
	}

	public bool ClickCell(IntVec3 cell)
	{
		if (action == null || !parameters.canTargetLocations || parameters.validator?.Invoke(new TargetInfo(cell, caster.Map)) == false) return false;
		Action<LocalTargetInfo> chosen = action;
		action = null;
		chosen(cell);
		return true;
	}
}
