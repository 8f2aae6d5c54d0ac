/*
 * Searches for a plan of agent actions on a grid of walls, lettered boxes, goals and numbered
 * agents, by a best-first search over LevelState values that each step builds anew rather than
 * changes in place. astar takes Nodes from a BucketQueue keyed by their f score and stops when
 * is_goal_state holds. Otherwise it asks neighbor_states, one agent at a time, for successor
 * states: neighbor_cells and get_cell classify the four adjacent cells, push_states and
 * pull_states build Push and Pull actions, and apply_action turns each action into a new state.
 * Every successor Node keeps a link to its parent and the action taken, and generate_plan walks
 * those links back to yield the actions from start to goal. LevelState and Node compare only agent
 * and box positions, which is what the closed set and the g-score table key on; the many small
 * classes are function objects and sequence state machines that these pipelines pass around.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using static PriorityQueue;

[CompilationMapping(SourceConstructFlags.Module)]
public static class Planning
{
    /// <summary>
    /// Classifies the cell at pos. A wall gives None. Otherwise the result is Box if a box stands
    /// there, Agent if an agent does, and Empty if neither; a cell holding both a box and an agent
    /// reports only the box. The grid is indexed [y, x], so pos must lie inside its bounds or the
    /// array access throws. Only the wall case of the grid is consulted, so a free goal cell comes
    /// back as Empty.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static FSharpOption<NeighborCell> get_cell(LevelState lvl, Position pos)
    {
        // Both lookups are wrapped in Lazy, so a wall returns before any set or list is scanned,
        // and the agent list is searched only when no box was found there. Each lookup is a linear
        // scan through SeqModule.TryFind.
        Lazy<FSharpOption<Tuple<Position, char>>> box = LazyExtensions.Create<FSharpOption<Tuple<Position, char>>>(new LookupBoxAtPosition(lvl, pos));
        Lazy<FSharpOption<Tuple<Position, int>>> agent = LazyExtensions.Create<FSharpOption<Tuple<Position, int>>>(new LookupAgentAtPosition(lvl, pos));
        // rigidGrid is indexed row first: yCoord picks the row and xCoord the column.
        // LevelRenderer matches this by building Position(column, row).
        if (lvl.rigidGrid[pos.yCoord, pos.xCoord] is Cell._Wall)
        {
            // null is how an F# None is represented for FSharpOption, so callers must test for
            // null before reading .Value. neighbor_cells drops these cells entirely.
            return null;
        }
        // Box is tested before agent, so a box wins on a shared cell, and the lazy agent lookup is
        // then never forced.
        if (box.Value != null)
        {
            Tuple<Position, char> boxAt = box.Value.Value;
            return FSharpOption<NeighborCell>.Some(NeighborCell.NewBox(boxAt.Item1, boxAt.Item2));
        }
        if (agent.Value != null)
        {
            Tuple<Position, int> agentAt = agent.Value.Value;
            return FSharpOption<NeighborCell>.Some(NeighborCell.NewAgent(agentAt.Item1, agentAt.Item2));
        }
        return FSharpOption<NeighborCell>.Some(NeighborCell.NewEmpty(pos));
    }

    /// <summary>
    /// Lazily yields the classified cells next to pos in a fixed order: west (-1,0), east (1,0),
    /// north (0,-1), south (0,1), with walls skipped. For pos (2,2) with a wall at (2,1), it yields
    /// three cells, for (1,2), (3,2) and (2,3). Each enumeration starts a fresh state machine, so
    /// the sequence can be walked more than once.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static IEnumerable<NeighborCell> neighbor_cells(LevelState lvl, Position pos)
    {
        // The trailing nulls and 0 are the state machine's working fields. pc 0 marks a sequence
        // that has not started.
        return new NeighborCellsEnumerator(lvl, pos, null, null, null, null, null, null, 0, null);
    }

    /// <summary>
    /// Names where b lies relative to a when the two are orthogonal neighbours, with y growing
    /// southward. It subtracts b from a and matches the delta: a=(3,4) and b=(4,4) give (-1,0),
    /// which is East; a=(3,4) and b=(3,3) give (0,1), which is North. Any other delta, including
    /// equal or diagonal positions, throws an Exception whose message prints both positions.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static CompassDir direction(Position a, Position b)
    {
        Position delta = a - b;
        int dx = delta.xCoord;
        int dy = delta.yCoord;
        if (dx == -1 && dy == 0)
        {
            return CompassDir.East;
        }
        if (dx == 0 && dy == -1)
        {
            return CompassDir.South;
        }
        if (dx == 0 && dy == 1)
        {
            return CompassDir.North;
        }
        if (dx == 1 && dy == 0)
        {
            return CompassDir.West;
        }
        // The format string is curried over two Positions. PositionFormatter wraps the resulting
        // function, and InvokeFast applies a and b together to build the message.
        FSharpFunc<Position, FSharpFunc<Position, string>> format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<Position, FSharpFunc<Position, string>>>(new StringIdentity(), new PrintfFormat<FSharpFunc<Position, FSharpFunc<Position, string>>, Unit, string, string, Tuple<Position, Position>>("wrong input to direction function (a:%A b:%A)"));
        string message = FSharpFunc<Position, Position>.InvokeFast<string>(new PositionFormatter(format), a, b);
        throw new Exception(message);
    }

    /// <summary>
    /// Builds the successor of node.level after the agent with this id performs action, and pairs
    /// it with the action. The action is applied as given, with no check for walls, boxes or other
    /// agents; neighbor_states, push_states and pull_states only build actions whose target cells
    /// get_cell reported Empty, or whose target is the box cell for a push. The grid, goals and
    /// agent goals are passed to the new state by reference; only the box set and agent list are
    /// rebuilt.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
    public static Tuple<LevelState, Action> apply_action(Node node, int agent, Action action)
    {
        // Keeps every agent entry whose id differs from agent. Should two entries share that id,
        // both are dropped and only the single new entry is added back.
        FSharpList<Tuple<Position, int>> otherAgents = ListModule.Filter<Tuple<Position, int>>(new OtherAgentFilter(agent), node.level.agentList);
        LevelState state = node.level;
        LevelState newState;
        // Push and Pull share one layout: item1 is the agent's Direction, item2 the box letter and
        // item3 the box's Direction. This lets one branch handle both.
        if (action is Action.Push || action is Action.Pull)
        {
            Direction agentDir;
            Direction boxDir;
            char box;
            if (action is Action.Push)
            {
                Action.Push push = (Action.Push)action;
                boxDir = push.item3;
                box = push.item2;
                agentDir = push.item1;
            }
            else
            {
                Action.Pull pull = (Action.Pull)action;
                boxDir = pull.item3;
                box = pull.item2;
                agentDir = pull.item1;
            }
            // The agent ends on agentDir.toPos. For a push this is the box's old cell; for a pull
            // it is the free cell the agent steps into.
            Tuple<Position, int> movedAgent = new Tuple<Position, int>(agentDir.toPos, agent);
            // Removes the box that has this letter at boxDir.fromPos; the next line adds it back
            // at boxDir.toPos. For example, box 'B' pushed from (4,2) to (5,2) becomes the pair
            // ((5,2),'B'), and all other boxes are kept. If an identical pair is already in the
            // set, Add leaves a single copy.
            FSharpSet<Tuple<Position, char>> remainingBoxes = SetModule.Filter<Tuple<Position, char>>(new ExcludeMovedBoxFilter(boxDir, box), state.boxSet);
            Tuple<Position, char> movedBox = new Tuple<Position, char>(boxDir.toPos, box);
            // The moved agent is consed onto the front of the remaining list, so the list order
            // follows the last mover. LevelState.Equals compares agent lists element by element,
            // so this order is part of a state's identity.
            newState = new LevelState(state.rigidGrid, state.goalSet, remainingBoxes.Add(movedBox), FSharpList<Tuple<Position, int>>.Cons(movedAgent, otherAgents), state.agentGoalList);
        }
        else
        {
            // Any action that is neither Push nor Pull is cast to Move. Only the agent moves, to
            // move.item.toPos, and the old box set is reused unchanged.
            Action.Move move = (Action.Move)action;
            Tuple<Position, int> movedAgent = new Tuple<Position, int>(move.item.toPos, agent);
            newState = new LevelState(state.rigidGrid, state.goalSet, state.boxSet, FSharpList<Tuple<Position, int>>.Cons(movedAgent, otherAgents), state.agentGoalList);
        }
        return new Tuple<LevelState, Action>(newState, action);
    }

    /// <summary>
    /// Sequence of at most one Push, moving the box from box_pos by relative_pos. The Push is
    /// offered only if get_cell reports that target Empty, so walls, other boxes and any agent
    /// block it, including the pushing agent itself. dir labels the box's step, and
    /// box_relative_to_agent labels the agent's step into the box's old cell.
    /// </summary>
    internal static IEnumerable<Action> PushInDirection(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent, CompassDir dir, Position relative_pos)
    {
        return new PushActionsEnumerator(agent_pos, box_pos, box, lvl_state, box_relative_to_agent, dir, relative_pos, null, null, 0, null);
    }

    /// <summary>
    /// Candidate pushes for the agent at agent_pos against the adjacent box at box_pos, built
    /// lazily in up to three directions; PushStatesEnumerator picks the order from the box's side.
    /// For agent (2,2) and box (3,2), the box targets are (3,1), (3,3) and then (4,2), each only if
    /// empty. direction throws if the two positions are not orthogonal neighbours.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static IEnumerable<Action> push_states(Position agent_pos, Position box_pos, char box, LevelState lvl_state)
    {
        return new PushStatesEnumerator(agent_pos, box_pos, box, lvl_state, null, 0, null);
    }

    /// <summary>
    /// Sequence of at most one Pull: the agent steps from agent_pos by relative_pos, and the box
    /// follows into agent_pos. The Pull is offered only if that target is Empty. An agent on the
    /// target also prints a notice to standard error, while a wall or a box gives nothing.
    /// </summary>
    internal static IEnumerable<Action> PullInDirection(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent, CompassDir dir, Position relative_pos)
    {
        return new PullActionsEnumerator(agent_pos, box_pos, box, lvl_state, box_relative_to_agent, dir, relative_pos, null, null, 0, null);
    }

    /// <summary>
    /// Candidate pulls for the agent at agent_pos with the adjacent box at box_pos, built lazily in
    /// up to three directions chosen by PullStatesEnumerator. For agent (2,2) and box (3,2), the
    /// agent may step to (2,1), (2,3) or (1,2), in that order, each only if empty.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static IEnumerable<Action> pull_states(Position agent_pos, Position box_pos, char box, LevelState lvl_state)
    {
        return new PullStatesEnumerator(agent_pos, box_pos, box, lvl_state, null, 0, null);
    }

    /// <summary>
    /// All successor (state, action) pairs when only the given agent acts from node. The agent's
    /// position is found in the node's agent list, and each neighbour cell from neighbor_cells is
    /// handled by its kind: a box yields its pushes and then its pulls, an empty or goal cell
    /// yields one Move into it, and another agent yields nothing. The sequence is built lazily, so
    /// astar's filters and maps run as it draws items.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static IEnumerable<Tuple<LevelState, Action>> neighbor_states(int agent, Node node)
    {
        return new NeighborStatesEnumerator(agent, node, null, null, null, null, null, 0, null);
    }

    /// <summary>
    /// Yields the actions from the search's start node to node, oldest first. It recurses through
    /// cameFromLink, yielding the parent's plan and then the action that led here; a node with no
    /// parent yields nothing. For root -a1-&gt; A -a2-&gt; B, generate_plan(B) yields a1, then a2.
    /// Each step nests one more enumerator, so nesting depth grows with plan length.
    /// </summary>
    public static IEnumerable<Action> generate_plan(Node node)
    {
        return new PlanEnumerator(node, null, null, null, null, null, null, 0, null);
    }

    /// <summary>
    /// The main search's heuristic: for every goal, the Manhattan distance to the nearest box of
    /// its letter, summed.
    /// </summary>
    public static int heuristic(LevelState lvl)
    {
        // Each goal is summed on its own. Two goals of the same letter may both count the same
        // nearest box, and a box already standing on its goal contributes 0.
        int sum = 0;
        foreach (Tuple<Position, char> goal in lvl.goalSet)
        {
            // If no box carries this goal's letter, nearest stays int.MaxValue and is added to the
            // sum as it stands.
            int nearest = int.MaxValue;
            // Only boxes whose letter matches the goal's letter count, wherever they stand. For
            // goal 'a' at (1,1) with boxes 'a' at (4,1) and (1,3), the distances are 3 and 2, so 2
            // is added.
            foreach (Tuple<Position, char> box in SetModule.Filter<Tuple<Position, char>>(new MatchesGoalLetter(goal), lvl.boxSet))
            {
                nearest = Math.Min(nearest, box.Item1.dist_to(goal.Item1));
            }
            sum += nearest;
        }
        return sum;
    }

    /// <summary>
    /// True when every goal holds a box of its letter and every agent goal holds its agent.
    /// </summary>
    public static bool is_goal_state(LevelState lvl)
    {
        foreach (Tuple<Position, char> goal in lvl.goalSet)
        {
            // Set membership compares the whole (position, letter) pair, so a box of another
            // letter on a goal does not satisfy it.
            if (!lvl.boxSet.Contains(goal))
            {
                return false;
            }
        }
        foreach (Tuple<Position, int> agentGoal in lvl.agentGoalList)
        {
            // ListModule.Contains compares (position, id) structurally, so the agent with that id
            // must stand exactly on that cell.
            if (!ListModule.Contains<Tuple<Position, int>>(agentGoal, lvl.agentList))
            {
                return false;
            }
        }
        // Also reached when there are no goals and no agent goals, so a level without goals counts
        // as solved at its start.
        return true;
    }

    /// <summary>
    /// A* from lvl, every node scored f = strategy(g, heuristic(state)). Returns the first node
    /// taken off the open set whose state passes is_goal_state; generate_plan gives its actions.
    /// When the open set runs empty, Dequeue throws.
    /// </summary>
    public static Node astar(FSharpFunc<Tuple<int, int>, int> strategy, FSharpFunc<LevelState, int> heuristic, LevelState lvl)
    {
        // openset holds Nodes keyed by f. closedset holds states already expanded. g_scores holds
        // the lowest step count recorded for each state. All three identify a LevelState by its
        // agent list and box set alone, as LevelState.Equals and GetHashCode define.
        BucketQueue<Node> openset = new BucketQueue<Node>();
        HashSet<LevelState> closedset = new HashSet<LevelState>();
        Dictionary<LevelState, int> g_scores = new Dictionary<LevelState, int>();
        // The start node has g 0, no parent, and f = strategy(0, h(start)). For example, if
        // strategy adds its two values and the start heuristic is 6, the start f is 6.
        int f = strategy.Invoke(new Tuple<int, int>(0, heuristic.Invoke(lvl)));
        openset.Enqueue(f, new Node(lvl, null, 0, f));
        g_scores[lvl] = 0;
        while (true)
        {
            // The goal test runs when a node is taken out of the queue, not when it is generated.
            // The returned node is therefore the first goal node the queue's order delivers.
            Node current = openset.Dequeue();
            if (is_goal_state(current.level))
            {
                return current;
            }
            // The state is closed only after the goal test. From then on, successors reaching this
            // state are filtered out before scoring.
            closedset.Add(current.level);
            // createNode and enqueue are built once per expansion and reused for every agent's
            // candidates.
            CreateNode createNode = new CreateNode(strategy, heuristic, current);
            EnqueueNode enqueue = new EnqueueNode(openset);
            // Agents are expanded one at a time, in agent-list order. Each successor moves a
            // single agent while the others keep their positions.
            foreach (int agent in ListModule.Map<Tuple<Position, int>, int>(new GetAgentNumber(), current.level.agentList))
            {
                // Read the pipeline inside out. It takes neighbor_states for this agent and drops
                // states in closedset. ScoreCandidate then scores each as (seen, g+1, recorded g,
                // state, action), and ShouldRelax keeps unseen states or those whose new g is
                // below the recorded one.
                IEnumerable<Tuple<bool, int, int, LevelState, Action>> relaxed = SeqModule.Filter(new ShouldRelax(), SeqModule.Map(new ScoreCandidate(g_scores, current), SeqModule.Filter(new NotInClosedSet(closedset), neighbor_states(agent, current))));
                // ToList forces the whole pipeline before g_scores is written, so every candidate
                // of this agent is scored against the table as it stood. Two actions that reach
                // the same new state in one batch are therefore both enqueued.
                foreach (Tuple<bool, int, int, LevelState, Action> candidate in SeqModule.ToList(relaxed))
                {
                    // Records the new, lower g for the state, so a later candidate for it must
                    // reach a strictly lower count to pass. Earlier queue entries for the same
                    // state remain in the queue.
                    g_scores[candidate.Item4] = candidate.Item2;
                    // CreateNode makes a Node linked to current with its f from strategy, and
                    // EnqueueNode adds it to openset under that f.
                    enqueue.Invoke(createNode.Invoke(candidate));
                }
            }
        }
    }

    /// <summary>
    /// Grid coordinate record: x is the column and y the row, matching how get_cell and
    /// LevelRenderer index the grid. Equality and hashing use both fields, and ordering is by x,
    /// then y. It also provides component-wise add and subtract and Manhattan distance.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Position : IEquatable<Position>, IStructuralEquatable, IComparable<Position>, IComparable, IStructuralComparable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int xCoord;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int yCoord;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int X
        {
            get
            {
                return this.xCoord;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Y
        {
            get
            {
                return this.yCoord;
            }
        }
        public Position(int x, int y)
        {
            this.xCoord = x;
            this.yCoord = y;
        }
        /// <summary>
        /// Orders by xCoord, then yCoord: (1,5) sorts before (2,0), and (2,0) before (2,3). A null
        /// sorts before any Position.
        /// </summary>
        public int CompareTo(Position obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (this.xCoord < obj.xCoord)
                    {
                        return -1;
                    }
                    else if (this.xCoord > obj.xCoord)
                    {
                        return 1;
                    }
                    else
                    {
                        if (this.yCoord < obj.yCoord)
                        {
                            return -1;
                        }
                        else
                        {
                            return ((this.yCoord > obj.yCoord) ? 1 : 0);
                        }
                    }
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((Position)obj);
        }
        /// <summary>
        /// Same ordering as CompareTo(Position); comp is not used because both fields are ints. A
        /// non-Position argument fails the cast with InvalidCastException.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            Position position = (Position)obj;
            if (this != null)
            {
                if (position != null)
                {
                    if (this.xCoord < position.xCoord)
                    {
                        return -1;
                    }
                    else if (this.xCoord > position.xCoord)
                    {
                        return 1;
                    }
                    else
                    {
                        if (this.yCoord < position.yCoord)
                        {
                            return -1;
                        }
                        else
                        {
                            return ((this.yCoord > position.yCoord) ? 1 : 0);
                        }
                    }
                }
                return 1;
            }
            else if (position != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Combines yCoord first, then xCoord. Each step adds a fixed constant, the field, and
        /// left- and right-shifted copies of the running value. Equal positions therefore hash
        /// alike, as Equals requires; comp is not used.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (this.yCoord + ((num << 6) + (num >> 2)));
                return -1640531527 + (this.xCoord + ((num << 6) + (num >> 2)));
            }
            else
            {
                return 0;
            }
        }
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// True only for another Position with the same x and y; any other object type gives false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj is Position)
                {
                    Position position = (Position)obj;
                    return this.xCoord == position.xCoord && this.yCoord == position.yCoord;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Component-wise addition, used to apply a unit offset to a position: (2,2) + (0,-1) =
        /// (2,1).
        /// </summary>
        public static Position operator + (Position a, Position b)
        {
            return new Position(a.xCoord + b.xCoord, a.yCoord + b.yCoord);
        }
        /// <summary>
        /// Component-wise difference; direction reads the compass heading from a - b.
        /// </summary>
        public static Position operator - (Position a, Position b)
        {
            return new Position(a.xCoord - b.xCoord, a.yCoord - b.yCoord);
        }
        /// <summary>
        /// Manhattan distance, ignoring walls: (1,2) to (4,0) is |1-4| + |2-0| = 5.
        /// </summary>
        public int dist_to(Position b)
        {
            return Math.Abs(this.xCoord - b.xCoord) + Math.Abs(this.yCoord - b.yCoord);
        }
        public bool Equals(Position obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return this.xCoord == obj.xCoord && this.yCoord == obj.yCoord;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Returns false when obj is null or not a Position.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            Position position = obj as Position;
            if (position != null)
            {
                return this.Equals(position);
            }
            return false;
        }
    }

    /// <summary>
    /// Static kind of a grid cell: Wall, Square, or Goal carrying a letter. Wall and Square are
    /// shared single instances, while NewGoal builds a new object on each call. Equals compares a
    /// Goal's letter, so two goals with the same letter are equal although they are distinct
    /// objects. Case numbers are Wall 0, Square 1 and Goal 2, derived from the runtime subtype.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class Cell : IEquatable<Cell>, IStructuralEquatable, IComparable<Cell>, IComparable, IStructuralComparable
    {
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(Cell.WallDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class _Wall : Cell
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal _Wall()
            {
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(Cell.SquareDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        internal class _Square : Cell
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal _Square()
            {
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(Cell.GoalDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Goal : Cell
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly char item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Goal(char item)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }
        [SpecialName]
        internal class WallDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Cell._Wall _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public WallDebugView(Cell._Wall obj)
            {
                this._obj = obj;
            }
        }
        [SpecialName]
        internal class SquareDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Cell._Square _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public SquareDebugView(Cell._Square obj)
            {
                this._obj = obj;
            }
        }
        [SpecialName]
        internal class GoalDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Cell.Goal _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public GoalDebugView(Cell.Goal obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }
        /// <summary>
        /// Wall and Square carry no data, so one shared instance of each serves every grid cell of
        /// that kind.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Cell _unique_Wall = new Cell._Wall();
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Cell _unique_Square = new Cell._Square();
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Cell()
        {
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static Cell Wall
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get
            {
                return Cell._unique_Wall;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsWall
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Cell._Wall;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public static Cell Square
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            get
            {
                return Cell._unique_Square;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsSquare
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Cell._Square;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static Cell NewGoal(char item)
        {
            return new Cell.Goal(item);
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public bool IsGoal
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Cell.Goal;
            }
        }
        /// <summary>
        /// Derived by type tests rather than a stored field: Goal gives 2, Square 1, and anything
        /// else 0, which can only be Wall.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                if (this is Cell.Goal)
                {
                    return 2;
                }
                else if (this is Cell._Square)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
        [SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Cell, string>>(new PrintfFormat<FSharpFunc<Cell, string>, Unit, string, string, Cell>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Orders by case number first, so Wall comes before Square before Goal, and then goals by
        /// letter: Goal('a') sorts before Goal('b'). A null sorts first.
        /// </summary>
        public int CompareTo(Cell obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this.Tag;
                    int otherTag = obj.Tag;
                    if (tag != otherTag)
                    {
                        return tag - otherTag;
                    }
                    if (this is Cell.Goal)
                    {
                        Cell.Goal goal = (Cell.Goal)this;
                        Cell.Goal goal2 = (Cell.Goal)obj;
                        if (goal.item < goal2.item)
                        {
                            return -1;
                        }
                        else
                        {
                            return ((goal.item > goal2.item) ? 1 : 0);
                        }
                    }
                    return 0;
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((Cell)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            Cell cell = (Cell)obj;
            if (this != null)
            {
                if (cell != null)
                {
                    int tag = this.Tag;
                    int otherTag = cell.Tag;
                    if (tag != otherTag)
                    {
                        return tag - otherTag;
                    }
                    if (this is Cell.Goal)
                    {
                        Cell.Goal goal = (Cell.Goal)this;
                        Cell.Goal goal2 = (Cell.Goal)cell;
                        if (goal.item < goal2.item)
                        {
                            return -1;
                        }
                        else
                        {
                            return ((goal.item > goal2.item) ? 1 : 0);
                        }
                    }
                    return 0;
                }
                return 1;
            }
            else if (cell != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Square hashes to 1 and Wall to 0. A Goal mixes its letter's hash with its case number 2,
        /// so goals with equal letters hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                if (this is Cell._Square)
                {
                    return 1;
                }
                if (this is Cell.Goal)
                {
                    Cell.Goal goal = (Cell.Goal)this;
                    num = 2;
                    return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char>(comp, goal.item) + ((num << 6) + (num >> 2)));
                }
                return 0;
            }
            return 0;
        }
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        /// <summary>
        /// Equal when the case numbers match and, for goals, the letters match as well.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj is Cell)
                {
                    Cell cell = (Cell)obj;
                    int tag = this.Tag;
                    int otherTag = cell.Tag;
                    if (tag != otherTag)
                    {
                        return false;
                    }
                    if (this is Cell.Goal)
                    {
                        Cell.Goal goal = (Cell.Goal)this;
                        Cell.Goal goal2 = (Cell.Goal)cell;
                        return goal.item == goal2.item;
                    }
                    return true;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public bool Equals(Cell obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this.Tag;
                    int otherTag = obj.Tag;
                    if (tag != otherTag)
                    {
                        return false;
                    }
                    if (this is Cell.Goal)
                    {
                        Cell.Goal goal = (Cell.Goal)this;
                        Cell.Goal goal2 = (Cell.Goal)obj;
                        return goal.item == goal2.item;
                    }
                    return true;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public sealed override bool Equals(object obj)
        {
            Cell cell = obj as Cell;
            if (cell != null)
            {
                return this.Equals(cell);
            }
            return false;
        }
    }

    /// <summary>
    /// What get_cell reports for a cell: Empty, Goal with a letter, Box with a letter, or Agent
    /// with an id, each carrying the cell's position. neighbor_states switches on Tag to choose
    /// pushes and pulls, a Move, or nothing.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class NeighborCell : IEquatable<NeighborCell>, IStructuralEquatable, IComparable<NeighborCell>, IComparable, IStructuralComparable
    {
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(NeighborCell.EmptyDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Empty : NeighborCell
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Position item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Empty(Position item)
                : base(0)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(NeighborCell.GoalDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Goal : NeighborCell
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Position item1;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly char item2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Goal(Position item1, char item2)
                : base(1)
            {
                this.item1 = item1;
                this.item2 = item2;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(NeighborCell.BoxDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Box : NeighborCell
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Position item1;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly char item2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Box(Position item1, char item2)
                : base(2)
            {
                this.item1 = item1;
                this.item2 = item2;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(NeighborCell.AgentDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Agent : NeighborCell
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Position item1;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly int item2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Agent(Position item1, int item2)
                : base(3)
            {
                this.item1 = item1;
                this.item2 = item2;
            }
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public int Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
        }
        [SpecialName]
        internal class EmptyDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal NeighborCell.Empty _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public EmptyDebugView(NeighborCell.Empty obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }
        [SpecialName]
        internal class GoalDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal NeighborCell.Goal _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public GoalDebugView(NeighborCell.Goal obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
        }
        [SpecialName]
        internal class BoxDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal NeighborCell.Box _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public BoxDebugView(NeighborCell.Box obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
        }
        [SpecialName]
        internal class AgentDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal NeighborCell.Agent _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public AgentDebugView(NeighborCell.Agent obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Position Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public int Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
        }
        /// <summary>
        /// Case tag, fixed by each subtype's constructor: Empty 0, Goal 1, Box 2, Agent 3. The
        /// switches in this type and in neighbor_states test these numbers directly, so the
        /// numbering must not change.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NeighborCell(int _tag)
        {
            this._tag = _tag;
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static NeighborCell NewEmpty(Position item)
        {
            return new NeighborCell.Empty(item);
        }
        public bool IsEmpty
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static NeighborCell NewGoal(Position item1, char item2)
        {
            return new NeighborCell.Goal(item1, item2);
        }
        public bool IsGoal
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static NeighborCell NewBox(Position item1, char item2)
        {
            return new NeighborCell.Box(item1, item2);
        }
        public bool IsBox
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        public static NeighborCell NewAgent(Position item1, int item2)
        {
            return new NeighborCell.Agent(item1, item2);
        }
        public bool IsAgent
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }
        [SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NeighborCell, string>>(new PrintfFormat<FSharpFunc<NeighborCell, string>, Unit, string, string, NeighborCell>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Orders by case number, then by position (x before y), then by letter or agent id.
        /// Box((1,1),'a') sorts before Box((1,1),'b') and after any Goal.
        /// </summary>
        public int CompareTo(NeighborCell obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this._tag;
                    int num2 = obj._tag;
                    if (num != num2)
                    {
                        return num - num2;
                    }
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    switch (this.Tag)
                    {
                        case 1:
                        {
                            NeighborCell.Goal goal = (NeighborCell.Goal)this;
                            NeighborCell.Goal goal2 = (NeighborCell.Goal)obj;
                            int num3 = goal.item1.CompareTo(goal2.item1, genericComparer);
                            if (num3 != 0)
                            {
                                return num3;
                            }
                            char c = goal.item2;
                            char c2 = goal2.item2;
                            if (c < c2)
                            {
                                return -1;
                            }
                            return (c > c2) ? 1 : 0;
                        }
                        case 2:
                        {
                            NeighborCell.Box box = (NeighborCell.Box)this;
                            NeighborCell.Box box2 = (NeighborCell.Box)obj;
                            int num3 = box.item1.CompareTo(box2.item1, genericComparer);
                            if (num3 != 0)
                            {
                                return num3;
                            }
                            char c = box.item2;
                            char c2 = box2.item2;
                            if (c < c2)
                            {
                                return -1;
                            }
                            return (c > c2) ? 1 : 0;
                        }
                        case 3:
                        {
                            NeighborCell.Agent agent = (NeighborCell.Agent)this;
                            NeighborCell.Agent agent2 = (NeighborCell.Agent)obj;
                            int num3 = agent.item1.CompareTo(agent2.item1, genericComparer);
                            if (num3 != 0)
                            {
                                return num3;
                            }
                            int num4 = agent.item2;
                            int num5 = agent2.item2;
                            if (num4 < num5)
                            {
                                return -1;
                            }
                            return (num4 > num5) ? 1 : 0;
                        }
                        default:
                        {
                            NeighborCell.Empty empty = (NeighborCell.Empty)this;
                            NeighborCell.Empty empty2 = (NeighborCell.Empty)obj;
                            return empty.item.CompareTo(empty2.item, genericComparer);
                        }
                    }
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((NeighborCell)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            NeighborCell neighborCell = (NeighborCell)obj;
            if (this != null)
            {
                if (neighborCell != null)
                {
                    int num = this._tag;
                    int num2 = neighborCell._tag;
                    if (num != num2)
                    {
                        return num - num2;
                    }
                    switch (this.Tag)
                    {
                        case 1:
                        {
                            NeighborCell.Goal goal = (NeighborCell.Goal)this;
                            NeighborCell.Goal goal2 = (NeighborCell.Goal)neighborCell;
                            int num3 = goal.item1.CompareTo(goal2.item1, comp);
                            if (num3 != 0)
                            {
                                return num3;
                            }
                            char c = goal.item2;
                            char c2 = goal2.item2;
                            if (c < c2)
                            {
                                return -1;
                            }
                            return (c > c2) ? 1 : 0;
                        }
                        case 2:
                        {
                            NeighborCell.Box box = (NeighborCell.Box)this;
                            NeighborCell.Box box2 = (NeighborCell.Box)neighborCell;
                            int num3 = box.item1.CompareTo(box2.item1, comp);
                            if (num3 != 0)
                            {
                                return num3;
                            }
                            char c = box.item2;
                            char c2 = box2.item2;
                            if (c < c2)
                            {
                                return -1;
                            }
                            return (c > c2) ? 1 : 0;
                        }
                        case 3:
                        {
                            NeighborCell.Agent agent = (NeighborCell.Agent)this;
                            NeighborCell.Agent agent2 = (NeighborCell.Agent)neighborCell;
                            int num3 = agent.item1.CompareTo(agent2.item1, comp);
                            if (num3 != 0)
                            {
                                return num3;
                            }
                            int num4 = agent.item2;
                            int num5 = agent2.item2;
                            if (num4 < num5)
                            {
                                return -1;
                            }
                            return (num4 > num5) ? 1 : 0;
                        }
                        default:
                        {
                            NeighborCell.Empty empty = (NeighborCell.Empty)this;
                            NeighborCell.Empty empty2 = (NeighborCell.Empty)neighborCell;
                            return empty.item.CompareTo(empty2.item, comp);
                        }
                    }
                }
                return 1;
            }
            else if (neighborCell != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Hashes the letter or id first, seeded with the case number, and then mixes in the
        /// position's hash. This matches Equals, which compares case, position and payload.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                switch (this.Tag)
                {
                    case 1:
                    {
                        NeighborCell.Goal goal = (NeighborCell.Goal)this;
                        num = 1;
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char>(comp, goal.item2) + ((num << 6) + (num >> 2)));
                        return -1640531527 + (goal.item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                    case 2:
                    {
                        NeighborCell.Box box = (NeighborCell.Box)this;
                        num = 2;
                        num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char>(comp, box.item2) + ((num << 6) + (num >> 2)));
                        return -1640531527 + (box.item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                    case 3:
                    {
                        NeighborCell.Agent agent = (NeighborCell.Agent)this;
                        num = 3;
                        num = -1640531527 + (agent.item2 + ((num << 6) + (num >> 2)));
                        return -1640531527 + (agent.item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                    default:
                    {
                        NeighborCell.Empty empty = (NeighborCell.Empty)this;
                        num = 0;
                        return -1640531527 + (empty.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    }
                }
            }
            return 0;
        }
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj is NeighborCell)
                {
                    NeighborCell neighborCell = (NeighborCell)obj;
                    int num = this._tag;
                    int num2 = neighborCell._tag;
                    if (num != num2)
                    {
                        return false;
                    }
                    switch (this.Tag)
                    {
                        case 1:
                        {
                            NeighborCell.Goal goal = (NeighborCell.Goal)this;
                            NeighborCell.Goal goal2 = (NeighborCell.Goal)neighborCell;
                            if (goal.item1.Equals(goal2.item1, comp))
                            {
                                return goal.item2 == goal2.item2;
                            }
                            return false;
                        }
                        case 2:
                        {
                            NeighborCell.Box box = (NeighborCell.Box)this;
                            NeighborCell.Box box2 = (NeighborCell.Box)neighborCell;
                            if (box.item1.Equals(box2.item1, comp))
                            {
                                return box.item2 == box2.item2;
                            }
                            return false;
                        }
                        case 3:
                        {
                            NeighborCell.Agent agent = (NeighborCell.Agent)this;
                            NeighborCell.Agent agent2 = (NeighborCell.Agent)neighborCell;
                            if (agent.item1.Equals(agent2.item1, comp))
                            {
                                return agent.item2 == agent2.item2;
                            }
                            return false;
                        }
                        default:
                        {
                            NeighborCell.Empty empty = (NeighborCell.Empty)this;
                            NeighborCell.Empty empty2 = (NeighborCell.Empty)neighborCell;
                            return empty.item.Equals(empty2.item, comp);
                        }
                    }
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Equal only for the same case, the same position, and the same letter or agent id.
        /// </summary>
        public bool Equals(NeighborCell obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this._tag;
                    int num2 = obj._tag;
                    if (num != num2)
                    {
                        return false;
                    }
                    switch (this.Tag)
                    {
                        case 1:
                        {
                            NeighborCell.Goal goal = (NeighborCell.Goal)this;
                            NeighborCell.Goal goal2 = (NeighborCell.Goal)obj;
                            if (goal.item1.Equals(goal2.item1))
                            {
                                return goal.item2 == goal2.item2;
                            }
                            return false;
                        }
                        case 2:
                        {
                            NeighborCell.Box box = (NeighborCell.Box)this;
                            NeighborCell.Box box2 = (NeighborCell.Box)obj;
                            if (box.item1.Equals(box2.item1))
                            {
                                return box.item2 == box2.item2;
                            }
                            return false;
                        }
                        case 3:
                        {
                            NeighborCell.Agent agent = (NeighborCell.Agent)this;
                            NeighborCell.Agent agent2 = (NeighborCell.Agent)obj;
                            if (agent.item1.Equals(agent2.item1))
                            {
                                return agent.item2 == agent2.item2;
                            }
                            return false;
                        }
                        default:
                        {
                            NeighborCell.Empty empty = (NeighborCell.Empty)this;
                            NeighborCell.Empty empty2 = (NeighborCell.Empty)obj;
                            return empty.item.Equals(empty2.item);
                        }
                    }
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public sealed override bool Equals(object obj)
        {
            NeighborCell neighborCell = obj as NeighborCell;
            if (neighborCell != null)
            {
                return this.Equals(neighborCell);
            }
            return false;
        }
    }

    /// <summary>
    /// One search state: the grid, the box goals and the agent goals, plus the boxes as a set of
    /// (position, letter) and the agents as a list of (position, id). Successor states built by
    /// apply_action reuse the first three by reference and rebuild only the boxes and agents.
    /// </summary>
    [Serializable]
    [CustomEquality]
    [NoComparison]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class LevelState
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Cell[,] rigidGrid;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpSet<Tuple<Position, char>> goalSet;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpSet<Tuple<Position, char>> boxSet;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<Position, int>> agentList;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<Position, int>> agentGoalList;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public Cell[,] Rigid
        {
            get
            {
                return this.rigidGrid;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpSet<Tuple<Position, char>> Goals
        {
            get
            {
                return this.goalSet;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpSet<Tuple<Position, char>> BoxPositions
        {
            get
            {
                return this.boxSet;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<Tuple<Position, int>> AgentPositions
        {
            get
            {
                return this.agentList;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<Tuple<Position, int>> AgentGoalPositions
        {
            get
            {
                return this.agentGoalList;
            }
        }
        /// <summary>
        /// Stores the five parts as given; nothing is copied or validated here.
        /// </summary>
        public LevelState(Cell[,] rigid, FSharpSet<Tuple<Position, char>> goals, FSharpSet<Tuple<Position, char>> boxPositions, FSharpList<Tuple<Position, int>> agentPositions, FSharpList<Tuple<Position, int>> agentGoalPositions)
        {
            this.rigidGrid = rigid;
            this.goalSet = goals;
            this.boxSet = boxPositions;
            this.agentList = agentPositions;
            this.agentGoalList = agentGoalPositions;
        }
        /// <summary>
        /// Equality looks only at agentList and boxSet. Two states with the same agents in the same
        /// list order and the same boxes are equal even if their grids or goals differ. A
        /// non-LevelState argument, null included, throws ArgumentException instead of returning
        /// false.
        /// </summary>
        public override bool Equals(object y)
        {
            LevelState levelState = y as LevelState;
            if (levelState != null)
            {
                // FSharpList equality is element by element, so the same agents listed in another
                // order are not equal.
                if (levelState.agentList.Equals(this.agentList, LanguagePrimitives.GenericEqualityComparer))
                {
                    return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpSet<Tuple<Position, char>>>(levelState.boxSet, this.boxSet);
                }
                return false;
            }
            else
            {
                throw new ArgumentException("cannot compare for equals", "y");
            }
        }
        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal states hash alike: (1207 +
            // hash(agentList)) * 17 + hash(boxSet).
            return (1207 + this.agentList.GetHashCode()) * 17 + this.boxSet.GetHashCode();
        }
        /// <summary>
        /// Renders the grid as a character array: Array2D initialisation from base 0 over the
        /// grid's two lengths calls LevelRenderer with (row, column). The array is then printed
        /// with %A after a leading newline.
        /// </summary>
        public override string ToString()
        {
            char[,] array = Array2DModule.InitializeBased<char>(0, 0, this.rigidGrid.GetLength(0), this.rigidGrid.GetLength(1), new LevelRenderer(this));
            return PrintfModule.PrintFormatToStringThen<string, FSharpFunc<char[,], string>>(new LevelStateFormatter(), new PrintfFormat<FSharpFunc<char[,], string>, Unit, string, string, char[,]>("\n%A")).Invoke(array);
        }
    }

    /// <summary>
    /// Four headings with fixed case numbers: West 0, East 1, North 2, South 3. Each heading is a
    /// single shared instance, and ToString prints its initial. push_states and pull_states switch
    /// on Tag, treating 0 and 1 as horizontal and any other value as vertical.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class CompassDir : IEquatable<CompassDir>, IStructuralEquatable, IComparable<CompassDir>, IComparable, IStructuralComparable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int _tag;
        /// <summary>
        /// One shared instance per heading; the static properties return these.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly CompassDir _unique_West = new CompassDir(0);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly CompassDir _unique_East = new CompassDir(1);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly CompassDir _unique_North = new CompassDir(2);
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly CompassDir _unique_South = new CompassDir(3);
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CompassDir(int _tag)
        {
            this._tag = _tag;
        }
        public static CompassDir West
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get
            {
                return CompassDir._unique_West;
            }
        }
        public bool IsWest
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 0;
            }
        }
        public static CompassDir East
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            get
            {
                return CompassDir._unique_East;
            }
        }
        public bool IsEast
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 1;
            }
        }
        public static CompassDir North
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            get
            {
                return CompassDir._unique_North;
            }
        }
        public bool IsNorth
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 2;
            }
        }
        public static CompassDir South
        {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            get
            {
                return CompassDir._unique_South;
            }
        }
        public bool IsSouth
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this.Tag == 3;
            }
        }
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this._tag;
            }
        }
        [SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CompassDir, string>>(new PrintfFormat<FSharpFunc<CompassDir, string>, Unit, string, string, CompassDir>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Orders by case number, so West &lt; East &lt; North &lt; South.
        /// </summary>
        public int CompareTo(CompassDir obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this._tag;
                    int num2 = obj._tag;
                    if (num != num2)
                    {
                        return num - num2;
                    }
                    return 0;
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((CompassDir)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            CompassDir compassDir = (CompassDir)obj;
            if (this != null)
            {
                if (compassDir != null)
                {
                    int num = this._tag;
                    int num2 = compassDir._tag;
                    if (num != num2)
                    {
                        return num - num2;
                    }
                    return 0;
                }
                return 1;
            }
            else if (compassDir != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// The hash is the case number itself, from 0 to 3.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                switch (this.Tag)
                {
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                    default:
                        return 0;
                }
            }
            return 0;
        }
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj is CompassDir)
                {
                    CompassDir compassDir = (CompassDir)obj;
                    int num = this._tag;
                    int num2 = compassDir._tag;
                    return num == num2;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Single-letter names used in Action.ToString, for example "E" for East. The default
        /// branch prints "W" for West.
        /// </summary>
        public override string ToString()
        {
            switch (this.Tag)
            {
                case 1:
                    return "E";
                case 2:
                    return "N";
                case 3:
                    return "S";
                default:
                    return "W";
            }
        }
        public bool Equals(CompassDir obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num = this._tag;
                    int num2 = obj._tag;
                    return num == num2;
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public sealed override bool Equals(object obj)
        {
            CompassDir compassDir = obj as CompassDir;
            if (compassDir != null)
            {
                return this.Equals(compassDir);
            }
            return false;
        }
    }

    /// <summary>
    /// One step with its heading, from fromPos to toPos under compassDir. Actions use it for both
    /// the agent's step and the box's step: apply_action reads toPos, ExcludeMovedBoxFilter reads
    /// fromPos, and Action.ToString prints only compassDir. Nothing here checks that the heading
    /// agrees with the two positions.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Direction : IEquatable<Direction>, IStructuralEquatable, IComparable<Direction>, IComparable, IStructuralComparable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal CompassDir compassDir;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Position fromPos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal Position toPos;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public CompassDir CompassDir
        {
            get
            {
                return this.compassDir;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public Position From
        {
            get
            {
                return this.fromPos;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public Position To
        {
            get
            {
                return this.toPos;
            }
        }
        public Direction(CompassDir compassDir, Position from, Position to)
        {
            this.compassDir = compassDir;
            this.fromPos = from;
            this.toPos = to;
        }
        /// <summary>
        /// Orders by heading, then fromPos, then toPos.
        /// </summary>
        public int CompareTo(Direction obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    int num = this.compassDir.CompareTo(obj.compassDir, genericComparer);
                    if (num != 0)
                    {
                        return num;
                    }
                    num = this.fromPos.CompareTo(obj.fromPos, genericComparer);
                    if (num != 0)
                    {
                        return num;
                    }
                    return this.toPos.CompareTo(obj.toPos, genericComparer);
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((Direction)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            Direction direction = (Direction)obj;
            if (this != null)
            {
                if (direction != null)
                {
                    int num = this.compassDir.CompareTo(direction.compassDir, comp);
                    if (num != 0)
                    {
                        return num;
                    }
                    num = this.fromPos.CompareTo(direction.fromPos, comp);
                    if (num != 0)
                    {
                        return num;
                    }
                    return this.toPos.CompareTo(direction.toPos, comp);
                }
                return 1;
            }
            else if (direction != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Mixes in toPos, then fromPos, then the heading, using the same combining step as
        /// Position's hash.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 + (this.toPos.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (this.fromPos.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                return -1640531527 + (this.compassDir.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }
            else
            {
                return 0;
            }
        }
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj is Direction)
                {
                    Direction direction = (Direction)obj;
                    return this.compassDir.Equals(direction.compassDir, comp) && this.fromPos.Equals(direction.fromPos, comp) && this.toPos.Equals(direction.toPos, comp);
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public bool Equals(Direction obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    return this.compassDir.Equals(obj.compassDir) && this.fromPos.Equals(obj.fromPos) && this.toPos.Equals(obj.toPos);
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public sealed override bool Equals(object obj)
        {
            Direction direction = obj as Direction;
            if (direction != null)
            {
                return this.Equals(direction);
            }
            return false;
        }
    }

    /// <summary>
    /// An agent's action. Move holds one Direction; Push and Pull hold the agent's Direction, the
    /// box letter and the box's Direction. Case numbers are Move 0, Push 1 and Pull 2, derived from
    /// the subtype. Equality and ordering cover every field, positions included, so two pushes with
    /// the same headings from different cells are distinct, although ToString prints them alike.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class Action : IEquatable<Action>, IStructuralEquatable, IComparable<Action>, IComparable, IStructuralComparable
    {
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(Action.MoveDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Move : Action
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Direction item;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Move(Direction item)
            {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(Action.PushDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Push : Action
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Direction item1;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly char item2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Direction item3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Push(Direction item1, char item2, Direction item3)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item3
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item3;
                }
            }
        }
        [Serializable]
        [SpecialName]
        [global::System.Diagnostics.DebuggerTypeProxy(typeof(Action.PullDebugView))]
        [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Pull : Action
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Direction item1;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly char item2;
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly Direction item3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal Pull(Direction item1, char item2, Direction item3)
            {
                this.item1 = item1;
                this.item2 = item2;
                this.item3 = item3;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item3
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this.item3;
                }
            }
        }
        [SpecialName]
        internal class MoveDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Action.Move _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public MoveDebugView(Action.Move obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }
        [SpecialName]
        internal class PushDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Action.Push _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public PushDebugView(Action.Push obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item3
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item3;
                }
            }
        }
        [SpecialName]
        internal class PullDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Action.Pull _obj;
            [global::System.Diagnostics.DebuggerNonUserCode]
            public PullDebugView(Action.Pull obj)
            {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item1
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public char Item2
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public Direction Item3
            {
                [global::System.Diagnostics.DebuggerNonUserCode]
                get
                {
                    return this._obj.item3;
                }
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal Action()
        {
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static Action NewMove(Direction item)
        {
            return new Action.Move(item);
        }
        public bool IsMove
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Action.Move;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static Action NewPush(Direction item1, char item2, Direction item3)
        {
            return new Action.Push(item1, item2, item3);
        }
        public bool IsPush
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Action.Push;
            }
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        public static Action NewPull(Direction item1, char item2, Direction item3)
        {
            return new Action.Pull(item1, item2, item3);
        }
        public bool IsPull
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return this is Action.Pull;
            }
        }
        /// <summary>
        /// Derived by type tests: Pull gives 2, Push 1, and anything else 0, which can only be
        /// Move.
        /// </summary>
        public int Tag
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get
            {
                if (this is Action.Pull)
                {
                    return 2;
                }
                else if (this is Action.Push)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
        [SpecialName]
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Action, string>>(new PrintfFormat<FSharpFunc<Action, string>, Unit, string, string, Action>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Orders by case number first. Push and Pull then compare the agent Direction, the box
        /// letter and the box Direction in that order, and Move compares its one Direction.
        /// </summary>
        public int CompareTo(Action obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this.Tag;
                    int otherTag = obj.Tag;
                    if (tag != otherTag)
                    {
                        return tag - otherTag;
                    }
                    IComparer genericComparer = LanguagePrimitives.GenericComparer;
                    Direction direction;
                    Direction direction2;
                    if (this is Action.Push)
                    {
                        Action.Push push = (Action.Push)this;
                        Action.Push push2 = (Action.Push)obj;
                        direction = push.item1;
                        direction2 = push2.item1;
                        int num5 = direction.CompareTo(direction2, genericComparer);
                        if (num5 < 0)
                        {
                            return num5;
                        }
                        else if (num5 > 0)
                        {
                            return num5;
                        }
                        else
                        {
                            if (push.item2 < push2.item2)
                            {
                                return -1;
                            }
                            else if (push.item2 > push2.item2)
                            {
                                return 1;
                            }
                            else
                            {
                                direction = push.item3;
                                direction2 = push2.item3;
                                return direction.CompareTo(direction2, genericComparer);
                            }
                        }
                    }
                    if (this is Action.Pull)
                    {
                        Action.Pull pull = (Action.Pull)this;
                        Action.Pull pull2 = (Action.Pull)obj;
                        direction = pull.item1;
                        direction2 = pull2.item1;
                        int num5 = direction.CompareTo(direction2, genericComparer);
                        if (num5 < 0)
                        {
                            return num5;
                        }
                        else if (num5 > 0)
                        {
                            return num5;
                        }
                        else
                        {
                            if (pull.item2 < pull2.item2)
                            {
                                return -1;
                            }
                            else if (pull.item2 > pull2.item2)
                            {
                                return 1;
                            }
                            else
                            {
                                direction = pull.item3;
                                direction2 = pull2.item3;
                                return direction.CompareTo(direction2, genericComparer);
                            }
                        }
                    }
                    Action.Move move = (Action.Move)this;
                    Action.Move move2 = (Action.Move)obj;
                    direction = move.item;
                    direction2 = move2.item;
                    return direction.CompareTo(direction2, genericComparer);
                }
                return 1;
            }
            else if (obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo((Action)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            Action action = (Action)obj;
            if (this != null)
            {
                if (action != null)
                {
                    int tag = this.Tag;
                    int otherTag = action.Tag;
                    if (tag != otherTag)
                    {
                        return tag - otherTag;
                    }
                    Direction direction;
                    Direction direction2;
                    if (this is Action.Push)
                    {
                        Action.Push push = (Action.Push)this;
                        Action.Push push2 = (Action.Push)action;
                        direction = push.item1;
                        direction2 = push2.item1;
                        int num5 = direction.CompareTo(direction2, comp);
                        if (num5 < 0)
                        {
                            return num5;
                        }
                        else if (num5 > 0)
                        {
                            return num5;
                        }
                        else
                        {
                            if (push.item2 < push2.item2)
                            {
                                return -1;
                            }
                            else if (push.item2 > push2.item2)
                            {
                                return 1;
                            }
                            else
                            {
                                direction = push.item3;
                                direction2 = push2.item3;
                                return direction.CompareTo(direction2, comp);
                            }
                        }
                    }
                    if (this is Action.Pull)
                    {
                        Action.Pull pull = (Action.Pull)this;
                        Action.Pull pull2 = (Action.Pull)action;
                        direction = pull.item1;
                        direction2 = pull2.item1;
                        int num5 = direction.CompareTo(direction2, comp);
                        if (num5 < 0)
                        {
                            return num5;
                        }
                        else if (num5 > 0)
                        {
                            return num5;
                        }
                        else
                        {
                            if (pull.item2 < pull2.item2)
                            {
                                return -1;
                            }
                            else if (pull.item2 > pull2.item2)
                            {
                                return 1;
                            }
                            else
                            {
                                direction = pull.item3;
                                direction2 = pull2.item3;
                                return direction.CompareTo(direction2, comp);
                            }
                        }
                    }
                    Action.Move move = (Action.Move)this;
                    Action.Move move2 = (Action.Move)action;
                    direction = move.item;
                    direction2 = move2.item;
                    return direction.CompareTo(direction2, comp);
                }
                return 1;
            }
            else if (action != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Seeds with the case number, then mixes in the box Direction, the letter and the agent
        /// Direction for Push and Pull. Equal actions therefore hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                if (this is Action.Push)
                {
                    Action.Push push = (Action.Push)this;
                    num = 1;
                    num = -1640531527 + (push.item3.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char>(comp, push.item2) + ((num << 6) + (num >> 2)));
                    return -1640531527 + (push.item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                }
                if (this is Action.Pull)
                {
                    Action.Pull pull = (Action.Pull)this;
                    num = 2;
                    num = -1640531527 + (pull.item3.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char>(comp, pull.item2) + ((num << 6) + (num >> 2)));
                    return -1640531527 + (pull.item1.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                }
                Action.Move move = (Action.Move)this;
                num = 0;
                return -1640531527 + (move.item.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            }
            return 0;
        }
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj is Action)
                {
                    Action action = (Action)obj;
                    int tag = this.Tag;
                    int otherTag = action.Tag;
                    if (tag != otherTag)
                    {
                        return false;
                    }
                    Direction direction;
                    Direction direction2;
                    if (this is Action.Push)
                    {
                        Action.Push push = (Action.Push)this;
                        Action.Push push2 = (Action.Push)action;
                        direction = push.item1;
                        direction2 = push2.item1;
                        if (direction.Equals(direction2, comp))
                        {
                            if (push.item2 == push2.item2)
                            {
                                direction = push.item3;
                                direction2 = push2.item3;
                                return direction.Equals(direction2, comp);
                            }
                        }
                        return false;
                    }
                    if (this is Action.Pull)
                    {
                        Action.Pull pull = (Action.Pull)this;
                        Action.Pull pull2 = (Action.Pull)action;
                        direction = pull.item1;
                        direction2 = pull2.item1;
                        if (direction.Equals(direction2, comp))
                        {
                            if (pull.item2 == pull2.item2)
                            {
                                direction = pull.item3;
                                direction2 = pull2.item3;
                                return direction.Equals(direction2, comp);
                            }
                        }
                        return false;
                    }
                    Action.Move move = (Action.Move)this;
                    Action.Move move2 = (Action.Move)action;
                    direction = move.item;
                    direction2 = move2.item;
                    return direction.Equals(direction2, comp);
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        /// <summary>
        /// Prints only headings: Push(agent, box), Pull(agent, box) or Move(heading). A push whose
        /// agent step is East and whose box step is North prints "Push(E,N)"; %O uses
        /// CompassDir.ToString.
        /// </summary>
        public override string ToString()
        {
            FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>> format;
            if (this is Action.Push)
            {
                Action.Push push = (Action.Push)this;
                format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>>>(new PushFormatter(), new PrintfFormat<FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>>, Unit, string, string, Tuple<CompassDir, CompassDir>>("Push(%O,%O)"));
                return FSharpFunc<CompassDir, CompassDir>.InvokeFast<string>(new PushFormatPartial(format), push.item1.compassDir, push.item3.compassDir);
            }
            if (this is Action.Pull)
            {
                Action.Pull pull = (Action.Pull)this;
                format = PrintfModule.PrintFormatToStringThen<string, FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>>>(new PullFormatter(), new PrintfFormat<FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>>, Unit, string, string, Tuple<CompassDir, CompassDir>>("Pull(%O,%O)"));
                return FSharpFunc<CompassDir, CompassDir>.InvokeFast<string>(new PullFormatPartial(format), pull.item1.compassDir, pull.item3.compassDir);
            }
            Action.Move move = (Action.Move)this;
            return PrintfModule.PrintFormatToStringThen<string, FSharpFunc<CompassDir, string>>(new MoveFormatter(), new PrintfFormat<FSharpFunc<CompassDir, string>, Unit, string, string, CompassDir>("Move(%O)")).Invoke(move.item.compassDir);
        }
        public bool Equals(Action obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int tag = this.Tag;
                    int otherTag = obj.Tag;
                    if (tag != otherTag)
                    {
                        return false;
                    }
                    if (this is Action.Push)
                    {
                        Action.Push push = (Action.Push)this;
                        Action.Push push2 = (Action.Push)obj;
                        if (push.item1.Equals(push2.item1))
                        {
                            if (push.item2 == push2.item2)
                            {
                                return push.item3.Equals(push2.item3);
                            }
                        }
                        return false;
                    }
                    if (this is Action.Pull)
                    {
                        Action.Pull pull = (Action.Pull)this;
                        Action.Pull pull2 = (Action.Pull)obj;
                        if (pull.item1.Equals(pull2.item1))
                        {
                            if (pull.item2 == pull2.item2)
                            {
                                return pull.item3.Equals(pull2.item3);
                            }
                        }
                        return false;
                    }
                    Action.Move move = (Action.Move)this;
                    Action.Move move2 = (Action.Move)obj;
                    return move.item.Equals(move2.item);
                }
                return false;
            }
            else
            {
                return obj == null;
            }
        }
        public sealed override bool Equals(object obj)
        {
            Action action = obj as Action;
            if (action != null)
            {
                return this.Equals(action);
            }
            return false;
        }
    }

    /// <summary>
    /// Predicate that is true for an agent entry standing on pos, whatever its id; LevelRenderer
    /// uses it.
    /// </summary>
    [Serializable]
    internal class AgentAtPositionPredicate : FSharpFunc<Tuple<Position, int>, bool>
    {
        public Position pos;
        internal AgentAtPositionPredicate(Position pos)
        {
            this.pos = pos;
        }
        public override bool Invoke(Tuple<Position, int> a)
        {
            return a.Item1.Equals(this.pos, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Predicate that is true for a box entry on pos, whatever its letter; LevelRenderer uses it.
    /// </summary>
    [Serializable]
    internal class BoxAtPositionPredicate : FSharpFunc<Tuple<Position, char>, bool>
    {
        public Position pos;
        internal BoxAtPositionPredicate(Position pos)
        {
            this.pos = pos;
        }
        public override bool Invoke(Tuple<Position, char> b)
        {
            return b.Item1.Equals(this.pos, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Picks the display character for the cell at row, column. '+' is a wall, 'X' an agent and
    /// box together, 'A' a box, '0' an agent and ' ' empty. Goals are not drawn.
    /// </summary>
    [Serializable]
    internal class LevelRenderer : OptimizedClosures.FSharpFunc<int, int, char>
    {
        public LevelState level;
        internal LevelRenderer(LevelState level)
        {
            this.level = level;
        }
        public override char Invoke(int row, int column)
        {
            if (this.level.rigidGrid[row, column] is Cell._Wall)
            {
                return '+';
            }
            // The grid is indexed [row, column], so the Position is built as (x = column, y =
            // row).
            Position position = new Position(column, row);
            bool hasAgent = ListModule.Exists<Tuple<Position, int>>(new AgentAtPositionPredicate(position), this.level.agentList);
            bool hasBox = SetModule.Exists<Tuple<Position, char>>(new BoxAtPositionPredicate(position), this.level.boxSet);
            if (hasAgent && hasBox)
            {
                return 'X';
            }
            else if (hasBox)
            {
                return 'A';
            }
            else if (hasAgent)
            {
                return '0';
            }
            else
            {
                return ' ';
            }
        }
    }

    /// <summary>
    /// Identity continuation for printf: PrintFormatToStringThen passes the finished string through
    /// it unchanged.
    /// </summary>
    [Serializable]
    internal class LevelStateFormatter : FSharpFunc<string, string>
    {
        internal LevelStateFormatter()
        {
        }
        public override string Invoke(string x)
        {
            return x;
        }
    }

    /// <summary>
    /// Identity continuation that Action.ToString uses when formatting a Move.
    /// </summary>
    [Serializable]
    internal class MoveFormatter : FSharpFunc<string, string>
    {
        internal MoveFormatter()
        {
        }
        public override string Invoke(string x)
        {
            return x;
        }
    }

    /// <summary>
    /// Identity continuation that Action.ToString uses when formatting a Push.
    /// </summary>
    [Serializable]
    internal class PushFormatter : FSharpFunc<string, string>
    {
        internal PushFormatter()
        {
        }
        public override string Invoke(string x)
        {
            return x;
        }
    }

    [Serializable]
    internal class PushFormatRest : FSharpFunc<CompassDir, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<CompassDir, string> clo2;
        internal PushFormatRest(FSharpFunc<CompassDir, string> clo2)
        {
            this.clo2 = clo2;
        }
        public override string Invoke(CompassDir arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Takes the agent heading, applies the format to it, and wraps the resulting one-argument
    /// function in PushFormatRest, so InvokeFast can supply both headings.
    /// </summary>
    [Serializable]
    internal class PushFormatPartial : FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>> clo1;
        internal PushFormatPartial(FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>> clo1)
        {
            this.clo1 = clo1;
        }
        public override FSharpFunc<CompassDir, string> Invoke(CompassDir arg10)
        {
            FSharpFunc<CompassDir, string> clo2 = this.clo1.Invoke(arg10);
            return new PushFormatRest(clo2);
        }
    }

    /// <summary>
    /// Identity continuation that Action.ToString uses when formatting a Pull.
    /// </summary>
    [Serializable]
    internal class PullFormatter : FSharpFunc<string, string>
    {
        internal PullFormatter()
        {
        }
        public override string Invoke(string x)
        {
            return x;
        }
    }

    [Serializable]
    internal class PullFormatRest : FSharpFunc<CompassDir, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<CompassDir, string> clo2;
        internal PullFormatRest(FSharpFunc<CompassDir, string> clo2)
        {
            this.clo2 = clo2;
        }
        public override string Invoke(CompassDir arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Takes the agent heading for a Pull, applies the format to it, and wraps the rest in
    /// PullFormatRest.
    /// </summary>
    [Serializable]
    internal class PullFormatPartial : FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>> clo1;
        internal PullFormatPartial(FSharpFunc<CompassDir, FSharpFunc<CompassDir, string>> clo1)
        {
            this.clo1 = clo1;
        }
        public override FSharpFunc<CompassDir, string> Invoke(CompassDir arg10)
        {
            FSharpFunc<CompassDir, string> clo2 = this.clo1.Invoke(arg10);
            return new PullFormatRest(clo2);
        }
    }

    /// <summary>
    /// A search node holding a state, an optional link to the parent node with the action taken
    /// from it, the step count g and the score f. Equality follows the state alone. Comparison
    /// subtracts f scores, so nodes with equal f compare as 0.
    /// </summary>
    [Serializable]
    [CustomEquality]
    [CustomComparison]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Node : IComparable
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal LevelState level;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<Tuple<Node, Action>> cameFromLink;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int gScore;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int fScore;
        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public LevelState LevelState
        {
            get
            {
                return this.level;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpOption<Tuple<Node, Action>> CameFrom
        {
            get
            {
                return this.cameFromLink;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int Gscore
        {
            get
            {
                return this.gScore;
            }
        }
        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int Fscore
        {
            get
            {
                return this.fScore;
            }
        }
        /// <summary>
        /// cameFrom is null (None) for the start node; generate_plan stops there.
        /// </summary>
        public Node(LevelState levelState, FSharpOption<Tuple<Node, Action>> cameFrom, int gscore, int fscore)
        {
            this.level = levelState;
            this.cameFromLink = cameFrom;
            this.gScore = gscore;
            this.fScore = fscore;
        }
        /// <summary>
        /// Equal when the states are equal by LevelState.Equals. A non-Node argument, null
        /// included, throws ArgumentException.
        /// </summary>
        public override bool Equals(object y)
        {
            Node node = y as Node;
            if (node != null)
            {
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<LevelState>(this.level, node.level);
            }
            throw new ArgumentException("cannot compare for equals", "y");
        }
        /// <summary>
        /// Hashes the state alone, as Equals compares it, so equal nodes hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return (1207 + this.level.GetHashCode()) * 17;
        }
        /// <summary>
        /// Returns this.fScore - node.fScore: f 5 against f 8 gives -3, so the lower f sorts first.
        /// Anything that is not a Node throws.
        /// </summary>
        int IComparable.CompareTo(object y)
        {
            Node node = y as Node;
            if (node != null)
            {
                return this.fScore - node.fScore;
            }
            throw new ArgumentException("cannot compare", "y");
        }
    }

    /// <summary>
    /// Predicate that is true for a box entry on pos; LookupBoxAtPosition uses it.
    /// </summary>
    [Serializable]
    internal class MatchesPositionPredicate : FSharpFunc<Tuple<Position, char>, bool>
    {
        public Position pos;
        internal MatchesPositionPredicate(Position pos)
        {
            this.pos = pos;
        }
        public override bool Invoke(Tuple<Position, char> tupledArg)
        {
            return tupledArg.Item1.Equals(this.pos, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Deferred box lookup for get_cell: it returns the first (position, letter) in boxSet at pos,
    /// or None. It runs only when get_cell's Lazy is forced.
    /// </summary>
    [Serializable]
    internal class LookupBoxAtPosition : FSharpFunc<Unit, FSharpOption<Tuple<Position, char>>>
    {
        public LevelState lvl;
        public Position pos;
        internal LookupBoxAtPosition(LevelState lvl, Position pos)
        {
            this.lvl = lvl;
            this.pos = pos;
        }
        public override FSharpOption<Tuple<Position, char>> Invoke(Unit unitVar)
        {
            return SeqModule.TryFind<Tuple<Position, char>>(new MatchesPositionPredicate(this.pos), this.lvl.boxSet);
        }
    }

    /// <summary>
    /// Predicate that is true for an agent entry on pos; LookupAgentAtPosition uses it.
    /// </summary>
    [Serializable]
    internal class AgentPositionMatch : FSharpFunc<Tuple<Position, int>, bool>
    {
        public Position pos;
        internal AgentPositionMatch(Position pos)
        {
            this.pos = pos;
        }
        public override bool Invoke(Tuple<Position, int> tupledArg)
        {
            return tupledArg.Item1.Equals(this.pos, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Deferred agent lookup for get_cell: it returns the first agent entry at pos in list order,
    /// or None.
    /// </summary>
    [Serializable]
    internal class LookupAgentAtPosition : FSharpFunc<Unit, FSharpOption<Tuple<Position, int>>>
    {
        public LevelState lvl;
        public Position pos;
        internal LookupAgentAtPosition(LevelState lvl, Position pos)
        {
            this.lvl = lvl;
            this.pos = pos;
        }
        public override FSharpOption<Tuple<Position, int>> Invoke(Unit unitVar)
        {
            return SeqModule.TryFind<Tuple<Position, int>>(new AgentPositionMatch(this.pos), this.lvl.agentList);
        }
    }

    /// <summary>
    /// State machine behind neighbor_cells. pc 0 means not started, 1 inside the loop over offsets,
    /// 2 just after yielding a cell, and 3 finished. Each GenerateNext call resumes from pc and
    /// either yields one cell (returns 1) or ends (returns 0).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class NeighborCellsEnumerator : GeneratedSequenceBase<NeighborCell>
    {
        public LevelState lvl;
        public Position pos;
        public FSharpList<Position> neighbors;
        public Position n_pos;
        public Position neighborPos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpOption<NeighborCell> matchValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpOption<NeighborCell> unionCase;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public IEnumerator<Position> @enum;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public NeighborCell current;
        public NeighborCellsEnumerator(LevelState lvl, Position pos, FSharpList<Position> neighbors, Position n_pos, Position neighborPos, FSharpOption<NeighborCell> matchValue, FSharpOption<NeighborCell> unionCase, IEnumerator<Position> @enum, int pc, NeighborCell current)
        {
            this.lvl = lvl;
            this.pos = pos;
            this.neighbors = neighbors;
            this.n_pos = n_pos;
            this.neighborPos = neighborPos;
            this.matchValue = matchValue;
            this.unionCase = unionCase;
            this.@enum = @enum;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<NeighborCell> next)
        {
            // Finished; nothing more to yield.
            if (this.pc == 3)
            {
                this.current = null;
                return 0;
            }
            bool iterate = true;
            // Entered with pc 1, the loop is skipped and the sequence ends through the cleanup
            // below.
            if (this.pc == 1)
            {
                iterate = false;
            }
            else if (this.pc == 2)
            {
                // Resuming after a yield: clear the previous cell's fields and continue with the
                // next offset.
                this.unionCase = null;
                this.matchValue = null;
                this.neighborPos = null;
                this.n_pos = null;
            }
            else
            {
                // Offsets in yield order: west, east, north, south, with y growing southward.
                this.neighbors = FSharpList<Position>.Cons(new Position(-1, 0), FSharpList<Position>.Cons(new Position(1, 0), FSharpList<Position>.Cons(new Position(0, -1), FSharpList<Position>.Cons(new Position(0, 1), FSharpList<Position>.Empty))));
                this.@enum = ((IEnumerable<Position>)this.neighbors).GetEnumerator();
                this.pc = 1;
            }
            while (iterate && this.@enum.MoveNext())
            {
                this.n_pos = this.@enum.Current;
                this.neighborPos = this.pos + this.n_pos;
                // get_cell returns null for a wall, which is skipped without a yield.
                this.matchValue = get_cell(this.lvl, this.neighborPos);
                if (this.matchValue != null)
                {
                    this.unionCase = this.matchValue;
                    // pc 2 tells the next call that it is resuming after a yield.
                    this.pc = 2;
                    this.current = this.unionCase.Value;
                    return 1;
                }
                this.matchValue = null;
                this.neighborPos = null;
                this.n_pos = null;
            }
            // Offsets exhausted: dispose the list enumerator and drop references before reporting
            // the end.
            this.pc = 3;
            if (this.@enum != null)
            {
                this.@enum.Dispose();
            }
            this.@enum = null;
            this.neighbors = null;
            this.pc = 3;
            this.current = null;
            return 0;
        }
        /// <summary>
        /// Called when a consumer stops early. It disposes the offset enumerator if the loop was
        /// running and marks the machine finished. An exception during disposal is kept and
        /// rethrown once pc has reached 3.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (this.pc != 3)
            {
                try
                {
                    if (this.pc == 1 || this.pc == 2)
                    {
                        this.pc = 3;
                        if (this.@enum != null)
                        {
                            this.@enum.Dispose();
                        }
                    }
                    this.pc = 3;
                    this.current = null;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            if (error != null)
            {
                throw error;
            }
        }
        /// <summary>
        /// True only while the offset enumerator may be open, at pc 1 or 2, which is when Close has
        /// work to do.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                switch (this.pc)
                {
                    case 0:
                    case 3:
                        return false;
                    default:
                        return true;
                }
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override NeighborCell LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        /// <summary>
        /// A new machine starting at pc 0 with only lvl and pos, so each enumeration restarts from
        /// the first offset.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<NeighborCell> GetFreshEnumerator()
        {
            return new NeighborCellsEnumerator(this.lvl, this.pos, null, null, null, null, null, null, 0, null);
        }
    }

    /// <summary>
    /// Identity continuation for the printf call in direction, returning the formatted message as
    /// it is.
    /// </summary>
    [Serializable]
    internal class StringIdentity : FSharpFunc<string, string>
    {
        internal StringIdentity()
        {
        }
        public override string Invoke(string x)
        {
            return x;
        }
    }

    [Serializable]
    internal class PositionFormatRest : FSharpFunc<Position, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<Position, string> clo2;
        internal PositionFormatRest(FSharpFunc<Position, string> clo2)
        {
            this.clo2 = clo2;
        }
        public override string Invoke(Position arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    [Serializable]
    internal class PositionFormatter : FSharpFunc<Position, FSharpFunc<Position, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<Position, FSharpFunc<Position, string>> clo1;
        internal PositionFormatter(FSharpFunc<Position, FSharpFunc<Position, string>> clo1)
        {
            this.clo1 = clo1;
        }
        public override FSharpFunc<Position, string> Invoke(Position arg10)
        {
            FSharpFunc<Position, string> clo2 = this.clo1.Invoke(arg10);
            return new PositionFormatRest(clo2);
        }
    }

    /// <summary>
    /// Keeps the agent entries whose id differs from agent. apply_action uses it to remove the
    /// moving agent before adding it back at its new position.
    /// </summary>
    [Serializable]
    internal class OtherAgentFilter : FSharpFunc<Tuple<Position, int>, bool>
    {
        public int agent;
        internal OtherAgentFilter(int agent)
        {
            this.agent = agent;
        }
        public override bool Invoke(Tuple<Position, int> a)
        {
            return a.Item2 != this.agent;
        }
    }

    /// <summary>
    /// Keeps every box except the one with this letter at box_dir.fromPos. Boxes elsewhere, or with
    /// another letter on that cell, are kept.
    /// </summary>
    [Serializable]
    internal class ExcludeMovedBoxFilter : FSharpFunc<Tuple<Position, char>, bool>
    {
        public Direction box_dir;
        public char box;
        internal ExcludeMovedBoxFilter(Direction box_dir, char box)
        {
            this.box_dir = box_dir;
            this.box = box;
        }
        public override bool Invoke(Tuple<Position, char> b)
        {
            return !(b.Item1.Equals(this.box_dir.fromPos, LanguagePrimitives.GenericEqualityComparer) && b.Item2 == this.box);
        }
    }

    /// <summary>
    /// State machine for PushInDirection. At pc 0 it computes the box's target and, if that target
    /// is empty, yields one Push and sets pc 1; any later call clears the fields, sets pc 2 and
    /// ends. It holds no inner enumerator, so Close only marks it finished and CheckClose is always
    /// false.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PushActionsEnumerator : GeneratedSequenceBase<Action>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Position agent_pos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Position box_pos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public char box;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public LevelState lvl_state;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public CompassDir box_relative_to_agent;
        public CompassDir dir;
        public Position relative_pos;
        public Position new_pos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpOption<NeighborCell> matchValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Action current;
        public PushActionsEnumerator(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent, CompassDir dir, Position relative_pos, Position new_pos, FSharpOption<NeighborCell> matchValue, int pc, Action current)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
            this.dir = dir;
            this.relative_pos = relative_pos;
            this.new_pos = new_pos;
            this.matchValue = matchValue;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<Action> next)
        {
            if (this.pc != 1 && this.pc != 2)
            {
                // The box moves, so the target is box_pos + relative_pos: box (3,2) with offset
                // (0,-1) gives (3,1).
                this.new_pos = this.box_pos + this.relative_pos;
                this.matchValue = get_cell(this.lvl_state, this.new_pos);
                // Only Empty passes. A wall gives null, and a box or an agent is not Empty. For
                // agent (2,2), box (3,2) and offset (-1,0), the target is (2,2), which holds the
                // agent, so no push results.
                if (this.matchValue != null && this.matchValue.Value.IsEmpty)
                {
                    this.pc = 1;
                    // The agent's Direction runs from agent_pos to box_pos under
                    // box_relative_to_agent, and the box's runs from box_pos to new_pos under dir.
                    this.current = Action.NewPush(new Direction(this.box_relative_to_agent, this.agent_pos, this.box_pos), this.box, new Direction(this.dir, this.box_pos, this.new_pos));
                    return 1;
                }
            }
            if (this.pc != 2)
            {
                this.matchValue = null;
                this.new_pos = null;
                this.pc = 2;
            }
            this.current = null;
            return 0;
        }
        public override void Close()
        {
            this.pc = 2;
        }
        public override bool CheckClose
        {
            get
            {
                return false;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Action LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<Action> GetFreshEnumerator()
        {
            return new PushActionsEnumerator(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, this.dir, this.relative_pos, null, null, 0, null);
        }
    }

    /// <summary>
    /// Last push candidate when the box is north or south: keep pushing the same way. A box
    /// north of the agent moves to y - 1, and otherwise to y + 1.
    /// </summary>
    [Serializable]
    internal class VerticalPushes : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal VerticalPushes(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            if (this.box_relative_to_agent.IsNorth)
            {
                return PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.North, new Position(0, -1));
            }
            else
            {
                return PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.South, new Position(0, 1));
            }
        }
    }

    /// <summary>
    /// Second and third push candidates for a box north or south of the agent: East (x + 1), then,
    /// delayed, the vertical push from VerticalPushes.
    /// </summary>
    [Serializable]
    internal class EastPushThenVertical : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal EastPushThenVertical(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            return SeqModule.Append<Action>(PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.East, new Position(1, 0)), SeqModule.Delay<Action>(new VerticalPushes(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
        }
    }

    /// <summary>
    /// Last push candidate when the box is west or east: keep pushing the same way. West gives
    /// offset -1, and otherwise East +1. The direction reused is the box's own.
    /// </summary>
    [Serializable]
    internal class HorizontalPushes : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal HorizontalPushes(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            if (this.box_relative_to_agent.IsWest)
            {
                return PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, this.box_relative_to_agent, new Position(-1, 0));
            }
            else
            {
                return PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, this.box_relative_to_agent, new Position(1, 0));
            }
        }
    }

    /// <summary>
    /// Second and third push candidates for a box west or east of the agent: South (y + 1), then,
    /// delayed, the horizontal push from HorizontalPushes.
    /// </summary>
    [Serializable]
    internal class SouthPushThenHorizontal : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal SouthPushThenHorizontal(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            return SeqModule.Append<Action>(PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.South, new Position(0, 1)), SeqModule.Delay<Action>(new HorizontalPushes(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
        }
    }

    /// <summary>
    /// State machine behind push_states. On the first call it computes the box's heading from the
    /// agent and chains the three push candidates for that heading. It then returns 2, handing
    /// enumeration over to that combined sequence through next; a later call only clears the
    /// heading and ends.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PushStatesEnumerator : GeneratedSequenceBase<Action>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Action current;
        public PushStatesEnumerator(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent, int pc, Action current)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<Action> next)
        {
            if (this.pc != 1 && this.pc != 2)
            {
                // direction throws if box_pos is not an orthogonal neighbour of agent_pos.
                this.box_relative_to_agent = direction(this.agent_pos, this.box_pos);
                this.pc = 1;
                IEnumerable<Action> enumerable;
                switch (this.box_relative_to_agent.Tag)
                {
                    // Tags 0 and 1 (West and East): try North, then South, then onward in the
                    // box's own heading. For agent (2,2) and box (3,2), the box targets are (3,1),
                    // (3,3) and (4,2). A push back toward the agent is never requested.
                    case 0:
                    case 1:
                        enumerable = SeqModule.Append<Action>(PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.North, new Position(0, -1)), SeqModule.Delay<Action>(new SouthPushThenHorizontal(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
                        break;
                    // North and South boxes: try West, then East, then onward North or South. The
                    // later parts are wrapped in Seq.Delay, so their closures run only once the
                    // earlier candidates are used up.
                    default:
                        enumerable = SeqModule.Append<Action>(PushInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.West, new Position(-1, 0)), SeqModule.Delay<Action>(new EastPushThenVertical(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
                        break;
                }
                next = enumerable;
                // Return value 2 asks GeneratedSequenceBase to continue with the sequence stored
                // in next.
                return 2;
            }
            if (this.pc == 1)
            {
                this.box_relative_to_agent = null;
                this.pc = 2;
            }
            this.current = null;
            return 0;
        }
        public override void Close()
        {
            this.pc = 2;
        }
        public override bool CheckClose
        {
            get
            {
                return false;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Action LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<Action> GetFreshEnumerator()
        {
            return new PushStatesEnumerator(this.agent_pos, this.box_pos, this.box, this.lvl_state, null, 0, null);
        }
    }

    /// <summary>
    /// State machine for PullInDirection. A single evaluation produces either one Pull or nothing
    /// and hands it over through next with return 2; a later call clears the fields and ends.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PullActionsEnumerator : GeneratedSequenceBase<Action>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Position agent_pos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Position box_pos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public char box;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public LevelState lvl_state;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public CompassDir box_relative_to_agent;
        public CompassDir dir;
        public Position relative_pos;
        public Position new_pos;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpOption<NeighborCell> matchValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Action current;
        public PullActionsEnumerator(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent, CompassDir dir, Position relative_pos, Position new_pos, FSharpOption<NeighborCell> matchValue, int pc, Action current)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
            this.dir = dir;
            this.relative_pos = relative_pos;
            this.new_pos = new_pos;
            this.matchValue = matchValue;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<Action> next)
        {
            if (this.pc != 1 && this.pc != 2)
            {
                // The agent moves, so the target is agent_pos + relative_pos; the box then takes
                // agent_pos.
                this.new_pos = this.agent_pos + this.relative_pos;
                this.matchValue = get_cell(this.lvl_state, this.new_pos);
                this.pc = 1;
                IEnumerable<Action> actions;
                if (this.matchValue != null && this.matchValue.Value.IsEmpty)
                {
                    // The agent's Direction runs from agent_pos to new_pos under dir. The box's
                    // runs from box_pos to agent_pos and carries box_relative_to_agent, the
                    // heading from the agent to the box.
                    actions = SeqModule.Singleton<Action>(Action.NewPull(new Direction(this.dir, this.agent_pos, this.new_pos), this.box, new Direction(this.box_relative_to_agent, this.box_pos, this.agent_pos)));
                }
                else if (this.matchValue != null && this.matchValue.Value.IsAgent)
                {
                    // An agent on the target blocks the pull; the notice goes to standard error
                    // and no action results.
                    PrintfModule.PrintFormatLineToTextWriter<Unit>(Console.Error, new PrintfFormat<Unit, TextWriter, Unit, Unit, Unit>("agent in the way"));
                    actions = SeqModule.Empty<Action>();
                }
                else
                {
                    actions = SeqModule.Empty<Action>();
                }
                next = actions;
                return 2;
            }
            if (this.pc == 1)
            {
                this.matchValue = null;
                this.new_pos = null;
                this.pc = 2;
            }
            this.current = null;
            return 0;
        }
        public override void Close()
        {
            this.pc = 2;
        }
        public override bool CheckClose
        {
            get
            {
                return false;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Action LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<Action> GetFreshEnumerator()
        {
            return new PullActionsEnumerator(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, this.dir, this.relative_pos, null, null, 0, null);
        }
    }

    /// <summary>
    /// Last pull candidate when the box is north or south: step away from it. A box to the south
    /// sends the agent north (y - 1), and otherwise south.
    /// </summary>
    [Serializable]
    internal class VerticalPulls : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal VerticalPulls(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            if (this.box_relative_to_agent.IsSouth)
            {
                return PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.North, new Position(0, -1));
            }
            else
            {
                return PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.South, new Position(0, 1));
            }
        }
    }

    /// <summary>
    /// Second and third pull candidates when the box is north or south: the agent steps East, then,
    /// delayed, away from the box vertically.
    /// </summary>
    [Serializable]
    internal class EastPullThenVertical : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal EastPullThenVertical(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            return SeqModule.Append<Action>(PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.East, new Position(1, 0)), SeqModule.Delay<Action>(new VerticalPulls(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
        }
    }

    /// <summary>
    /// Last pull candidate when the box is west or east: step away from it. A box to the east
    /// sends the agent west (-1), and otherwise east.
    /// </summary>
    [Serializable]
    internal class HorizontalPulls : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal HorizontalPulls(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            if (this.box_relative_to_agent.IsEast)
            {
                return PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.West, new Position(-1, 0));
            }
            else
            {
                return PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.East, new Position(1, 0));
            }
        }
    }

    /// <summary>
    /// Second and third pull candidates when the box is west or east: the agent steps South, then,
    /// delayed, away from the box horizontally.
    /// </summary>
    [Serializable]
    internal class SouthPullThenHorizontal : FSharpFunc<Unit, IEnumerable<Action>>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        internal SouthPullThenHorizontal(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
        }
        public override IEnumerable<Action> Invoke(Unit unitVar)
        {
            return SeqModule.Append<Action>(PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.South, new Position(0, 1)), SeqModule.Delay<Action>(new HorizontalPulls(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
        }
    }

    /// <summary>
    /// State machine behind pull_states, built like PushStatesEnumerator: one heading computation,
    /// then a handover of the chained candidates through next.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PullStatesEnumerator : GeneratedSequenceBase<Action>
    {
        public Position agent_pos;
        public Position box_pos;
        public char box;
        public LevelState lvl_state;
        public CompassDir box_relative_to_agent;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Action current;
        public PullStatesEnumerator(Position agent_pos, Position box_pos, char box, LevelState lvl_state, CompassDir box_relative_to_agent, int pc, Action current)
        {
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
            this.lvl_state = lvl_state;
            this.box_relative_to_agent = box_relative_to_agent;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<Action> next)
        {
            if (this.pc != 1 && this.pc != 2)
            {
                this.box_relative_to_agent = direction(this.agent_pos, this.box_pos);
                this.pc = 1;
                IEnumerable<Action> enumerable;
                switch (this.box_relative_to_agent.Tag)
                {
                    // West or East box: the agent tries North, then South, then directly away from
                    // the box. The box's cell is never a target.
                    case 0:
                    case 1:
                        enumerable = SeqModule.Append<Action>(PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.North, new Position(0, -1)), SeqModule.Delay<Action>(new SouthPullThenHorizontal(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
                        break;
                    // North or South box: the agent tries West, then East, then away from the box
                    // vertically.
                    default:
                        enumerable = SeqModule.Append<Action>(PullInDirection(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent, CompassDir.West, new Position(-1, 0)), SeqModule.Delay<Action>(new EastPullThenVertical(this.agent_pos, this.box_pos, this.box, this.lvl_state, this.box_relative_to_agent)));
                        break;
                }
                next = enumerable;
                return 2;
            }
            if (this.pc == 1)
            {
                this.box_relative_to_agent = null;
                this.pc = 2;
            }
            this.current = null;
            return 0;
        }
        public override void Close()
        {
            this.pc = 2;
        }
        public override bool CheckClose
        {
            get
            {
                return false;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Action LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<Action> GetFreshEnumerator()
        {
            return new PullStatesEnumerator(this.agent_pos, this.box_pos, this.box, this.lvl_state, null, 0, null);
        }
    }

    /// <summary>
    /// Maps a Push from push_states to (new state, action) through apply_action, for the fixed
    /// agent and node.
    /// </summary>
    [Serializable]
    internal class ApplyPushAction : FSharpFunc<Action, Tuple<LevelState, Action>>
    {
        public int agent;
        public Node node;
        internal ApplyPushAction(int agent, Node node)
        {
            this.agent = agent;
            this.node = node;
        }
        public override Tuple<LevelState, Action> Invoke(Action push)
        {
            return apply_action(this.node, this.agent, push);
        }
    }

    /// <summary>
    /// Maps a Pull from pull_states to (new state, action) through apply_action, for the fixed
    /// agent and node.
    /// </summary>
    [Serializable]
    internal class ApplyPullAction : FSharpFunc<Action, Tuple<LevelState, Action>>
    {
        public int agent;
        public Node node;
        internal ApplyPullAction(int agent, Node node)
        {
            this.agent = agent;
            this.node = node;
        }
        public override Tuple<LevelState, Action> Invoke(Action pull)
        {
            return apply_action(this.node, this.agent, pull);
        }
    }

    /// <summary>
    /// Delayed tail of a box's transitions. It builds pull_states and maps them through
    /// apply_action only after every push for that box has been drawn.
    /// </summary>
    [Serializable]
    internal class PullTransitions : FSharpFunc<Unit, IEnumerable<Tuple<LevelState, Action>>>
    {
        public int agent;
        public Node node;
        public Position agent_pos;
        public Position box_pos;
        public char box;
        internal PullTransitions(int agent, Node node, Position agent_pos, Position box_pos, char box)
        {
            this.agent = agent;
            this.node = node;
            this.agent_pos = agent_pos;
            this.box_pos = box_pos;
            this.box = box;
        }
        public override IEnumerable<Tuple<LevelState, Action>> Invoke(Unit unitVar)
        {
            return SeqModule.Map<Action, Tuple<LevelState, Action>>(new ApplyPullAction(this.agent, this.node), pull_states(this.agent_pos, this.box_pos, this.box, this.node.level));
        }
    }

    /// <summary>
    /// State machine behind neighbor_states, with two nested enumerators: enum over neighbour cells
    /// and enum0 over the current cell's transitions. pc 0 means not started, 1 ready for the next
    /// cell, 2 transitions built, 3 just yielded, and 4 finished.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class NeighborStatesEnumerator : GeneratedSequenceBase<Tuple<LevelState, Action>>
    {
        public int agent;
        public Node node;
        public Position agent_pos;
        public NeighborCell neighbor;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public IEnumerator<NeighborCell> @enum;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Tuple<LevelState, Action> v;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<LevelState, Action>> enum0;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Tuple<LevelState, Action> current;
        public NeighborStatesEnumerator(int agent, Node node, Position agent_pos, NeighborCell neighbor, IEnumerator<NeighborCell> @enum, Tuple<LevelState, Action> v, IEnumerator<Tuple<LevelState, Action>> enum0, int pc, Tuple<LevelState, Action> current)
        {
            this.agent = agent;
            this.node = node;
            this.agent_pos = agent_pos;
            this.neighbor = neighbor;
            this.@enum = @enum;
            this.v = v;
            this.enum0 = enum0;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<Tuple<LevelState, Action>> next)
        {
            bool running = true;
            switch (this.pc)
            {
                // Entered with pc 1, the loop is skipped and the machine ends through the cleanup
                // below.
                case 1:
                    running = false;
                    break;
                // pc 2 on entry: dispose the cell's transition enumerator and move on to the next
                // cell.
                case 2:
                    this.pc = 1;
                    if (this.enum0 != null)
                    {
                        this.enum0.Dispose();
                    }
                    this.enum0 = null;
                    this.neighbor = null;
                    break;
                // Resuming after a yield: drop the yielded value and keep reading enum0 below.
                case 3:
                    this.v = null;
                    break;
                // Finished; nothing more to yield.
                case 4:
                    this.current = null;
                    return 0;
                default:
                    // Takes the position of the entry whose id is agent.
                    this.agent_pos = ListModule.Find(FSharpFunc<Tuple<Position, int>, bool>.FromConverter(a => a.Item2 == this.agent), this.node.level.agentList).Item1;
                    // The neighbour cells come from the node's state, around the agent's current
                    // position, once per enumeration.
                    this.@enum = neighbor_cells(this.node.level, this.agent_pos).GetEnumerator();
                    this.pc = 1;
                    break;
            }
            while (running)
            {
                if (this.pc == 1)
                {
                    if (!this.@enum.MoveNext())
                    {
                        break;
                    }
                    this.neighbor = this.@enum.Current;
                    IEnumerable<Tuple<LevelState, Action>> transitions;
                    switch (this.neighbor.Tag)
                    {
                        // A box: every push for it, then every pull, each applied to give a new
                        // state.
                        case 2:
                        {
                            NeighborCell.Box boxCell = (NeighborCell.Box)this.neighbor;
                            Position boxPos = boxCell.item1;
                            char box = boxCell.item2;
                            transitions = SeqModule.Append<Tuple<LevelState, Action>>(SeqModule.Map<Action, Tuple<LevelState, Action>>(new ApplyPushAction(this.agent, this.node), push_states(this.agent_pos, boxPos, box, this.node.level)), SeqModule.Delay<Tuple<LevelState, Action>>(new PullTransitions(this.agent, this.node, this.agent_pos, boxPos, box)));
                            break;
                        }
                        // Another agent: its id and this agent's position are printed to standard
                        // error, and no transition is produced.
                        case 3:
                        {
                            NeighborCell.Agent agentCell = (NeighborCell.Agent)this.neighbor;
                            int otherAgent = agentCell.item2;
                            PrintfModule.PrintFormatLineToTextWriter<FSharpFunc<int, Unit>>(Console.Error, new PrintfFormat<FSharpFunc<int, Unit>, TextWriter, Unit, Unit, int>("----AGENT: %A")).Invoke(otherAgent);
                            PrintfModule.PrintFormatLineToTextWriter<FSharpFunc<Position, Unit>>(Console.Error, new PrintfFormat<FSharpFunc<Position, Unit>, TextWriter, Unit, Unit, Position>("agent_pos: %A")).Invoke(this.agent_pos);
                            transitions = SeqModule.Empty<Tuple<LevelState, Action>>();
                            break;
                        }
                        // Empty or Goal: one Move into that cell, with its heading taken from
                        // direction(agent_pos, target).
                        default:
                        {
                            Position target;
                            if (this.neighbor.IsGoal)
                            {
                                target = ((NeighborCell.Goal)this.neighbor).item1;
                            }
                            else
                            {
                                target = ((NeighborCell.Empty)this.neighbor).item;
                            }
                            Action move = Action.NewMove(new Direction(direction(this.agent_pos, target), this.agent_pos, target));
                            transitions = SeqModule.Singleton<Tuple<LevelState, Action>>(apply_action(this.node, this.agent, move));
                            break;
                        }
                    }
                    // pc 2 marks enum0 as open; the MoveNext below runs in the same call.
                    this.enum0 = transitions.GetEnumerator();
                    this.pc = 2;
                }
                // Reached straight after building enum0, or on resume with pc 3.
                if (this.enum0.MoveNext())
                {
                    this.v = this.enum0.Current;
                    this.pc = 3;
                    this.current = this.v;
                    return 1;
                }
                // This cell's transitions are used up: dispose enum0 and go back to reading cells.
                this.pc = 1;
                this.enum0.Dispose();
                this.enum0 = null;
                this.neighbor = null;
            }
            // No more cells: dispose the cell enumerator and end.
            this.pc = 4;
            if (this.@enum != null)
            {
                this.@enum.Dispose();
            }
            this.@enum = null;
            this.agent_pos = null;
            this.pc = 4;
            this.current = null;
            return 0;
        }
        /// <summary>
        /// Early stop: disposes enum0 first if a cell's transitions were open, then the cell
        /// enumerator, and marks pc 4. An exception from disposal is kept and rethrown at the end.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (this.pc != 4)
            {
                try
                {
                    if (this.pc == 2 || this.pc == 3)
                    {
                        this.pc = 1;
                        if (this.enum0 != null)
                        {
                            this.enum0.Dispose();
                        }
                    }
                    if (this.pc == 1)
                    {
                        this.pc = 4;
                        if (this.@enum != null)
                        {
                            this.@enum.Dispose();
                        }
                    }
                    this.pc = 4;
                    this.current = null;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            if (error != null)
            {
                throw error;
            }
        }
        /// <summary>
        /// Close has work only while an enumerator may be open, at pc 1 to 3.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                switch (this.pc)
                {
                    case 0:
                    case 4:
                        return false;
                    default:
                        return true;
                }
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Tuple<LevelState, Action> LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<Tuple<LevelState, Action>> GetFreshEnumerator()
        {
            // A fresh machine with only agent and node, so re-enumerating reads the node's state
            // again from the start.
            return new NeighborStatesEnumerator(this.agent, this.node, null, null, null, null, null, 0, null);
        }
    }

    /// <summary>
    /// State machine behind generate_plan. pc 0 reads the parent link, 1 walks the parent's plan, 2
    /// has just yielded one of its actions, 3 has just yielded this node's own action, and 4 is
    /// finished.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class PlanEnumerator : GeneratedSequenceBase<Action>
    {
        public Node node;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpOption<Tuple<Node, Action>> matchValue;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpOption<Tuple<Node, Action>> unionCase;
        public Node node0;
        public Action action;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Action v;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public IEnumerator<Action> @enum;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public int pc;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Action current;
        public PlanEnumerator(Node node, FSharpOption<Tuple<Node, Action>> matchValue, FSharpOption<Tuple<Node, Action>> unionCase, Node node0, Action action, Action v, IEnumerator<Action> @enum, int pc, Action current)
        {
            this.node = node;
            this.matchValue = matchValue;
            this.unionCase = unionCase;
            this.node0 = node0;
            this.action = action;
            this.v = v;
            this.@enum = @enum;
            this.pc = pc;
            this.current = current;
        }
        public override int GenerateNext(ref IEnumerable<Action> next)
        {
            bool enumerate = true;
            switch (this.pc)
            {
                case 1:
                    enumerate = false;
                    break;
                case 2:
                    this.v = null;
                    break;
                // After the node's own action: release the fields and finish.
                case 3:
                    this.action = null;
                    this.node0 = null;
                    this.unionCase = null;
                    this.matchValue = null;
                    this.pc = 4;
                    this.current = null;
                    return 0;
                case 4:
                    this.current = null;
                    return 0;
                default:
                    // No parent means this is the start node, so the plan ends empty.
                    this.matchValue = this.node.cameFromLink;
                    if (this.matchValue == null)
                    {
                        this.matchValue = null;
                        this.pc = 4;
                        this.current = null;
                        return 0;
                    }
                    this.unionCase = this.matchValue;
                    this.node0 = this.unionCase.Value.Item1;
                    this.action = this.unionCase.Value.Item2;
                    // Recursion: the parent's whole plan comes first.
                    this.@enum = generate_plan(this.node0).GetEnumerator();
                    this.pc = 1;
                    break;
            }
            // Yields each action of the parent's plan in turn, setting pc 2.
            if (enumerate && this.@enum.MoveNext())
            {
                this.v = this.@enum.Current;
                this.pc = 2;
                this.current = this.v;
                return 1;
            }
            // Parent plan exhausted: dispose it, then yield this node's own action last, with pc 3
            // so that the next call ends.
            this.pc = 4;
            if (this.@enum != null)
            {
                this.@enum.Dispose();
            }
            this.@enum = null;
            this.pc = 3;
            this.current = this.action;
            return 1;
        }
        /// <summary>
        /// Early stop: disposes the parent's plan enumerator if open and marks pc 4; a disposal
        /// exception is rethrown afterwards.
        /// </summary>
        public override void Close()
        {
            Exception error = null;
            while (this.pc != 4)
            {
                try
                {
                    if (this.pc == 1 || this.pc == 2)
                    {
                        this.pc = 4;
                        if (this.@enum != null)
                        {
                            this.@enum.Dispose();
                        }
                    }
                    this.pc = 4;
                    this.current = null;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            if (error != null)
            {
                throw error;
            }
        }
        public override bool CheckClose
        {
            get
            {
                return this.pc == 1 || this.pc == 2;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override Action LastGenerated
        {
            get
            {
                return this.current;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override IEnumerator<Action> GetFreshEnumerator()
        {
            return new PlanEnumerator(this.node, null, null, null, null, null, null, 0, null);
        }
    }

    /// <summary>
    /// Predicate for heuristic that is true for a box whose letter equals the goal's letter,
    /// wherever it stands.
    /// </summary>
    [Serializable]
    internal class MatchesGoalLetter : FSharpFunc<Tuple<Position, char>, bool>
    {
        public Tuple<Position, char> goal;
        internal MatchesGoalLetter(Tuple<Position, char> goal)
        {
            this.goal = goal;
        }
        public override bool Invoke(Tuple<Position, char> tupledArg)
        {
            return tupledArg.Item2 == this.goal.Item2;
        }
    }

    /// <summary>
    /// Projects an agent entry to its id.
    /// </summary>
    [Serializable]
    internal class GetAgentIndex : FSharpFunc<Tuple<Position, int>, int>
    {
        internal GetAgentIndex()
        {
        }
        public override int Invoke(Tuple<Position, int> tuple)
        {
            return tuple.Item2;
        }
    }

    /// <summary>
    /// Projects an agent entry to its id; astar maps the agent list through it to get each agent to
    /// expand.
    /// </summary>
    [Serializable]
    internal class GetAgentNumber : FSharpFunc<Tuple<Position, int>, int>
    {
        internal GetAgentNumber()
        {
        }
        public override int Invoke(Tuple<Position, int> tuple)
        {
            return tuple.Item2;
        }
    }

    /// <summary>
    /// Keeps a (state, action) pair only if its state has not been expanded; the lookup uses
    /// LevelState's hash and Equals.
    /// </summary>
    [Serializable]
    internal class NotInClosedSet : FSharpFunc<Tuple<LevelState, Action>, bool>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public HashSet<LevelState> closedset;
        internal NotInClosedSet(HashSet<LevelState> closedset)
        {
            this.closedset = closedset;
        }
        public override bool Invoke(Tuple<LevelState, Action> x)
        {
            return !this.closedset.Contains(x.Item1);
        }
    }

    /// <summary>
    /// Turns a scored candidate into (Node, f), with f = strategy(g, heuristic(state)), and links
    /// the node back to current with the action taken. For g 5 and heuristic 3, a strategy that
    /// adds them gives f 8.
    /// </summary>
    [Serializable]
    internal class CreateNode : FSharpFunc<Tuple<bool, int, int, LevelState, Action>, Tuple<Node, int>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<Tuple<int, int>, int> strategy;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<LevelState, int> heuristic;
        public Node current;
        internal CreateNode(FSharpFunc<Tuple<int, int>, int> strategy, FSharpFunc<LevelState, int> heuristic, Node current)
        {
            this.strategy = strategy;
            this.heuristic = heuristic;
            this.current = current;
        }
        public override Tuple<Node, int> Invoke(Tuple<bool, int, int, LevelState, Action> tupledArg)
        {
            int g = tupledArg.Item2;
            LevelState state = tupledArg.Item4;
            int f = this.strategy.Invoke(new Tuple<int, int>(g, this.heuristic.Invoke(state)));
            return new Tuple<Node, int>(new Node(state, FSharpOption<Tuple<Node, Action>>.Some(new Tuple<Node, Action>(this.current, tupledArg.Item5)), g, f), f);
        }
    }

    /// <summary>
    /// Accepts a candidate if its state has no recorded g (Item1 false), or if the new g in Item2
    /// is strictly below the recorded g in Item3. A new g of 5 against a recorded 7 passes; against
    /// a recorded 5 it is dropped.
    /// </summary>
    [Serializable]
    internal class ShouldRelax : FSharpFunc<Tuple<bool, int, int, LevelState, Action>, bool>
    {
        internal ShouldRelax()
        {
        }
        public override bool Invoke(Tuple<bool, int, int, LevelState, Action> tupledArg)
        {
            if (!tupledArg.Item1)
            {
                return true;
            }
            else
            {
                return tupledArg.Item2 < tupledArg.Item3;
            }
        }
    }

    /// <summary>
    /// Scores a successor as (seen, current g + 1, recorded g, state, action), so every action
    /// costs one step. When the state is unseen, TryGetValue leaves recordedG at 0, which
    /// ShouldRelax then ignores.
    /// </summary>
    [Serializable]
    internal class ScoreCandidate : FSharpFunc<Tuple<LevelState, Action>, Tuple<bool, int, int, LevelState, Action>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public Dictionary<LevelState, int> g_scores;
        public Node current;
        internal ScoreCandidate(Dictionary<LevelState, int> g_scores, Node current)
        {
            this.g_scores = g_scores;
            this.current = current;
        }
        public override Tuple<bool, int, int, LevelState, Action> Invoke(Tuple<LevelState, Action> tupledArg)
        {
            LevelState state = tupledArg.Item1;
            bool seen = this.g_scores.TryGetValue(state, out int recordedG);
            return new Tuple<bool, int, int, LevelState, Action>(seen, this.current.gScore + 1, recordedG, state, tupledArg.Item2);
        }
    }

    /// <summary>
    /// Adds the node to openset with its f as the priority, and returns unit.
    /// </summary>
    [Serializable]
    internal class EnqueueNode : FSharpFunc<Tuple<Node, int>, Unit>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public BucketQueue<Node> openset;
        internal EnqueueNode(BucketQueue<Node> openset)
        {
            this.openset = openset;
        }
        public override Unit Invoke(Tuple<Node, int> tupledArg)
        {
            this.openset.Enqueue(tupledArg.Item2, tupledArg.Item1);
            return null;
        }
    }
}
