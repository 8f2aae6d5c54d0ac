using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

using Lvl = Planning.LevelState;

public static partial class PlanningHTN
{
    /// <summary>
    /// Orders the level's goals with the genetic algorithm, then solves them one at a time, each
    /// search keeping the goals solved before it. The plan is every search's actions in turn; a
    /// level with no goals gives an empty plan.
    /// </summary>
    public static IEnumerable<Planning.Action> complete_level(FSharpFunc<Tuple<int, int>, int> strategy, Lvl lvl)
    {
        FSharpList<SubGoal> subgoals = ordered_subgoals(lvl);
        Lvl start = new Lvl(lvl.rigidGrid, SetModule.Empty<Tuple<Planning.Position, char>>(), lvl.boxSet, lvl.agentList, lvl.agentGoalList);
        IEnumerable<Planning.Node> nodes = new NodeSearchFunc(strategy, subgoals).Invoke(subgoals, start);
        return SeqModule.ToList(SeqModule.Collect<Planning.Node, IEnumerable<Planning.Action>, Planning.Action>(new PlanFromNode(), nodes));
    }

    /// <summary>
    /// For every agent goal, the Manhattan distance from the agent with that number to the goal,
    /// summed.
    /// </summary>
    public static int heuristic_move_agent(Lvl lvl)
    {
        int sum = 0;
        foreach (Tuple<Planning.Position, int> agentGoal in lvl.agentGoalList)
        {
            foreach (Tuple<Planning.Position, int> agent in lvl.agentList)
            {
                if (agent.Item2 == agentGoal.Item2)
                    sum += agent.Item1.dist_to(agentGoal.Item1);
            }
        }
        return sum;
    }

    /// <summary>
    /// Walk from start to the first box, plus every subgoal's own length, plus the walks between
    /// subgoals. Needs two or more subgoals (see TotalPathLength).
    /// </summary>
    public static int score(Lvl lvl, Planning.Position start, FSharpList<SubGoal> subgoals)
    {
        return PathLength(lvl, start, subgoals.Head.boxTuple.Item1)
            + new SubGoalLengthPairing().Invoke(subgoals).Item1
            + TotalPathLength(lvl, 0, subgoals);
    }

    public static FSharpList<T> maybe_mutate<T>(double mutation_percent, FSharpList<T> data)
    {
        if (rnd.NextDouble() < mutation_percent) return mutate(data);
        return data;
    }

    /// <summary>
    /// Both children keep one parent's subgoals up to a random cut and take the rest in the other
    /// parent's order, so each is still an ordering of the same subgoals. The first child starts
    /// from the mother, the second from the father; both keep the mother's start position.
    /// </summary>
    public static Tuple<PopulationMember, PopulationMember> crossover(Lvl lvl, PopulationMember mother, PopulationMember father)
    {
        int cut = (int)(rnd.NextDouble() * mother.subgoals.Length);
        FSharpList<SubGoal> first = Child(cut, mother.subgoals, father.subgoals);
        FSharpList<SubGoal> second = Child(cut, father.subgoals, mother.subgoals);
        return new Tuple<PopulationMember, PopulationMember>(
            new PopulationMember(mother.startPosition, first, score(lvl, mother.startPosition, first)),
            new PopulationMember(mother.startPosition, second, score(lvl, mother.startPosition, second)));
    }

    private static FSharpList<SubGoal> Child(int cut, FSharpList<SubGoal> head, FSharpList<SubGoal> rest)
    {
        FSharpList<SubGoal> kept = ListModule.Take(cut, head);
        return ListModule.Append(kept, SeqModule.ToList(not_in(kept, rest)));
    }

    /// <summary>
    /// Runs generation after generation while the best score still drops. Returns the number of
    /// generations run and the best member. The population comes sorted best first.
    /// </summary>
    public static Tuple<int, PopulationMember> find_seed_state_to_start_ga(Lvl lvl, FSharpList<PopulationMember> population)
    {
        int generations = 0;
        while (true)
        {
            FSharpList<PopulationMember> next = iterate(lvl, 0.1, 0.1, 0.2, population);
            generations++;
            if (next.Head.score >= population.Head.score)
                return new Tuple<int, PopulationMember>(generations, next.Head);
            population = next;
        }
    }

    internal partial class NotInPredicate<T>
    {
        public override bool Invoke(T x)
        {
            return !SeqModule.Exists(new EqualityPredicate<T>(x), items);
        }
    }

    internal partial class SubGoalMapper
    {
        /// <summary>
        /// Pairs the goal with the nearest box of its letter.
        /// </summary>
        public override SubGoal Invoke(Tuple<Planning.Position, char> goal)
        {
            Tuple<int, Tuple<Planning.Position, char>> nearest = SeqModule.Min(SeqModule.Map(new DistanceMapper(goal.Item1), SeqModule.Filter(new CharMatcher(goal.Item2), lvl.boxSet)));
            return new SubGoal(nearest.Item2, goal, nearest.Item1);
        }
    }

    internal partial class SubGoalLengthPairing
    {
        public override Tuple<int, IEnumerable<SubGoal>> Invoke(IEnumerable<SubGoal> sgs)
        {
            return new Tuple<int, IEnumerable<SubGoal>>(SeqModule.SumBy(FSharpFunc<SubGoal, int>.FromConverter(SubGoal.Len), sgs), sgs);
        }
    }

    internal partial class SubGoalLengthPairingAlt
    {
        public override Tuple<int, IEnumerable<SubGoal>> Invoke(IEnumerable<SubGoal> sgs)
        {
            return new SubGoalLengthPairing().Invoke(sgs);
        }
    }

    /// <summary>
    /// For each goal in list order, the box of its letter with the lowest estimated cost from the
    /// previous goal's cell. States: 0 not started, 1 just yielded, 2 handed on, 3 done.
    /// </summary>
    internal sealed partial class SubGoalSequence
    {
        public override int GenerateNext(ref IEnumerable<SubGoal> next)
        {
            switch (pc)
            {
                case 1:
                    pc = 2;
                    next = GenerateSubGoals(goal.Item1, lvl, goals0);
                    return 2;
                case 2:
                    box = null;
                    patternInput = null;
                    goal = null;
                    goals0 = null;
                    unionCase = null;
                    pc = 3;
                    current = null;
                    return 0;
                case 3:
                    current = null;
                    return 0;
                default:
                    if (goals.IsEmpty)
                    {
                        pc = 3;
                        current = null;
                        return 0;
                    }
                    unionCase = goals;
                    goals0 = unionCase.Tail;
                    goal = unionCase.Head;
                    patternInput = SeqModule.Min(SeqModule.Map(new DistanceCostMapper(from, goal), SeqModule.Filter(new GoalCharMatcher(goal), lvl.boxSet)));
                    len = patternInput.Item1;
                    box = patternInput.Item2;
                    pc = 1;
                    current = new SubGoal(box, goal, len);
                    return 1;
            }
        }
    }

    /// <summary>
    /// As SubGoalSequence, with the cost of each box the length of a walk from it to the goal.
    /// </summary>
    internal sealed partial class BoxSubGoalSequence
    {
        public override int GenerateNext(ref IEnumerable<SubGoal> next)
        {
            switch (pc)
            {
                case 1:
                    pc = 2;
                    next = GenerateBoxSubGoals(goal.Item1, lvl, goals0);
                    return 2;
                case 2:
                    box = null;
                    patternInput = null;
                    goal = null;
                    goals0 = null;
                    unionCase = null;
                    pc = 3;
                    current = null;
                    return 0;
                case 3:
                    current = null;
                    return 0;
                default:
                    if (goals.IsEmpty)
                    {
                        pc = 3;
                        current = null;
                        return 0;
                    }
                    unionCase = goals;
                    goals0 = unionCase.Tail;
                    goal = unionCase.Head;
                    patternInput = SeqModule.Min(SeqModule.Map(new PlanCostMapper(lvl, goal), SeqModule.Filter(new GoalCharPredicate(goal), lvl.boxSet)));
                    len = patternInput.Item1;
                    box = patternInput.Item2;
                    pc = 1;
                    current = new SubGoal(box, goal, len);
                    return 1;
            }
        }
    }
}
