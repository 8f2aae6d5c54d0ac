/*
 * Orders box-to-goal subgoals with a genetic search, then plans them one at a time with A*.
 * ordered_subgoals turns each goal into a SubGoal, builds 250 randomly shuffled and scored orders
 * through PopulationSequence and Shuffle, sorts them ascending by score and takes the order
 * returned by find_seed_state_to_start_ga. iterate breeds a sorted population through
 * CrossoverMember, crossover and maybe_mutate, keeping its size fixed. SearchSubGoalPlans walks a
 * chosen order: for each subgoal it adds the goal to the level, runs A*, prints a progress bar to
 * standard error and continues from the reached node's level. The nested classes are F# closures
 * and GeneratedSequenceBase state machines that carry these steps, and all randomness comes from
 * the shared rnd generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using static System.Math;
using static Microsoft.FSharp.Core.LanguagePrimitives;

using Lvl = Planning.LevelState;

public static partial class PlanningHTN
{
    /// <summary>
    /// Reads Randomness.RandomSource.Generator on every access instead of caching it, so every
    /// helper here draws from whatever generator that source currently holds.
    /// </summary>
    public static System.Random rnd { get { return Randomness.RandomSource.Generator; } }

    /// <summary>
    /// Returns a new list holding the elements of xs in random order. It copies the list to an
    /// array, folds ArraySwapper over each index in turn (each step swaps the slot with a random
    /// slot at or after it), and converts the array back to a list.
    /// </summary>
    public static FSharpList<T> Shuffle<T>(FSharpList<T> xs)
    {
        // OfList copies into a fresh array, so the in-place swaps below never touch xs.
        T[] array = ArrayModule.OfList(xs);
        int max = array.Length - 1;
        FSharpFunc<T[], FSharpFunc<int, T[]>> swapper = new ArraySwapper<T>(max);
        // The range 0..max is inclusive and the fold threads the same array through every step.
        // For an empty list max is -1, the range is empty, and an empty list comes back; for one
        // element the only swap is the slot with itself.
        return ListModule.OfArray(ArrayModule.Fold<int, T[]>(swapper, array, SeqModule.ToArray(Operators.CreateSequence(Operators.OperatorIntrinsics.RangeInt32(0, 1, max)))));
    }

    /// <summary>
    /// Counts the actions an agent needs to walk from pos1 to pos2 around the fixed walls. It
    /// builds a level holding only the rigid grid and one agent, runs A*, turns the result into a
    /// plan and returns the plan's length.
    /// </summary>
    internal static int PathLength(Lvl lvl, Planning.Position pos1, Planning.Position pos2)
    {
        // The walking agent takes the colour of the first agent in the level. An empty agentList
        // makes Head throw.
        int agentColor = lvl.agentList.Head.Item2;
        // Goal and box sets are empty, so no box blocks the path and only rigidGrid walls count.
        // The agent stands at pos1, and the final list pairs pos2 with the same colour.
        Lvl walkLevel = new Lvl(
            lvl.rigidGrid,
            SetModule.Empty<Tuple<Planning.Position, char>>(),
            SetModule.Empty<Tuple<Planning.Position, char>>(),
            FSharpList<Tuple<Planning.Position, int>>.Cons(new Tuple<Planning.Position, int>(pos1, agentColor), FSharpList<Tuple<Planning.Position, int>>.Empty),
            FSharpList<Tuple<Planning.Position, int>>.Cons(new Tuple<Planning.Position, int>(pos2, agentColor), FSharpList<Tuple<Planning.Position, int>>.Empty));
        // A* uses WeightedSumStrategy, which doubles the second of its two ints, and
        // MoveAgentHeuristic. The count is the number of actions generate_plan yields for the node
        // found.
        return SeqModule.Length(Planning.generate_plan(Planning.astar(new WeightedSumStrategy(), new MoveAgentHeuristic(), walkLevel)));
    }

    /// <summary>
    /// Adds to acc the walking distance between consecutive subgoals, measured from each subgoal's
    /// goal position to the next subgoal's box position. For [A, B, C] it returns acc +
    /// PathLength(A.goal, B.box) + PathLength(B.goal, C.box). No leg is measured from the agent or
    /// to the last goal.
    /// </summary>
    internal static int TotalPathLength(Lvl lvl, int acc, FSharpList<SubGoal> subgoals)
    {
        while (true)
        {
            // At least two subgoals are required. Both an empty list and a single-element list
            // throw ArgumentException before any path is measured.
            if (subgoals.IsEmpty)
                throw new ArgumentException("wrong input", "pop");
            if (subgoals.Tail.IsEmpty)
                throw new ArgumentException("list size need to be bigger than one", "pop");
            FSharpList<SubGoal> tail = subgoals.Tail;
            int length = acc + PathLength(lvl, subgoals.Head.goalTuple.Item1, tail.Head.boxTuple.Item1);
            // Stops once the pair just measured used the last element. Looping instead of
            // recursing keeps stack use constant for long lists.
            if (tail.Tail.IsEmpty)
                return length;
            acc = length;
            subgoals = tail;
        }
    }

    /// <summary>
    /// Lazily filters ps through a NotInPredicate that stores b. Neither ps nor b is read until the
    /// result is enumerated, and each enumeration filters again.
    /// </summary>
    public static IEnumerable<T> not_in<T>(IEnumerable<T> b, FSharpList<T> ps)
    {
        return SeqModule.Filter(new NotInPredicate<T>(b), ps);
    }

    /// <summary>
    /// Returns a copy of data with two randomly chosen positions exchanged, leaving data itself
    /// unchanged.
    /// </summary>
    public static FSharpList<T> mutate<T>(FSharpList<T> data)
    {
        // Both draws are floor(NextDouble() * Length), so for a non-empty list each falls in 0 to
        // Length - 1.
        int swap_index1 = (int)(rnd.NextDouble() * data.Length);
        int candidate = (int)(rnd.NextDouble() * data.Length);
        int swap2;
        // When the draws coincide, the second index moves one step down, or one step up from 0, so
        // the swap changes two different slots. For example, length 5 with draws 3 and 3 gives 3
        // and 2, and draws 0 and 0 give 0 and 1.
        if (candidate == swap_index1)
        {
            if (candidate > 0) swap2 = candidate - 1;
            else swap2 = candidate + 1;
        }
        else swap2 = candidate;
        // MapIndexed builds a new list in which the two chosen slots trade values read through
        // data's indexer, while every other slot keeps its value.
        return ListModule.MapIndexed(new SwapMapper<T>(data, swap_index1, swap2), data);
    }

    /// <summary>
    /// Produces the next generation from a population sorted best-first by ascending score, as this
    /// method's own output is. The first number_of_mates members each breed two children with a
    /// partner drawn from the top mating_pop_percent of the population. The remaining places are
    /// filled by the first members of the old population, and the union is re-sorted by score.
    /// </summary>
    public static FSharpList<PopulationMember> iterate(Lvl lvl, double mating_pop_percent, double mutation_percent, double mate_percent, FSharpList<PopulationMember> population)
    {
        // Truncates toward zero. For example, 250 members with mate_percent 0.2 give 50 mothers.
        int number_of_mates = (int)(population.Length * mate_percent);
        // Each mother yields exactly two children. Parallel.Map runs the crossovers concurrently
        // but keeps the results in mother order.
        FSharpList<PopulationMember>[] children = ArrayModule.Parallel.Map(new CrossoverMember(lvl, mating_pop_percent, mutation_percent, population), ArrayModule.OfSeq(SeqModule.Take(number_of_mates, population)));
        IEnumerable<PopulationMember> mated = SeqModule.Concat<FSharpList<PopulationMember>, PopulationMember>(children);
        // The survivor count len - 2m keeps the size fixed: 2m children plus len - 2m survivors,
        // so 250 with 50 mothers gives 100 children and 150 survivors. mate_percent must keep this
        // count from going negative, and mothers can also appear among the survivors.
        IEnumerable<PopulationMember> survivors = SeqModule.Take(population.Length - 2 * number_of_mates, population);
        FSharpList<IEnumerable<PopulationMember>> parts = ListModule.OfArray(new IEnumerable<PopulationMember>[] { mated, survivors });
        // The sort is stable and ascending on score, so the new head has the lowest score, and on
        // ties children stay ahead of survivors because they come first in the concatenation.
        return SeqModule.ToList(SeqModule.SortBy(new ScoreSelector(), SeqModule.Concat<IEnumerable<PopulationMember>, PopulationMember>(parts)));
    }

    /// <summary>
    /// Returns every ordering of A as a list of lists. For example, [1, 2, 3] gives six lists,
    /// starting with [1, 2, 3] and [1, 3, 2]. Each choice of head removes all values equal to it
    /// before recursing, so repeated values shorten the results: [1, 1] gives [[1], [1]].
    /// </summary>
    public static FSharpList<FSharpList<T>> permutations<T>(FSharpList<T> A)
    {
        // The empty list has exactly one permutation, the empty one. This case ends the recursion
        // that PermutationSequence starts for each element.
        if (A.IsEmpty) return FSharpList<FSharpList<T>>.Cons(FSharpList<T>.Empty, FSharpList<FSharpList<T>>.Empty);
        // The trailing arguments are the state machine's blank start: no element, no enumerators,
        // no current item, and pc 0.
        return SeqModule.ToList(new PermutationSequence<T>(A, default(T), null, null, null, 0, null));
    }

    /// <summary>
    /// Returns a copy of the rigid grid in which every cell holding a box becomes a wall, so a
    /// search over it treats boxes as fixed obstacles. Each cell scans boxSet, so the cost grows
    /// with cells times boxes.
    /// </summary>
    public static Planning.Cell[,] boxes_to_walls(Lvl lvl)
    {
        return Array2DModule.MapIndexed(new WallMarker(lvl), lvl.rigidGrid);
    }

    /// <summary>
    /// Returns a lazy SubGoalSequence holding from, lvl and goals, with its working fields empty.
    /// Nothing is computed until enumeration, and each enumeration starts over through
    /// GetFreshEnumerator.
    /// </summary>
    internal static IEnumerable<SubGoal> GenerateSubGoals(Planning.Position from, Lvl lvl, FSharpList<Tuple<Planning.Position, char>> goals)
    {
        return new SubGoalSequence(from, lvl, goals, null, null, null, null, 0, null, 0, null);
    }

    /// <summary>
    /// Lazy counterpart of GenerateSubGoals built on BoxSubGoalSequence, which stores lvl and goals
    /// with empty working state.
    /// </summary>
    internal static IEnumerable<SubGoal> GenerateBoxSubGoals(Planning.Position from, Lvl lvl, FSharpList<Tuple<Planning.Position, char>> goals)
    {
        return new BoxSubGoalSequence(lvl, goals, null, null, null, null, 0, null, 0, null);
    }

    /// <summary>
    /// Picks an order for the level's subgoals. Every goal is mapped to a SubGoal, and when there
    /// are several, a scored random population seeds find_seed_state_to_start_ga, whose chosen
    /// member's order is returned.
    /// </summary>
    public static FSharpList<SubGoal> ordered_subgoals(Lvl lvl)
    {
        // The first agent's position is the common start for every population member. An empty
        // agentList makes Head throw.
        Planning.Position agent_pos = lvl.agentList.Head.Item1;
        // Produces one SubGoal per goal in goalSet, in the set's own ordering.
        FSharpList<SubGoal> subgoals = SeqModule.ToList(SeqModule.Map(new SubGoalMapper(lvl), lvl.goalSet));
        // With zero or one subgoal there is no order to choose, so the genetic search is skipped
        // and the mapped list is returned as is.
        if (subgoals.Length > 1)
        {
            // Builds 250 shuffles of the same subgoals, each scored from the agent's position, and
            // sorts them ascending so the lowest score comes first.
            FSharpList<PopulationMember> population = ListModule.SortBy(new PopulationScoreSelector(), SeqModule.ToList(new PopulationSequence(lvl, agent_pos, subgoals, 0, null, 0, null)));
            Tuple<int, PopulationMember> seed = find_seed_state_to_start_ga(lvl, population);
            // Only the chosen member's subgoal order is kept; the int paired with it and the
            // member's score are dropped.
            return seed.Item2.subgoals;
        }
        return subgoals;
    }

    /// <summary>
    /// Lazily yields one A* node per subgoal in sgs, planning them in order, each search starting
    /// from the level the previous one reached. subgoals is the full list and is used only to
    /// measure progress.
    /// </summary>
    internal static IEnumerable<Planning.Node> SearchSubGoalPlans(FSharpFunc<Tuple<int, int>, int> strategy, FSharpList<SubGoal> subgoals, FSharpList<SubGoal> sgs, Lvl lvl)
    {
        return new SubGoalNodeSequence(strategy, subgoals, sgs, lvl, null, null, null, null, 0d, 0, null);
    }

    /// <summary>
    /// Fold step for Shuffle, called with the array and each index i from 0 to max in turn. max is
    /// the array's last index.
    /// </summary>
    internal class ArraySwapper<T> : OptimizedClosures.FSharpFunc<T[], int, T[]>
    {
        public int max;

        internal ArraySwapper(int max)
        {
            this.max = max;
        }

        /// <summary>
        /// Swaps slot i with a slot drawn from [i, max], so every ordering is equally likely.
        /// </summary>
        public override T[] Invoke(T[] arr, int i)
        {
            // Next's upper bound is exclusive, so max + 1 lets j reach the last slot. When j
            // equals i the slot stays where it is.
            int j = rnd.Next(i, max + 1);
            T tmp = arr[j];
            arr[j] = arr[i];
            arr[i] = tmp;
            return arr;
        }
    }

    /// <summary>
    /// Search strategy that combines its two ints as first + 2 * second; for example, (4, 3) gives
    /// 10. PathLength passes it to A*.
    /// </summary>
    internal class WeightedSumStrategy : FSharpFunc<Tuple<int, int>, int>
    {
        internal WeightedSumStrategy() { }

        public override int Invoke(Tuple<int, int> tupledArg)
        {
            return tupledArg.Item1 + 2 * tupledArg.Item2;
        }
    }

    /// <summary>
    /// Closure that lets heuristic_move_agent be passed to Planning.astar as an F# function value.
    /// </summary>
    internal class MoveAgentHeuristic : FSharpFunc<Lvl, int>
    {
        internal MoveAgentHeuristic() { }

        public override int Invoke(Lvl lvl)
        {
            return heuristic_move_agent(lvl);
        }
    }

    /// <summary>
    /// Predicate that is true when its argument equals p under F# generic equality, which compares
    /// tuples and union values structurally rather than by reference.
    /// </summary>
    internal class EqualityPredicate<T> : FSharpFunc<T, bool>
    {
        public T p;

        internal EqualityPredicate(T p)
        {
            this.p = p;
        }

        public override bool Invoke(T b)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(b, p);
        }
    }

    internal partial class NotInPredicate<T> : FSharpFunc<T, bool>
    {
        /// <summary>
        /// The collection b passed to not_in, stored for the predicate to test each element of ps
        /// against.
        /// </summary>
        public IEnumerable<T> items;

        internal NotInPredicate(IEnumerable<T> b)
        {
            items = b;
        }
    }

    /// <summary>
    /// MapIndexed step for mutate: index swap_index1 takes data[swap2], index swap2 takes
    /// data[swap_index1], and every other index returns its own value v.
    /// </summary>
    internal class SwapMapper<T> : OptimizedClosures.FSharpFunc<int, T, T>
    {
        public FSharpList<T> data;
        public int swap_index1;
        public int swap2;

        internal SwapMapper(FSharpList<T> data, int swap_index1, int swap2)
        {
            this.data = data;
            this.swap_index1 = swap_index1;
            this.swap2 = swap2;
        }

        public override T Invoke(int i, T v)
        {
            // Indexing an FSharpList walks from the head, so each swapped slot costs a linear
            // lookup. Checking swap_index1 first means that if both indices were equal, that slot
            // would just receive its own value.
            if (i == swap_index1) return data[swap2];
            if (i == swap2) return data[swap_index1];
            return v;
        }
    }

    /// <summary>
    /// Breeds one mother with a random partner from the front of the population. It returns a
    /// two-element list of children, each possibly mutated and freshly scored.
    /// </summary>
    internal class CrossoverMember : FSharpFunc<PopulationMember, FSharpList<PopulationMember>>
    {
        public Lvl lvl;
        public double mating_pop_percent;
        public double mutation_percent;
        public FSharpList<PopulationMember> population;

        internal CrossoverMember(Lvl lvl, double mating_pop_percent, double mutation_percent, FSharpList<PopulationMember> population)
        {
            this.lvl = lvl;
            this.mating_pop_percent = mating_pop_percent;
            this.mutation_percent = mutation_percent;
            this.population = population;
        }

        public override FSharpList<PopulationMember> Invoke(PopulationMember mother)
        {
            // Since NextDouble is below 1, the partner index lies in 0 up to len *
            // mating_pop_percent, truncated. For example, 250 members with 0.1 pick among indexes
            // 0 to 24, the lowest-scored tenth of a sorted population.
            int mateIndex = (int)(population.Length * mating_pop_percent * rnd.NextDouble());
            Tuple<PopulationMember, PopulationMember> children = crossover(lvl, mother, population[mateIndex]);
            // Each child's subgoal order passes through maybe_mutate with mutation_percent before
            // it is scored.
            FSharpList<SubGoal> first = maybe_mutate<SubGoal>(mutation_percent, children.Item1.subgoals);
            FSharpList<SubGoal> second = maybe_mutate<SubGoal>(mutation_percent, children.Item2.subgoals);
            // Both children take the mother's start position and are scored from it, so every
            // member of a population is scored from the same start.
            return FSharpList<PopulationMember>.Cons(
                new PopulationMember(mother.startPosition, first, score(lvl, mother.startPosition, first)),
                FSharpList<PopulationMember>.Cons(
                    new PopulationMember(mother.startPosition, second, score(lvl, mother.startPosition, second)),
                    FSharpList<PopulationMember>.Empty));
        }
    }

    /// <summary>
    /// Sort key for iterate: the member's score, so sorting is ascending by score.
    /// </summary>
    internal class ScoreSelector : FSharpFunc<PopulationMember, int>
    {
        internal ScoreSelector() { }

        public override int Invoke(PopulationMember x)
        {
            return x.score;
        }
    }

    /// <summary>
    /// Conses prefix onto a list. PermutationSequence maps it over the permutations of the
    /// remaining elements, giving every ordering that starts with prefix.
    /// </summary>
    internal class PrependToList<T> : FSharpFunc<FSharpList<T>, FSharpList<T>>
    {
        public T prefix;

        internal PrependToList(T prefix)
        {
            this.prefix = prefix;
        }

        public override FSharpList<T> Invoke(FSharpList<T> xs)
        {
            return FSharpList<T>.Cons(prefix, xs);
        }
    }

    /// <summary>
    /// Keeps items that are not structurally equal to excluded. permutations uses it to remove the
    /// chosen head, and it removes every equal copy, not just one.
    /// </summary>
    internal class NotEqualPredicate<T> : FSharpFunc<T, bool>
    {
        public T excluded;

        internal NotEqualPredicate(T excluded)
        {
            this.excluded = excluded;
        }

        public override bool Invoke(T x)
        {
            return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(x, excluded);
        }
    }

    /// <summary>
    /// Lazy sequence of all permutations of source, written as an explicit state machine. The outer
    /// enumerator walks source; for each element an eagerly built list of prefixed sub-permutations
    /// is walked by the inner enumerator, one item per GenerateNext call.
    /// </summary>
    internal sealed class PermutationSequence<T> : GeneratedSequenceBase<FSharpList<T>>
    {
        public FSharpList<T> source;
        public T element;
        public IEnumerator<T> sourceEnumerator;
        public FSharpList<T> permutation;
        public IEnumerator<FSharpList<T>> permutationEnumerator;
        /// <summary>
        /// State: 0 not started, 1 source enumerator open between elements, 2 inner list just
        /// opened, 3 resuming inside the inner list after a yield, 4 finished.
        /// </summary>
        public int pc;
        public FSharpList<T> current;

        public PermutationSequence(FSharpList<T> source, T element, IEnumerator<T> sourceEnumerator, FSharpList<T> permutation, IEnumerator<FSharpList<T>> permutationEnumerator, int pc, FSharpList<T> current)
        {
            this.source = source;
            this.element = element;
            this.sourceEnumerator = sourceEnumerator;
            this.permutation = permutation;
            this.permutationEnumerator = permutationEnumerator;
            this.pc = pc;
            this.current = current;
        }

        /// <summary>
        /// Advances the inner enumerator. On success it stores the permutation as current and sets
        /// pc 3, so the next call resumes from the same inner list.
        /// </summary>
        private bool NextPermutation()
        {
            if (!permutationEnumerator.MoveNext()) return false;
            permutation = permutationEnumerator.Current;
            pc = 3;
            current = permutation;
            return true;
        }

        /// <summary>
        /// Disposes the inner enumerator and returns to pc 1, so the outer loop moves on to the
        /// next source element.
        /// </summary>
        private void EndPermutations()
        {
            pc = 1;
            LanguagePrimitives.IntrinsicFunctions.Dispose(permutationEnumerator);
            permutationEnumerator = null;
            element = default(T);
        }

        /// <summary>
        /// Terminal step: disposes the outer enumerator, clears current, and returns 0, which tells
        /// GeneratedSequenceBase the sequence has ended.
        /// </summary>
        private int Finish()
        {
            pc = 4;
            LanguagePrimitives.IntrinsicFunctions.Dispose(sourceEnumerator);
            sourceEnumerator = null;
            current = null;
            return 0;
        }

        /// <summary>
        /// Under the GeneratedSequenceBase contract, a return of 1 means current holds a new item
        /// and 0 means the sequence is done. The switch resumes from the state the previous call
        /// left.
        /// </summary>
        public override int GenerateNext(ref IEnumerable<FSharpList<T>> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    EndPermutations();
                    break;
                case 3:
                    // Resuming after a yield: it drops the last permutation and fetches the next
                    // one. An exhausted inner list is closed and control falls into the loop for
                    // the next source element.
                    permutation = null;
                    if (NextPermutation()) return 1;
                    EndPermutations();
                    break;
                case 4:
                    current = null;
                    return 0;
                default:
                    // The first call opens the source enumerator. Each later source element is
                    // read inside the loop below.
                    sourceEnumerator = ((IEnumerable<T>)source).GetEnumerator();
                    pc = 1;
                    break;
            }
            while (sourceEnumerator.MoveNext())
            {
                element = sourceEnumerator.Current;
                // For element e, it recursively permutes source without values equal to e and
                // prefixes e. For example, source [1, 2, 3] with e = 2 gives [2, 1, 3] then [2, 3,
                // 1]; the whole sub-list is built before the first of them is yielded.
                FSharpList<FSharpList<T>> rest = ListModule.Map(new PrependToList<T>(element), permutations(ListModule.Filter(new NotEqualPredicate<T>(element), source)));
                permutationEnumerator = ((IEnumerable<FSharpList<T>>)rest).GetEnumerator();
                pc = 2;
                if (NextPermutation()) return 1;
                EndPermutations();
            }
            return Finish();
        }

        /// <summary>
        /// Unwinds from any state to pc 4, disposing the inner enumerator before the outer one. pc
        /// is set before each dispose, so an exception does not repeat that step; the exception is
        /// remembered, cleanup continues, and the last one is rethrown at the end.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (pc != 4)
            {
                try
                {
                    if (pc == 2 || pc == 3)
                    {
                        pc = 1;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(permutationEnumerator);
                    }
                    if (pc == 1)
                    {
                        pc = 4;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(sourceEnumerator);
                    }
                    pc = 4;
                    current = null;
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        /// <summary>
        /// True only while an enumerator may be open, between the first step and finishing, so
        /// early disposal runs Close only when there is something to release.
        /// </summary>
        public override bool CheckClose { get { return pc != 0 && pc != 4; } }

        public override FSharpList<T> LastGenerated { get { return current; } }

        /// <summary>
        /// Each enumeration gets its own instance built from source at pc 0, so repeated
        /// enumerations share no state.
        /// </summary>
        public override IEnumerator<FSharpList<T>> GetFreshEnumerator()
        {
            return new PermutationSequence<T>(source, default(T), null, null, null, 0, null);
        }
    }

    /// <summary>
    /// Matches tuples whose position has the given coordinates. The constructor takes y before x,
    /// the row-then-column order in which WallMarker receives Array2D indices.
    /// </summary>
    internal class PositionMatcher : FSharpFunc<Tuple<Planning.Position, char>, bool>
    {
        public int y;
        public int x;

        internal PositionMatcher(int y, int x)
        {
            this.y = y;
            this.x = x;
        }

        public override bool Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            Planning.Position pos = tupledArg.Item1;
            return pos.xCoord == x && pos.yCoord == y;
        }
    }

    /// <summary>
    /// Array2D mapping step for boxes_to_walls: it returns Wall for a cell that holds any box and
    /// the rigid cell unchanged otherwise.
    /// </summary>
    internal class WallMarker : OptimizedClosures.FSharpFunc<int, int, Planning.Cell, Planning.Cell>
    {
        public Lvl lvl;

        internal WallMarker(Lvl lvl)
        {
            this.lvl = lvl;
        }

        public override Planning.Cell Invoke(int y, int x, Planning.Cell v)
        {
            // TryFind yields None, represented as null, when no box has these coordinates.
            if (SeqModule.TryFind(new PositionMatcher(y, x), lvl.boxSet) != null)
                return Planning.Cell.Wall;
            return v;
        }
    }

    /// <summary>
    /// Estimates a candidate's cost as the dist_to distance from `from` to the candidate plus the
    /// distance from there to the goal position. It returns that cost paired with the candidate;
    /// for example, distances 3 and 4 give (7, (pos, c)).
    /// </summary>
    internal class DistanceCostMapper : FSharpFunc<Tuple<Planning.Position, char>, Tuple<int, Tuple<Planning.Position, char>>>
    {
        public Planning.Position from;
        public Tuple<Planning.Position, char> goal;

        internal DistanceCostMapper(Planning.Position from, Tuple<Planning.Position, char> goal)
        {
            this.from = from;
            this.goal = goal;
        }

        public override Tuple<int, Tuple<Planning.Position, char>> Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            Planning.Position pos = tupledArg.Item1;
            char c = tupledArg.Item2;
            return new Tuple<int, Tuple<Planning.Position, char>>(from.dist_to(pos) + pos.dist_to(goal.Item1), new Tuple<Planning.Position, char>(pos, c));
        }
    }

    /// <summary>
    /// Accepts tuples whose char equals the goal's char, ignoring positions entirely.
    /// </summary>
    internal class GoalCharMatcher : FSharpFunc<Tuple<Planning.Position, char>, bool>
    {
        public Tuple<Planning.Position, char> goal;

        internal GoalCharMatcher(Tuple<Planning.Position, char> goal)
        {
            this.goal = goal;
        }

        public override bool Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            return tupledArg.Item2 == goal.Item2;
        }
    }

    internal sealed partial class SubGoalSequence : GeneratedSequenceBase<SubGoal>
    {
        public Planning.Position from;
        public Lvl lvl;
        public FSharpList<Tuple<Planning.Position, char>> goals;
        public FSharpList<Tuple<Planning.Position, char>> unionCase;
        public FSharpList<Tuple<Planning.Position, char>> goals0;
        public Tuple<Planning.Position, char> goal;
        public Tuple<int, Tuple<Planning.Position, char>> patternInput;
        public int len;
        public Tuple<Planning.Position, char> box;
        /// <summary>
        /// Close sets this to 3, the finished state; GetFreshEnumerator starts new enumerations at
        /// 0.
        /// </summary>
        public int pc;
        public SubGoal current;

        public SubGoalSequence(Planning.Position from, Lvl lvl, FSharpList<Tuple<Planning.Position, char>> goals, FSharpList<Tuple<Planning.Position, char>> unionCase, FSharpList<Tuple<Planning.Position, char>> goals0, Tuple<Planning.Position, char> goal, Tuple<int, Tuple<Planning.Position, char>> patternInput, int len, Tuple<Planning.Position, char> box, int pc, SubGoal current)
        {
            this.from = from;
            this.lvl = lvl;
            this.goals = goals;
            this.unionCase = unionCase;
            this.goals0 = goals0;
            this.goal = goal;
            this.patternInput = patternInput;
            this.len = len;
            this.box = box;
            this.pc = pc;
            this.current = current;
        }

        /// <summary>
        /// The sequence holds no enumerator or other disposable, so Close only marks it finished,
        /// and CheckClose is always false.
        /// </summary>
        public override void Close()
        {
            pc = 3;
        }

        public override bool CheckClose { get { return false; } }

        public override SubGoal LastGenerated { get { return current; } }

        /// <summary>
        /// A fresh enumeration keeps from, lvl and goals and resets every working field, so
        /// enumerating twice repeats the work from scratch.
        /// </summary>
        public override IEnumerator<SubGoal> GetFreshEnumerator()
        {
            return new SubGoalSequence(from, lvl, goals, null, null, null, null, 0, null, 0, null);
        }
    }

    /// <summary>
    /// Three-argument closure over GenerateSubGoals, so the generator can be passed where an F#
    /// function value is expected.
    /// </summary>
    internal class GenerateSubGoalsFunc : OptimizedClosures.FSharpFunc<Planning.Position, Lvl, FSharpList<Tuple<Planning.Position, char>>, IEnumerable<SubGoal>>
    {
        internal GenerateSubGoalsFunc() { }

        public override IEnumerable<SubGoal> Invoke(Planning.Position from, Lvl lvl, FSharpList<Tuple<Planning.Position, char>> goals)
        {
            return GenerateSubGoals(from, lvl, goals);
        }
    }

    /// <summary>
    /// Lazily yields the char of each tuple in boxList in list order. pc is 0 before starting, 1
    /// with the enumerator open, 2 after a yield and 3 when finished.
    /// </summary>
    internal sealed class BoxCharSequence : GeneratedSequenceBase<char>
    {
        public FSharpList<Tuple<Planning.Position, char>> boxList;
        public Tuple<Planning.Position, char> currentBox;
        public IEnumerator<Tuple<Planning.Position, char>> enumerator;
        public int pc;
        public char current;

        public BoxCharSequence(FSharpList<Tuple<Planning.Position, char>> boxList, Tuple<Planning.Position, char> currentBox, IEnumerator<Tuple<Planning.Position, char>> enumerator, int pc, char current)
        {
            this.boxList = boxList;
            this.currentBox = currentBox;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = '\0';
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<char> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    // Resuming after a yield: it releases the previous tuple before advancing the
                    // enumerator.
                    currentBox = null;
                    break;
                case 3:
                    current = '\0';
                    return 0;
                default:
                    enumerator = ((IEnumerable<Tuple<Planning.Position, char>>)boxList).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                currentBox = enumerator.Current;
                pc = 2;
                current = currentBox.Item2;
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = '\0';
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override char LastGenerated { get { return current; } }

        public override IEnumerator<char> GetFreshEnumerator()
        {
            return new BoxCharSequence(boxList, null, null, 0, '\0');
        }
    }

    /// <summary>
    /// For each tuple list in perms, it yields the list of that list's chars, built eagerly through
    /// BoxCharSequence. For example, perms [[(p, 'A'), (q, 'B')]] yields one list, ['A', 'B'].
    /// </summary>
    internal sealed class CharListPermutations : GeneratedSequenceBase<FSharpList<char>>
    {
        public FSharpList<FSharpList<Tuple<Planning.Position, char>>> perms;
        public FSharpList<Tuple<Planning.Position, char>> permutation;
        public IEnumerator<FSharpList<Tuple<Planning.Position, char>>> enumerator;
        public int pc;
        public FSharpList<char> current;

        public CharListPermutations(FSharpList<FSharpList<Tuple<Planning.Position, char>>> perms, FSharpList<Tuple<Planning.Position, char>> permutation, IEnumerator<FSharpList<Tuple<Planning.Position, char>>> enumerator, int pc, FSharpList<char> current)
        {
            this.perms = perms;
            this.permutation = permutation;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = null;
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<FSharpList<char>> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    permutation = null;
                    break;
                case 3:
                    current = null;
                    return 0;
                default:
                    enumerator = ((IEnumerable<FSharpList<Tuple<Planning.Position, char>>>)perms).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                permutation = enumerator.Current;
                pc = 2;
                current = SeqModule.ToList(new BoxCharSequence(permutation, null, null, 0, '\0'));
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = null;
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override FSharpList<char> LastGenerated { get { return current; } }

        public override IEnumerator<FSharpList<char>> GetFreshEnumerator()
        {
            return new CharListPermutations(perms, null, null, 0, null);
        }
    }

    internal partial class SubGoalLengthPairing : FSharpFunc<IEnumerable<SubGoal>, Tuple<int, IEnumerable<SubGoal>>>
    {
        internal SubGoalLengthPairing() { }
    }

    /// <summary>
    /// Plain sum of the two ints; for example, (4, 3) gives 7, where WeightedSumStrategy gives 10.
    /// PlanCostMapper passes it to A*.
    /// </summary>
    internal class SumStrategy : FSharpFunc<Tuple<int, int>, int>
    {
        internal SumStrategy() { }

        public override int Invoke(Tuple<int, int> tupledArg)
        {
            return tupledArg.Item1 + tupledArg.Item2;
        }
    }

    /// <summary>
    /// Closure passing heuristic_move_agent to A* for PlanCostMapper's walking search.
    /// </summary>
    internal class MoveAgentCostFunction : FSharpFunc<Lvl, int>
    {
        internal MoveAgentCostFunction() { }

        public override int Invoke(Lvl lvl)
        {
            return heuristic_move_agent(lvl);
        }
    }

    /// <summary>
    /// Scores a candidate by real walking cost rather than dist_to. It builds the same walls-only,
    /// single-agent level as PathLength, from the candidate's position to the goal's position, and
    /// counts the actions of the A* plan.
    /// </summary>
    internal class PlanCostMapper : FSharpFunc<Tuple<Planning.Position, char>, Tuple<int, Tuple<Planning.Position, char>>>
    {
        public Lvl lvl;
        public Tuple<Planning.Position, char> goal;

        internal PlanCostMapper(Lvl lvl, Tuple<Planning.Position, char> goal)
        {
            this.lvl = lvl;
            this.goal = goal;
        }

        public override Tuple<int, Tuple<Planning.Position, char>> Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            Planning.Position pos = tupledArg.Item1;
            char c = tupledArg.Item2;
            int agentColor = lvl.agentList.Head.Item2;
            Lvl walkLevel = new Lvl(
                lvl.rigidGrid,
                SetModule.Empty<Tuple<Planning.Position, char>>(),
                SetModule.Empty<Tuple<Planning.Position, char>>(),
                FSharpList<Tuple<Planning.Position, int>>.Cons(new Tuple<Planning.Position, int>(pos, agentColor), FSharpList<Tuple<Planning.Position, int>>.Empty),
                FSharpList<Tuple<Planning.Position, int>>.Cons(new Tuple<Planning.Position, int>(goal.Item1, agentColor), FSharpList<Tuple<Planning.Position, int>>.Empty));
            // One A* search runs per candidate, so mapping this over many candidates is far
            // costlier than DistanceCostMapper.
            int cost = SeqModule.Length(Planning.generate_plan(Planning.astar(new SumStrategy(), new MoveAgentCostFunction(), walkLevel)));
            return new Tuple<int, Tuple<Planning.Position, char>>(cost, new Tuple<Planning.Position, char>(pos, c));
        }
    }

    /// <summary>
    /// Char-only test, the same as GoalCharMatcher: true when the tuple's char equals the goal's
    /// char.
    /// </summary>
    internal class GoalCharPredicate : FSharpFunc<Tuple<Planning.Position, char>, bool>
    {
        public Tuple<Planning.Position, char> goal;

        internal GoalCharPredicate(Tuple<Planning.Position, char> goal)
        {
            this.goal = goal;
        }

        public override bool Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            return tupledArg.Item2 == goal.Item2;
        }
    }

    internal sealed partial class BoxSubGoalSequence : GeneratedSequenceBase<SubGoal>
    {
        public Lvl lvl;
        public FSharpList<Tuple<Planning.Position, char>> goals;
        public FSharpList<Tuple<Planning.Position, char>> unionCase;
        public FSharpList<Tuple<Planning.Position, char>> goals0;
        public Tuple<Planning.Position, char> goal;
        public Tuple<int, Tuple<Planning.Position, char>> patternInput;
        public int len;
        public Tuple<Planning.Position, char> box;
        public int pc;
        public SubGoal current;

        public BoxSubGoalSequence(Lvl lvl, FSharpList<Tuple<Planning.Position, char>> goals, FSharpList<Tuple<Planning.Position, char>> unionCase, FSharpList<Tuple<Planning.Position, char>> goals0, Tuple<Planning.Position, char> goal, Tuple<int, Tuple<Planning.Position, char>> patternInput, int len, Tuple<Planning.Position, char> box, int pc, SubGoal current)
        {
            this.lvl = lvl;
            this.goals = goals;
            this.unionCase = unionCase;
            this.goals0 = goals0;
            this.goal = goal;
            this.patternInput = patternInput;
            this.len = len;
            this.box = box;
            this.pc = pc;
            this.current = current;
        }

        /// <summary>
        /// No enumerator is held, so Close only marks the sequence finished, and CheckClose is
        /// always false.
        /// </summary>
        public override void Close()
        {
            pc = 3;
        }

        public override bool CheckClose { get { return false; } }

        public override SubGoal LastGenerated { get { return current; } }

        public override IEnumerator<SubGoal> GetFreshEnumerator()
        {
            return new BoxSubGoalSequence(lvl, goals, null, null, null, null, 0, null, 0, null);
        }
    }

    /// <summary>
    /// Closure with the same three-argument shape as GenerateSubGoalsFunc, so either generator fits
    /// the same function type.
    /// </summary>
    internal class GenerateBoxSubGoalsFunc : OptimizedClosures.FSharpFunc<Planning.Position, Lvl, FSharpList<Tuple<Planning.Position, char>>, IEnumerable<SubGoal>>
    {
        internal GenerateBoxSubGoalsFunc() { }

        public override IEnumerable<SubGoal> Invoke(Planning.Position from, Lvl lvl, FSharpList<Tuple<Planning.Position, char>> goals)
        {
            return GenerateBoxSubGoals(from, lvl, goals);
        }
    }

    /// <summary>
    /// Same state machine as BoxCharSequence, walking goalList and yielding each tuple's char in
    /// order.
    /// </summary>
    internal sealed class GoalCharSequence : GeneratedSequenceBase<char>
    {
        public FSharpList<Tuple<Planning.Position, char>> goalList;
        public Tuple<Planning.Position, char> currentGoal;
        public IEnumerator<Tuple<Planning.Position, char>> enumerator;
        public int pc;
        public char current;

        public GoalCharSequence(FSharpList<Tuple<Planning.Position, char>> goalList, Tuple<Planning.Position, char> currentGoal, IEnumerator<Tuple<Planning.Position, char>> enumerator, int pc, char current)
        {
            this.goalList = goalList;
            this.currentGoal = currentGoal;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = '\0';
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<char> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    currentGoal = null;
                    break;
                case 3:
                    current = '\0';
                    return 0;
                default:
                    enumerator = ((IEnumerable<Tuple<Planning.Position, char>>)goalList).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                currentGoal = enumerator.Current;
                pc = 2;
                current = currentGoal.Item2;
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = '\0';
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override char LastGenerated { get { return current; } }

        public override IEnumerator<char> GetFreshEnumerator()
        {
            return new GoalCharSequence(goalList, null, null, 0, '\0');
        }
    }

    /// <summary>
    /// Counterpart of CharListPermutations that extracts each permutation's chars through
    /// GoalCharSequence.
    /// </summary>
    internal sealed class GoalCharListPermutations : GeneratedSequenceBase<FSharpList<char>>
    {
        public FSharpList<FSharpList<Tuple<Planning.Position, char>>> perms;
        public FSharpList<Tuple<Planning.Position, char>> permutation;
        public IEnumerator<FSharpList<Tuple<Planning.Position, char>>> enumerator;
        public int pc;
        public FSharpList<char> current;

        public GoalCharListPermutations(FSharpList<FSharpList<Tuple<Planning.Position, char>>> perms, FSharpList<Tuple<Planning.Position, char>> permutation, IEnumerator<FSharpList<Tuple<Planning.Position, char>>> enumerator, int pc, FSharpList<char> current)
        {
            this.perms = perms;
            this.permutation = permutation;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = null;
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<FSharpList<char>> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    permutation = null;
                    break;
                case 3:
                    current = null;
                    return 0;
                default:
                    enumerator = ((IEnumerable<FSharpList<Tuple<Planning.Position, char>>>)perms).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                permutation = enumerator.Current;
                pc = 2;
                current = SeqModule.ToList(new GoalCharSequence(permutation, null, null, 0, '\0'));
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = null;
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override FSharpList<char> LastGenerated { get { return current; } }

        public override IEnumerator<FSharpList<char>> GetFreshEnumerator()
        {
            return new GoalCharListPermutations(perms, null, null, 0, null);
        }
    }

    internal partial class SubGoalLengthPairingAlt : FSharpFunc<IEnumerable<SubGoal>, Tuple<int, IEnumerable<SubGoal>>>
    {
        internal SubGoalLengthPairingAlt() { }
    }

    /// <summary>
    /// Pairs a candidate with its dist_to distance from g_pos, cost first; for example, distance 5
    /// gives (5, (pos, c)).
    /// </summary>
    internal class DistanceMapper : FSharpFunc<Tuple<Planning.Position, char>, Tuple<int, Tuple<Planning.Position, char>>>
    {
        public Planning.Position g_pos;

        internal DistanceMapper(Planning.Position g_pos)
        {
            this.g_pos = g_pos;
        }

        public override Tuple<int, Tuple<Planning.Position, char>> Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            Planning.Position pos = tupledArg.Item1;
            char c = tupledArg.Item2;
            return new Tuple<int, Tuple<Planning.Position, char>>(pos.dist_to(g_pos), new Tuple<Planning.Position, char>(pos, c));
        }
    }

    /// <summary>
    /// Char-only match against g; positions are ignored.
    /// </summary>
    internal class CharMatcher : FSharpFunc<Tuple<Planning.Position, char>, bool>
    {
        public char g;

        internal CharMatcher(char g)
        {
            this.g = g;
        }

        public override bool Invoke(Tuple<Planning.Position, char> tupledArg)
        {
            return tupledArg.Item2 == g;
        }
    }

    internal partial class SubGoalMapper : FSharpFunc<Tuple<Planning.Position, char>, SubGoal>
    {
        /// <summary>
        /// The level used when turning each goal into a SubGoal for ordered_subgoals.
        /// </summary>
        public Lvl lvl;

        internal SubGoalMapper(Lvl lvl)
        {
            this.lvl = lvl;
        }
    }

    /// <summary>
    /// Sort key for ordered_subgoals' initial population: ascending score.
    /// </summary>
    internal class PopulationScoreSelector : FSharpFunc<PopulationMember, int>
    {
        internal PopulationScoreSelector() { }

        public override int Invoke(PopulationMember sg)
        {
            return sg.score;
        }
    }

    /// <summary>
    /// Yields 250 members, one per value of 1..250, each a fresh Shuffle of initial_subgoals scored
    /// from agent_pos. Shuffling happens during enumeration, so every enumeration produces
    /// different members.
    /// </summary>
    internal sealed class PopulationSequence : GeneratedSequenceBase<PopulationMember>
    {
        public Lvl lvl;
        public Planning.Position agent_pos;
        public FSharpList<SubGoal> initial_subgoals;
        public int index;
        public IEnumerator<int> enumerator;
        public int pc;
        public PopulationMember current;

        public PopulationSequence(Lvl lvl, Planning.Position agent_pos, FSharpList<SubGoal> initial_subgoals, int index, IEnumerator<int> enumerator, int pc, PopulationMember current)
        {
            this.lvl = lvl;
            this.agent_pos = agent_pos;
            this.initial_subgoals = initial_subgoals;
            this.index = index;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = null;
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<PopulationMember> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    index = 0;
                    break;
                case 3:
                    current = null;
                    return 0;
                default:
                    // The 1..250 range is turned into a list before it is enumerated.
                    enumerator = ((IEnumerable<int>)SeqModule.ToList(Operators.CreateSequence(Operators.OperatorIntrinsics.RangeInt32(1, 1, 250)))).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                index = enumerator.Current;
                pc = 2;
                FSharpList<SubGoal> shuffled = Shuffle(initial_subgoals);
                // Each order is scored once here, so the later sort only reads stored scores.
                current = new PopulationMember(agent_pos, shuffled, score(lvl, agent_pos, shuffled));
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = null;
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override PopulationMember LastGenerated { get { return current; } }

        public override IEnumerator<PopulationMember> GetFreshEnumerator()
        {
            return new PopulationSequence(lvl, agent_pos, initial_subgoals, 0, null, 0, null);
        }
    }

    /// <summary>
    /// Keeps the positions of Empty and Goal neighbour cells as one-element lists and maps every
    /// other case to an empty list, so concatenating the results leaves only those positions.
    /// </summary>
    internal class NeighborPositions : FSharpFunc<Planning.NeighborCell, FSharpList<Planning.Position>>
    {
        internal NeighborPositions() { }

        public override FSharpList<Planning.Position> Invoke(Planning.NeighborCell n)
        {
            if (n.IsEmpty)
                return FSharpList<Planning.Position>.Cons(((Planning.NeighborCell.Empty)n).Item, FSharpList<Planning.Position>.Empty);
            if (n.IsGoal)
                return FSharpList<Planning.Position>.Cons(((Planning.NeighborCell.Goal)n).Item1, FSharpList<Planning.Position>.Empty);
            return FSharpList<Planning.Position>.Empty;
        }
    }

    /// <summary>
    /// Pairs a position with its dist_to distance to agent_pos, distance first.
    /// </summary>
    internal class DistanceFromAgent : FSharpFunc<Planning.Position, Tuple<int, Planning.Position>>
    {
        public Planning.Position agent_pos;

        internal DistanceFromAgent(Planning.Position agent_pos)
        {
            this.agent_pos = agent_pos;
        }

        public override Tuple<int, Planning.Position> Invoke(Planning.Position pos)
        {
            return new Tuple<int, Planning.Position>(pos.dist_to(agent_pos), pos);
        }
    }

    /// <summary>
    /// Keeps only Box neighbours' positions as one-element lists; every other case gives an empty
    /// list.
    /// </summary>
    internal class BoxPositionSelector : FSharpFunc<Planning.NeighborCell, FSharpList<Planning.Position>>
    {
        internal BoxPositionSelector() { }

        public override FSharpList<Planning.Position> Invoke(Planning.NeighborCell n)
        {
            if (n.IsBox)
                return FSharpList<Planning.Position>.Cons(((Planning.NeighborCell.Box)n).Item1, FSharpList<Planning.Position>.Empty);
            return FSharpList<Planning.Position>.Empty;
        }
    }

    /// <summary>
    /// Closure passing heuristic_move_agent where an F# function over levels is expected.
    /// </summary>
    internal class HeuristicMoveAgent : FSharpFunc<Lvl, int>
    {
        internal HeuristicMoveAgent() { }

        public override int Invoke(Lvl lvl)
        {
            return heuristic_move_agent(lvl);
        }
    }

    /// <summary>
    /// Wraps Planning.heuristic; SubGoalNodeSequence passes it to A* for each subgoal.
    /// </summary>
    internal class HeuristicFunction : FSharpFunc<Lvl, int>
    {
        internal HeuristicFunction() { }

        public override int Invoke(Lvl lvl_state)
        {
            return Planning.heuristic(lvl_state);
        }
    }

    /// <summary>
    /// Reduce step joining the progress bar's pieces. Reduce throws on an empty list, but the bar
    /// always contains its closing "|".
    /// </summary>
    internal class StringConcat : OptimizedClosures.FSharpFunc<string, string, string>
    {
        internal StringConcat() { }

        public override string Invoke(string x, string y)
        {
            return x + y;
        }
    }

    /// <summary>
    /// Yields "#" floor(percent_done * 75) times; for example, 0.25 gives 18. A count of zero or
    /// less gives an empty range.
    /// </summary>
    internal sealed class ProgressBarFilled : GeneratedSequenceBase<string>
    {
        public double percent_done;
        public int index;
        public IEnumerator<int> enumerator;
        public int pc;
        public string current;

        public ProgressBarFilled(double percent_done, int index, IEnumerator<int> enumerator, int pc, string current)
        {
            this.percent_done = percent_done;
            this.index = index;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = null;
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<string> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    index = 0;
                    break;
                case 3:
                    current = null;
                    return 0;
                default:
                    // The cast truncates, so the filled part rounds down.
                    enumerator = ((IEnumerable<int>)SeqModule.ToList(Operators.CreateSequence(Operators.OperatorIntrinsics.RangeInt32(1, 1, (int)(percent_done * 75d))))).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                index = enumerator.Current;
                pc = 2;
                current = "#";
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = null;
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override string LastGenerated { get { return current; } }

        public override IEnumerator<string> GetFreshEnumerator()
        {
            return new ProgressBarFilled(percent_done, 0, null, 0, null);
        }
    }

    /// <summary>
    /// Yields " " ceil((1 - percent_done) * 75) times. With the filled part rounding down, the two
    /// counts add to 75 up to floating-point rounding; for example, 0.25 gives 18 plus 57, and 1.0
    /// gives 75 plus 0.
    /// </summary>
    internal sealed class ProgressBarEmpty : GeneratedSequenceBase<string>
    {
        public double percent_done;
        public int index;
        public IEnumerator<int> enumerator;
        public int pc;
        public string current;

        public ProgressBarEmpty(double percent_done, int index, IEnumerator<int> enumerator, int pc, string current)
        {
            this.percent_done = percent_done;
            this.index = index;
            this.enumerator = enumerator;
            this.pc = pc;
            this.current = current;
        }

        private int Finish()
        {
            pc = 3;
            LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
            enumerator = null;
            current = null;
            return 0;
        }

        public override int GenerateNext(ref IEnumerable<string> next)
        {
            switch (pc)
            {
                case 1:
                    return Finish();
                case 2:
                    index = 0;
                    break;
                case 3:
                    current = null;
                    return 0;
                default:
                    enumerator = ((IEnumerable<int>)SeqModule.ToList(Operators.CreateSequence(Operators.OperatorIntrinsics.RangeInt32(1, 1, (int)Math.Ceiling((1d - percent_done) * 75d))))).GetEnumerator();
                    pc = 1;
                    break;
            }
            if (enumerator.MoveNext())
            {
                index = enumerator.Current;
                pc = 2;
                current = " ";
                return 1;
            }
            return Finish();
        }

        public override void Close()
        {
            Exception error = null;
            while (pc != 3)
            {
                try
                {
                    if (pc != 0)
                    {
                        pc = 3;
                        LanguagePrimitives.IntrinsicFunctions.Dispose(enumerator);
                    }
                    pc = 3;
                    current = null;
                }
                catch (Exception e)
                {
                    error = e;
                }
            }
            if (error != null) throw error;
        }

        public override bool CheckClose { get { return pc != 0 && pc != 3; } }

        public override string LastGenerated { get { return current; } }

        public override IEnumerator<string> GetFreshEnumerator()
        {
            return new ProgressBarEmpty(percent_done, 0, null, 0, null);
        }
    }

    /// <summary>
    /// Planning state machine behind SearchSubGoalPlans. Step 0 searches for the head subgoal and
    /// yields its node. Step 1 prints the progress bar and splices in a nested sequence for the
    /// remaining subgoals. Step 2 clears state and ends. pc 3 marks finished.
    /// </summary>
    internal sealed class SubGoalNodeSequence : GeneratedSequenceBase<Planning.Node>
    {
        public FSharpFunc<Tuple<int, int>, int> strategy;
        public FSharpList<SubGoal> subgoals;
        public FSharpList<SubGoal> sgs;
        public Lvl lvl;
        public FSharpList<SubGoal> unionCase;
        public FSharpList<SubGoal> tail;
        public SubGoal h;
        public Planning.Node sg_completed;
        public double percent_done;
        public int pc;
        public Planning.Node current;

        public SubGoalNodeSequence(FSharpFunc<Tuple<int, int>, int> strategy, FSharpList<SubGoal> subgoals, FSharpList<SubGoal> sgs, Lvl lvl, FSharpList<SubGoal> unionCase, FSharpList<SubGoal> tail, SubGoal h, Planning.Node sg_completed, double percent_done, int pc, Planning.Node current)
        {
            this.strategy = strategy;
            this.subgoals = subgoals;
            this.sgs = sgs;
            this.lvl = lvl;
            this.unionCase = unionCase;
            this.tail = tail;
            this.h = h;
            this.sg_completed = sg_completed;
            this.percent_done = percent_done;
            this.pc = pc;
            this.current = current;
        }

        public override int GenerateNext(ref IEnumerable<Planning.Node> next)
        {
            switch (pc)
            {
                case 1:
                    // Share of subgoals already planned. For example, 4 subgoals with 3 left in
                    // tail gives (4 - 3) / 4 = 0.25.
                    percent_done = (double)(subgoals.Length - tail.Length) / (double)subgoals.Length;
                    FSharpList<FSharpList<string>> barParts = ListModule.OfArray(new FSharpList<string>[]
                    {
                        SeqModule.ToList(new ProgressBarFilled(percent_done, 0, null, 0, null)),
                        SeqModule.ToList(new ProgressBarEmpty(percent_done, 0, null, 0, null)),
                        FSharpList<string>.Cons("|", FSharpList<string>.Empty)
                    });
                    // Concatenates the "#" run, the space run and "|" into one line; at 0.25 that
                    // is 18 "#", 57 spaces, then "|".
                    string bar = ListModule.Reduce(new StringConcat(), ListModule.Concat(barParts));
                    // The bar is written to standard error, so it does not mix with anything
                    // written to standard output.
                    Console.Error.WriteLine(bar);
                    pc = 2;
                    // Returning 2 hands the remaining subgoals to a nested sequence that starts
                    // from the level A* just reached. GeneratedSequenceBase yields that sequence's
                    // nodes in place, then calls back with pc 2.
                    next = SearchSubGoalPlans(strategy, subgoals, tail, sg_completed.level);
                    return 2;
                case 2:
                    // Back from the nested sequence: clears the per-step state and finishes.
                    percent_done = 0d;
                    sg_completed = null;
                    h = null;
                    tail = null;
                    unionCase = null;
                    pc = 3;
                    current = null;
                    return 0;
                case 3:
                    current = null;
                    return 0;
                default:
                    // No subgoals left: ends the progress output with a newline and stops without
                    // yielding.
                    if (sgs.IsEmpty)
                    {
                        Console.Error.WriteLine();
                        pc = 3;
                        current = null;
                        return 0;
                    }
                    unionCase = sgs;
                    tail = unionCase.Tail;
                    h = unionCase.Head;
                    // Adds this subgoal's goal to the level's goals, keeps its boxes and agents,
                    // and clears the last list, so A* with the given strategy and
                    // Planning.heuristic searches for that goal on top of the earlier ones. The
                    // node is yielded before the progress bar is printed on the next call.
                    sg_completed = Planning.astar(strategy, new HeuristicFunction(), new Lvl(lvl.rigidGrid, lvl.goalSet.Add(h.goalTuple), lvl.boxSet, lvl.agentList, FSharpList<Tuple<Planning.Position, int>>.Empty));
                    pc = 1;
                    current = sg_completed;
                    return 1;
            }
        }

        /// <summary>
        /// No enumerator is held, so Close only marks the sequence finished, and CheckClose is
        /// always false.
        /// </summary>
        public override void Close()
        {
            pc = 3;
        }

        public override bool CheckClose { get { return false; } }

        public override Planning.Node LastGenerated { get { return current; } }

        public override IEnumerator<Planning.Node> GetFreshEnumerator()
        {
            return new SubGoalNodeSequence(strategy, subgoals, sgs, lvl, null, null, null, null, 0d, 0, null);
        }
    }

    /// <summary>
    /// Closure fixing strategy and the full subgoals list, so callers supply only the remaining
    /// subgoals and the current level. The fixed list stays the denominator of the progress
    /// fraction.
    /// </summary>
    internal class NodeSearchFunc : OptimizedClosures.FSharpFunc<FSharpList<SubGoal>, Lvl, IEnumerable<Planning.Node>>
    {
        public FSharpFunc<Tuple<int, int>, int> strategy;
        public FSharpList<SubGoal> subgoals;

        internal NodeSearchFunc(FSharpFunc<Tuple<int, int>, int> strategy, FSharpList<SubGoal> subgoals)
        {
            this.strategy = strategy;
            this.subgoals = subgoals;
        }

        public override IEnumerable<Planning.Node> Invoke(FSharpList<SubGoal> sgs, Lvl lvl)
        {
            return SearchSubGoalPlans(strategy, subgoals, sgs, lvl);
        }
    }

    /// <summary>
    /// Turns a reached node into its action sequence through Planning.generate_plan.
    /// </summary>
    internal class PlanFromNode : FSharpFunc<Planning.Node, IEnumerable<Planning.Action>>
    {
        internal PlanFromNode() { }

        public override IEnumerable<Planning.Action> Invoke(Planning.Node n)
        {
            return Planning.generate_plan(n);
        }
    }
}
