/*
 * Read feeds text to the program's level reader through standard input, while Solves parses the
 * same text on its own and steps one agent through each printed action, so a plan is judged by its
 * effect rather than its exact moves. Lines turns actions into the bracketed text that Solves
 * matches. Read and the program tests both swap the process-wide console, so tests in this
 * assembly run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: read a level through the program's own reader, and replay a printed plan on the
/// test's own copy of the grid.
/// </summary>
static class Replay
{
    public static Planning.LevelState Read(string text)
    {
        Console.SetIn(new StringReader(text));
        return ServerInteraction.create_level();
    }

    public static string LevelFile(string name)
    {
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "levels", name));
    }

    /// <summary>
    /// y grows downward, so north is -1.
    /// </summary>
    static readonly Dictionary<string, (int X, int Y)> Steps = new Dictionary<string, (int, int)>
    {
        ["N"] = (0, -1), ["S"] = (0, 1), ["E"] = (1, 0), ["W"] = (-1, 0),
    };

    /// <summary>
    /// Plays every action ("[Push(E,N)]"), asserting each is legal, then asserts that every goal
    /// holds a box of its letter.
    /// </summary>
    public static void Solves(string levelText, IEnumerable<string> plan)
    {
        // This uses the reader's framing: leading colour lines, the ones containing ':', are
        // dropped, and the grid ends at the first blank line.
        var rows = levelText.Split('\n').Select(l => l.TrimEnd('\r'))
            .SkipWhile(l => l.Contains(':')).TakeWhile(l => l != "").ToList();
        var boxes = new Dictionary<(int, int), char>();
        var goals = new Dictionary<(int, int), char>();
        var agent = (-1, -1);
        for (var y = 0; y < rows.Count; y++)
            for (var x = 0; x < rows[y].Length; x++)
            {
                var c = rows[y][x];
                if (char.IsUpper(c)) boxes[(x, y)] = c;
                if (char.IsLower(c)) goals[(x, y)] = char.ToUpper(c);
                // Only the last digit found is kept, so a single agent is replayed.
                if (char.IsDigit(c)) agent = (x, y);
            }
        // Cells past the end of a short row count as wall, matching the reader's padding.
        bool Wall((int X, int Y) p) => p.Y < 0 || p.Y >= rows.Count || p.X < 0 || p.X >= rows[p.Y].Length || rows[p.Y][p.X] == '+';
        bool Free((int X, int Y) p) => !Wall(p) && !boxes.ContainsKey(p);
        (int, int) Add((int X, int Y) p, string d) => (p.X + Steps[d].X, p.Y + Steps[d].Y);

        foreach (var line in plan)
        {
            var m = Regex.Match(line, @"^\[(Move|Push|Pull)\(([NSEW])(?:,([NSEW]))?\)\]$");
            Assert.True(m.Success, line);
            var to = Add(agent, m.Groups[2].Value);
            if (m.Groups[1].Value == "Move")
            {
                Assert.True(Free(to), line);
            }
            else if (m.Groups[1].Value == "Push")
            {
                Assert.True(boxes.ContainsKey(to), line);
                var boxTo = Add(to, m.Groups[3].Value);
                Assert.True(Free(boxTo), line);
                boxes[boxTo] = boxes[to];
                boxes.Remove(to);
            }
            else
            {
                Assert.True(Free(to), line);
                // The box is on the side named by the second direction and moves into the cell the
                // agent has just left.
                var box = Add(agent, m.Groups[3].Value);
                Assert.True(boxes.ContainsKey(box), line);
                boxes[agent] = boxes[box];
                boxes.Remove(box);
            }
            agent = to;
        }
        // Only box goals are checked here; agent goals are not.
        foreach (var goal in goals)
            Assert.True(boxes.TryGetValue(goal.Key, out var b) && b == goal.Value, $"goal {goal.Key} unsolved");
    }

    public static IEnumerable<string> Lines(IEnumerable<Planning.Action> plan)
    {
        return plan.Select(a => $"[{a}]");
    }
}
