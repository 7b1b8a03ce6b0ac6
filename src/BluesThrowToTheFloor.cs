/*
 * Adds a right-click option that lets an able colonist or colony slave pick up another pawn and
 * carry it to a cell the player then chooses. ThrowMenuProvider decides which selected pawns and
 * targets get the option, reading the static settings in ThrowSet. Clicking the option opens a
 * cell targeter, whose callback builds a job of the JobDef bound in Defs with the pawn as target A
 * and the cell as target B. JobDriver_CarryTo then walks to the pawn, lifts it, walks to the cell
 * and drops it there.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;
using UnityEngine;

namespace Blues
{
    public class JobDriver_CarryTo : JobDriver
    {
        /// <summary>
        /// Target A holds the pawn to carry and target B the destination cell, matching the order
        /// GetSingleOptionFor passes them to MakeJob.
        /// </summary>
        private const TargetIndex CarryTargetInd = TargetIndex.A;

        private const TargetIndex DestCellInd = TargetIndex.B;

        protected Pawn CarryTarget
        {
            get
            {
                return (Pawn)job.GetTarget(CarryTargetInd).Thing;
            }
        }

        protected IntVec3 DestCell
        {
            get { return job.GetTarget(DestCellInd).Cell; }
        }

        /// <summary>
        /// Only the carried pawn is reserved, by one claimant, so another job cannot claim it
        /// meanwhile; the destination cell is not reserved.
        /// </summary>
        public override bool TryMakePreToilReservations(bool errorOnFailed)
        {
            return pawn.Reserve(CarryTarget, job, 1, -1, null, errorOnFailed);
        }

        protected override IEnumerable<Toil> MakeNewToils()
        {
            // Checked while the job runs, so switching the mod off in the settings ends a carry
            // already under way.
            base.AddFailCondition(() => !ThrowSet.enableMod);
            this.FailOnDestroyedOrNull(CarryTargetInd);
            yield return Toils_Goto.GotoThing(CarryTargetInd, PathEndMode.ClosestTouch)
                .FailOnDespawnedNullOrForbidden(CarryTargetInd)
                .FailOnSomeonePhysicallyInteracting(CarryTargetInd);
            yield return Toils_Haul.StartCarryThing(CarryTargetInd, false, false, false, true, false);
            yield return Toils_Goto.GotoCell(DestCellInd, PathEndMode.OnCell);
            yield return new Toil
            {
                initAction = delegate
                {
                    // The GotoCell toil before this uses OnCell, so the carrier's own position is
                    // the chosen destination, and Direct placement puts the pawn on exactly that
                    // cell.
                    Thing thing;
                    pawn.carryTracker.TryDropCarriedThing(pawn.Position, ThingPlaceMode.Direct, out thing, null);
                },
                defaultCompleteMode = ToilCompleteMode.Instant
            };
        }

    }


    public class ThrowMenuProvider : FloatMenuOptionProvider
    {
        protected override bool Drafted
        {
            get
            {
                return true;
            }
        }

        protected override bool Undrafted
        {
            get
            {
                return true;
            }
        }

        protected override bool RequiresManipulation
        {
            get
            {
                return true;
            }
        }

        protected override bool Multiselect
        {
            get
            {
                return false;
            }
        }

        public override bool SelectedPawnValid(Pawn pawn, FloatMenuContext context)
        {
            // Only awake colonists or colony slaves that are neither dead nor downed qualify, and a current
            // job the player may not interrupt hides the option.
            if ((!pawn.IsColonist && !pawn.IsSlaveOfColony) || pawn.DeadOrDowned || !pawn.Awake()) return false;
            else if (pawn.jobs?.curJob != null && !pawn.jobs.curJob.def.playerInterruptible) return false;
            else return base.SelectedPawnValid(pawn, context);
        }

        public override bool TargetPawnValid(Pawn pawn, FloatMenuContext context)
        {
            Pawn clicker = context.FirstSelectedPawn;
            // Order matters: downed targets are accepted before the hostility check, so allowEnemy
            // only affects targets still on their feet.
            if (pawn == clicker) return false;
            else if (pawn.Downed) return true;
            else if (DoWeHaveAProblem(pawn)) return false;

            else if (pawn.AnimalOrWildMan())
            {
                // The cond setting picks the rule: 1 accepts only impaired targets, 2 accepts
                // impaired or trusted ones, 3 needs both. With animalCond 3, an impaired animal
                // must still pass IsGoodBoy.
                return IsIncapped(pawn, true) ? ThrowSet.animalCond != 3 || IsGoodBoy(pawn, clicker) : ThrowSet.animalCond == 2 && IsGoodBoy(pawn, clicker);
            }
            else return IsIncapped(pawn, false) ?
                ThrowSet.humanCond != 3 || IsLovely(pawn, clicker) : ThrowSet.humanCond == 2 && IsLovely(pawn, clicker);
        }

        public static bool IsIncapped(Pawn pawn, bool animal)
        {
            // If health or capacities is null, the lifted comparison is false and the pawn counts
            // as unimpaired. With movingRed 50 the cap is 0.5, so Moving 0.4 passes and 0.6 does
            // not.
            return pawn.health?.capacities?.GetLevel(PawnCapacityDefOf.Moving) <= (animal ? ThrowSet.AniCap : ThrowSet.MovCap);
        }

        public static bool IsGoodBoy(Pawn pawn, Pawn handler)
        {
            // Level 1 checks only the player faction; levels 2 and 3 check obedience or a bond
            // with this handler and do not check faction.
            if (ThrowSet.trainMin == 1 && pawn.Faction == Faction.OfPlayer) return true;
            else if (ThrowSet.trainMin == 2 && pawn.training?.HasLearned(TrainableDefOf.Obedience) == true ||
           ThrowSet.trainMin == 2 && pawn.relations?.DirectRelationExists(PawnRelationDefOf.Bond, handler) == true) return true;
            else if (ThrowSet.trainMin == 3 && pawn.relations?.DirectRelationExists(PawnRelationDefOf.Bond, handler) == true) return true;
            else return false;
        }

        public static bool IsLovely(Pawn pawn, Pawn taker)
        {
            // A null relations tracker makes the comparison false, so such pawns never pass the
            // opinion test.
            return pawn.relations?.OpinionOf(taker) >= ThrowSet.FrenMin;
        }

        public static bool DoWeHaveAProblem(Pawn takee)
        {
            if (takee.HostileTo(Faction.OfPlayer) && !ThrowSet.allowEnemy) return true;
            else return false;
        }
        protected override FloatMenuOption GetSingleOptionFor(Pawn clickedPawn, FloatMenuContext context)
        {
            Pawn clicker = context.FirstSelectedPawn;

            // An unreachable target still gets a menu entry, shown disabled with the reason.
            if (!clicker.CanReach(clickedPawn, PathEndMode.ClosestTouch, Danger.Deadly))
            {
                return new FloatMenuOption("BluesThrowCantReach".Translate(clicker.LabelShort, clickedPawn.LabelShort), null)
                {
                    Disabled = true
                };
            }

            string throwString = ThrowSet.useCarryText ? "BluesCarryMenu".Translate(clickedPawn.LabelShort) : "BluesThrowMenu".Translate(clickedPawn.gender.GetObjective());

            return new FloatMenuOption(throwString, delegate
            {
                TargetingParameters parameters = new TargetingParameters()
                {
                    canTargetLocations = true,
                    validator = t => t.Cell.InBounds(clicker.Map) && t.Cell.Walkable(clicker.Map) && clicker.CanReach(t.Cell, PathEndMode.Touch, Danger.Deadly)
                };

                Find.Targeter.BeginTargeting(parameters, delegate (LocalTargetInfo dest)
                {
                    Job job = JobMaker.MakeJob(Defs.BluesThrowToFloor, clickedPawn, dest.Cell);
                    job.count = 1;

                    // Issued as a player order; SelectedPawnValid already required the carrier's
                    // current job to be interruptible.
                    clicker.jobs.TryTakeOrderedJob(job, JobTag.Misc);
                }, clicker);

            }, MenuOptionPriority.GoHere);
        }
    }

    [DefOf]
    public static class Defs
    {
        /// <summary>
        /// Bound at startup to the JobDef whose defName matches this field's name.
        /// </summary>
        public static JobDef BluesThrowToFloor;

        static Defs()
        {
            DefOfHelper.EnsureInitializedInCtor(typeof(Defs));
        }
    }
}
