/*
 * Tests A* search, the goal test and the bucket queue on tiny levels read through Replay, with
 * searches using a strategy that weighs its two numbers equally.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Xunit;

public class PlanningTests
{
    static readonly FSharpFunc<Tuple<int, int>, int> GPlusH = FSharpFunc<Tuple<int, int>, int>.FromConverter(t => t.Item1 + t.Item2);

    static Tuple<Planning.Position, int> Agent(int x, int y, int n) => Tuple.Create(new Planning.Position(x, y), n);

    [Fact]
    public void AstarWalksTheShortestWayAroundAWallForAnyAgentNumber()
    {
        // Agent 2 at (1,1) has a wall to its east, so reaching (3,1) means going down, across and
        // up: four moves.
        var grid = Replay.Read("+++++\n+2+ +\n+   +\n+++++\n");
        // The agent goals are replaced with a single goal for agent 2, so the search must work for
        // an agent other than 0.
        var walk = new Planning.LevelState(grid.Rigid, grid.Goals, grid.BoxPositions, grid.AgentPositions, FSharpList<Tuple<Planning.Position, int>>.Cons(Agent(3, 1, 2), FSharpList<Tuple<Planning.Position, int>>.Empty));

        var node = Planning.astar(GPlusH, new PlanningHTN.MoveAgentHeuristic(), walk);

        Assert.Equal(4, Planning.generate_plan(node).Count());
        Assert.Equal(Agent(3, 1, 2), node.LevelState.AgentPositions.Head);
    }

    [Fact]
    public void AstarPullsABoxOutOfACornerBeforePushingIt()
    {
        // Box A sits against the left wall with the agent to its east, so it can't be pushed east
        // until it has been pulled clear.
        var text = "++++++\n+A0 a+\n+    +\n++++++\n";

        var plan = Planning.generate_plan(Planning.astar(GPlusH, new PlanningHTN.HeuristicFunction(), Replay.Read(text))).ToList();

        Assert.Contains(plan, a => a is Planning.Action.Pull);
        Replay.Solves(text, Replay.Lines(plan));
    }

    [Fact]
    public void GoalTestNeedsEveryGoalBoxedAndEveryAgentGoalReached()
    {
        var lvl = Replay.Read("+++++\n+0Aa+\n+++++\n");
        // The goal set is moved under the box at (2,1), so every box is on its goal; the level as
        // read, with the goal at (3,1), is not solved.
        var onGoal = new Planning.LevelState(lvl.Rigid, SetModule.Singleton(Tuple.Create(new Planning.Position(2, 1), 'A')), lvl.BoxPositions, lvl.AgentPositions, lvl.AgentGoalPositions);
        Assert.True(Planning.is_goal_state(onGoal));
        Assert.False(Planning.is_goal_state(lvl));

        FSharpList<Tuple<Planning.Position, int>> AgentGoal(int x) => FSharpList<Tuple<Planning.Position, int>>.Cons(Agent(x, 1, 0), FSharpList<Tuple<Planning.Position, int>>.Empty);
        Assert.True(Planning.is_goal_state(new Planning.LevelState(onGoal.Rigid, onGoal.Goals, onGoal.BoxPositions, onGoal.AgentPositions, AgentGoal(1))));
        // Every box is on its goal, but agent 0 stands at (1,1) rather than (3,1), so the state
        // still fails.
        Assert.False(Planning.is_goal_state(new Planning.LevelState(onGoal.Rigid, onGoal.Goals, onGoal.BoxPositions, onGoal.AgentPositions, AgentGoal(3))));
    }

    [Fact]
    public void BucketQueueGivesTheLowestKeyFirstInArrivalOrder()
    {
        var queue = new PriorityQueue.BucketQueue<string>();
        queue.Enqueue(5, "a");
        queue.Enqueue(1, "b");
        queue.Enqueue(5, "c");
        queue.Enqueue(1, "d");

        // Key 1 comes before key 5, and within a key items leave in arrival order: b, d, a, c.
        Assert.Equal(new[] { "b", "d", "a", "c" }, Enumerable.Range(0, 4).Select(_ => queue.Dequeue()));
        Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
    }
}
