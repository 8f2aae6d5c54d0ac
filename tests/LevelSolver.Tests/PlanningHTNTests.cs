/*
 * Tests the genetic ordering of subgoals and the list helpers under it, on hand-made lists or
 * levels read through Replay. Crossover and whole-level results are judged by rules they must
 * keep, such as replaying the plan or comparing subgoal multisets, because crossover, mutation and
 * shuffling draw random numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

public class PlanningHTNTests
{
    static FSharpList<T> List<T>(params T[] items) => ListModule.OfArray(items);

    /// <summary>
    /// Box and goal both sit on row 1 with letter A, so subgoals differ only in their x values and
    /// the given length.
    /// </summary>
    static PlanningHTN.SubGoal Sub(int boxX, int goalX, int length) =>
        new PlanningHTN.SubGoal(Tuple.Create(new Planning.Position(boxX, 1), 'A'), Tuple.Create(new Planning.Position(goalX, 1), 'A'), length);

    [Fact]
    public void CompleteLevelSolvesEveryGoalInTurn()
    {
        var text = Replay.LevelFile("three.lvl");

        // The strategy adds twice the second number to the first; any plan passes as long as
        // replaying it solves the level.
        var plan = PlanningHTN.complete_level(FSharpFunc<Tuple<int, int>, int>.FromConverter(t => t.Item1 + 2 * t.Item2), Replay.Read(text));

        Replay.Solves(text, Replay.Lines(plan));
    }

    [Fact]
    public void CrossoverChildrenAreOrderingsOfTheSameSubgoals()
    {
        var lvl = Replay.Read(Replay.LevelFile("three.lvl"));
        var subgoals = SeqModule.ToList(SeqModule.Map(new PlanningHTN.SubGoalMapper(lvl), lvl.Goals));
        var start = lvl.AgentPositions.Head.Item1;
        var mother = new PlanningHTN.PopulationMember(start, subgoals, 0);
        var father = new PlanningHTN.PopulationMember(start, ListModule.Reverse(subgoals), 0);

        // The cut is random, so ten runs try several cuts against a father that is the mother
        // reversed.
        for (var i = 0; i < 10; i++)
        {
            var children = PlanningHTN.crossover(lvl, mother, father);
            foreach (var child in new[] { children.Item1, children.Item2 })
            {
                // Sorting both sides compares them as multisets: a child may reorder subgoals but
                // may not lose or repeat one.
                Assert.Equal(subgoals.OrderBy(s => s), child.SubGoals.OrderBy(s => s));
                Assert.Equal(start, child.AgentStartPos);
                // Both parents carry score 0, so an equal score shows that the child was rescored.
                Assert.Equal(PlanningHTN.score(lvl, start, child.SubGoals), child.Score);
            }
        }
    }

    [Fact]
    public void TotalPathLengthSumsTheWalksBetweenSubgoalsAndRejectsShortLists()
    {
        var corridor = Replay.Read("++++++++++\n+0       +\n++++++++++\n");
        var a = Sub(1, 2, 1);
        var b = Sub(5, 6, 1);
        var c = Sub(3, 8, 5);

        // Trace: 10 carried in, plus 3 from a's goal at x=2 to b's box at x=5, plus 3 from b's
        // goal at x=6 to c's box at x=3; the subgoals' own lengths are not added.
        Assert.Equal(10 + 3 + 3, PlanningHTN.TotalPathLength(corridor, 10, List(a, b, c)));
        Assert.Throws<ArgumentException>(() => PlanningHTN.TotalPathLength(corridor, 0, List<PlanningHTN.SubGoal>()));
        Assert.Throws<ArgumentException>(() => PlanningHTN.TotalPathLength(corridor, 0, List(a)));
    }

    [Fact]
    public void IterateKeepsThePopulationSizeSortedByScore()
    {
        var lvl = Replay.Read(Replay.LevelFile("three.lvl"));
        var subgoals = SeqModule.ToList(SeqModule.Map(new PlanningHTN.SubGoalMapper(lvl), lvl.Goals));
        var population = ListModule.SortBy(new PlanningHTN.PopulationScoreSelector(), SeqModule.ToList(new PlanningHTN.PopulationSequence(lvl, lvl.AgentPositions.Head.Item1, subgoals, 0, null, 0, null)));

        var next = PlanningHTN.iterate(lvl, 0.1, 0.1, 0.2, population);

        Assert.Equal(population.Length, next.Length);
        Assert.Equal(next.Select(m => m.Score).OrderBy(s => s), next.Select(m => m.Score));
        Assert.True(next.Head.Score <= population.Head.Score);
    }

    [Fact]
    public void ShuffleGivesBothOrdersOfTwoElements()
    {
        var orders = Enumerable.Range(0, 100).Select(_ => string.Join(",", PlanningHTN.Shuffle(List(1, 2)))).Distinct();

        Assert.Equal(new[] { "1,2", "2,1" }, orders.OrderBy(o => o));
    }

    [Fact]
    public void MembersWithTheSameScoreAreOneInAHashSet()
    {
        var start = new Planning.Position(1, 1);
        var a = Sub(2, 3, 1);
        var b = Sub(5, 6, 1);

        // Same start and score but opposite orders: the set keeps one, so equality here does not
        // depend on the order.
        var set = new HashSet<PlanningHTN.PopulationMember> { new(start, List(a, b), 7), new(start, List(b, a), 7) };

        Assert.Single(set);
    }

    [Fact]
    public void PermutationsRemoveRepeatedValuesTogether()
    {
        Assert.Equal(6, PlanningHTN.permutations(List(1, 2, 3)).Distinct().Count());
        // Picking a value removes every copy of it: either 1 leaves only 2, giving 1,2 twice;
        // picking 2 leaves 1,1, where either pick empties the list, giving 2,1 twice.
        Assert.Equal(new[] { new[] { 1, 2 }, new[] { 1, 2 }, new[] { 2, 1 }, new[] { 2, 1 } }, PlanningHTN.permutations(List(1, 1, 2)).Select(p => p.ToArray()));
    }

    [Fact]
    public void NotInKeepsTheOrderOfWhatIsLeft()
    {
        Assert.Equal(new[] { 4, 2 }, PlanningHTN.not_in(new[] { 1, 3 }, List(4, 1, 2, 3)));
    }
}
