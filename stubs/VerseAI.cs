// Stand-in for RimWorld (namespace Verse.AI): only the members the mod, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse.AI;
public enum TargetIndex { A, B }

public enum PathEndMode { OnCell, Touch, ClosestTouch }

public enum JobTag { Misc }

public enum ToilCompleteMode { Instant, PatherArrival }

public class Job
{
	public JobDef def;
	public LocalTargetInfo targetA, targetB;
	public int count = -1;

	public LocalTargetInfo GetTarget(TargetIndex ind) => ind == TargetIndex.A ? targetA : targetB;
}

public static class JobMaker
{
	public static Job MakeJob(JobDef def, LocalTargetInfo targetA, LocalTargetInfo targetB) => new Job { def = def, targetA = targetA, targetB = targetB };
}

public interface IJobEndable
{
	Pawn GetActor();

	void AddFailCondition(Func<bool> condition);
}

public class Toil : IJobEndable
{
	public Pawn actor;
	public Action initAction, tickAction;
	public ToilCompleteMode defaultCompleteMode = ToilCompleteMode.Instant;
	internal readonly List<Func<bool>> failConditions = new List<Func<bool>>();

	public Pawn GetActor() => actor;

	public void AddFailCondition(Func<bool> condition) => failConditions.Add(condition);
}

public abstract class JobDriver : IJobEndable
{
	public Pawn pawn;
	public Job job;
	private readonly List<Func<bool>> failConditions = new List<Func<bool>>();
	private List<Toil> toils;
	private int curToilIndex = -1;

	public abstract bool TryMakePreToilReservations(bool errorOnFailed);

	protected abstract IEnumerable<Toil> MakeNewToils();

	public Pawn GetActor() => pawn;

	public void AddFailCondition(Func<bool> condition) => failConditions.Add(condition);

	private bool Ended => pawn.jobs.curDriver != this;

	internal void Start()
	{
		toils = MakeNewToils().ToList();
		foreach (Toil toil in toils) toil.actor = pawn;
		NextToil();
	}

	private void NextToil()
	{
		while (!Ended)
		{
			if (++curToilIndex == toils.Count)
			{
				pawn.jobs.EndCurrentJob(true);
				return;
			}
			Toil toil = toils[curToilIndex];
			toil.initAction?.Invoke();
			if (toil.defaultCompleteMode != ToilCompleteMode.Instant) return;
		}
	}

	internal void DriverTick()
	{
		Toil toil = toils[curToilIndex];
		if (failConditions.Concat(toil.failConditions).Any(fails => fails()))
		{
			pawn.jobs.EndCurrentJob(false);
			return;
		}
		toil.tickAction?.Invoke();
		if (!Ended && !pawn.pather.Moving) NextToil();
	}
}

public class Pawn_JobTracker(Pawn pawn)
{
	public Job curJob;
	public JobDriver curDriver;

	public bool TryTakeOrderedJob(Job job, JobTag tag = JobTag.Misc)
	{
		if (curJob != null) EndCurrentJob(false);
		var driver = (JobDriver)Activator.CreateInstance(job.def.driverClass);
		driver.pawn = pawn;
		driver.job = job;
		if (!driver.TryMakePreToilReservations(true)) return false;
		curJob = job;
		curDriver = driver;
		driver.Start();
		return true;
	}

	public void EndCurrentJob(bool succeeded)
	{
		if (!succeeded) pawn.carryTracker.TryDropCarriedThing(pawn.Position, ThingPlaceMode.Direct, out _);
		foreach (Thing held in pawn.Map.reservations.Where(r => r.Value == pawn).Select(r => r.Key).ToList()) pawn.Map.reservations.Remove(held);
		curJob = null;
		curDriver = null;
	}

	public void JobTrackerTick() => curDriver?.DriverTick();
}

public class Pawn_PathFollower(Pawn pawn)
{
	private List<IntVec3> path = new List<IntVec3>();

	public bool Moving => path.Count > 0;

	public void StartPath(LocalTargetInfo dest, PathEndMode peMode)
	{
		List<IntVec3> found = ReachabilityUtility.FindPath(pawn, dest.Cell, peMode);
		path = found ?? new List<IntVec3>();
		if (found == null) pawn.jobs.EndCurrentJob(false);
	}

	internal void PatherTick()
	{
		if (!Moving) return;
		pawn.Position = path[0];
		path.RemoveAt(0);
	}
}

public static class ReachabilityUtility
{
	/// <summary>
	/// maxDanger is ignored, so whether a path exists depends on walls alone; RimWorld's
	/// reachability also weighs danger.
	/// </summary>
	public static bool CanReach(this Pawn pawn, LocalTargetInfo dest, PathEndMode peMode, Danger maxDanger) => pawn.Spawned && FindPath(pawn, dest.Cell, peMode) != null;

	internal static List<IntVec3> FindPath(Pawn pawn, IntVec3 dest, PathEndMode peMode)
	{
		var cameFrom = new Dictionary<IntVec3, IntVec3> { [pawn.Position] = pawn.Position };
		var open = new Queue<IntVec3>();
		open.Enqueue(pawn.Position);
		while (open.Count > 0)
		{
			IntVec3 c = open.Dequeue();
			if (peMode == PathEndMode.OnCell ? c == dest : Math.Abs(c.x - dest.x) <= 1 && Math.Abs(c.z - dest.z) <= 1)
			{
				var path = new List<IntVec3>();
				for (; c != pawn.Position; c = cameFrom[c]) path.Insert(0, c);
				return path;
			}
			for (int dx = -1; dx <= 1; dx++)
				for (int dz = -1; dz <= 1; dz++)
				{
					// Diagonal steps are taken even between two walls at a corner, and every step
					// costs the same; RimWorld's pathfinder blocks corner-cutting past walls and
					// weighs terrain costs.
					var next = new IntVec3(c.x + dx, 0, c.z + dz);
					if (next.Walkable(pawn.Map) && !cameFrom.ContainsKey(next))
					{
						cameFrom[next] = c;
						open.Enqueue(next);
					}
				}
		}
		return null;
	}
}

public static class ReservationUtility
{
	public static bool Reserve(this Pawn p, LocalTargetInfo target, Job job, int maxPawns = 1, int stackCount = -1, object layer = null, bool errorOnFailed = true)
	{
		// Only one pawn per thing is recorded, and maxPawns, stackCount, layer and errorOnFailed
		// are ignored, so a failed claim logs nothing; RimWorld's reservation manager uses these
		// arguments and logs an error on failure when errorOnFailed is true.
		if (p.Map.reservations.TryGetValue(target.Thing, out Pawn claimant) && claimant != p) return false;
		p.Map.reservations[target.Thing] = p;
		return true;
	}
}

public static class Toils_Goto
{
	public static Toil GotoThing(TargetIndex ind, PathEndMode peMode) => Goto(ind, peMode);

	public static Toil GotoCell(TargetIndex ind, PathEndMode peMode) => Goto(ind, peMode);

	private static Toil Goto(TargetIndex ind, PathEndMode peMode)
	{
		var toil = new Toil { defaultCompleteMode = ToilCompleteMode.PatherArrival };
		toil.initAction = () => toil.actor.pather.StartPath(toil.actor.jobs.curJob.GetTarget(ind), peMode);
		toil.tickAction = () => toil.actor.pather.PatherTick();
		return toil;
	}
}

public static class Toils_Haul
{
	public static Toil StartCarryThing(TargetIndex haulableInd, params bool[] flags)
	{
		var toil = new Toil();
		toil.initAction = () =>
		{
			if (!toil.actor.carryTracker.TryStartCarry(toil.actor.jobs.curJob.GetTarget(haulableInd).Thing)) toil.actor.jobs.EndCurrentJob(false);
		};
		return toil;
	}
}

public static class ToilFailConditions
{
	public static T FailOnDestroyedOrNull<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(ind, t => t == null || t.Destroyed);

	public static T FailOnDespawnedNullOrForbidden<T>(this T f, TargetIndex ind) where T : IJobEndable => f.FailOn(ind, t => t == null || !t.Spawned);

	public static T FailOnSomeonePhysicallyInteracting<T>(this T f, TargetIndex ind) where T : IJobEndable =>
		f.FailOn(ind, t => t?.Map != null && t.Map.reservations.TryGetValue(t, out Pawn other) && other != f.GetActor());

	private static T FailOn<T>(this T f, TargetIndex ind, Func<Thing, bool> fails) where T : IJobEndable
	{
		f.AddFailCondition(() => fails(f.GetActor().jobs.curJob.GetTarget(ind).Thing));
		return f;
	}
}
