/*
 * Runs the program end to end on a level fed through standard input and replays what it prints,
 * then checks how the level reader shapes the grid.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void MainPrintsAPlanThatSolvesTheLevel()
    {
        var level = Replay.LevelFile("colours.lvl");
        var output = new StringWriter();
        Console.SetIn(new StringReader(level));
        Console.SetOut(output);
        try
        {
            Assert.Equal(0, main.Main(new string[0]));
        }
        finally
        {
            // Real output is restored even if Main throws, so later tests don't write into the
            // captured writer.
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
        var plan = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToList();
        Assert.NotEmpty(plan);
        Replay.Solves(level, plan);
    }

    [Fact]
    public void CreateLevelSkipsColourLinesAndWallsOffShortRows()
    {
        // The colour lines before the grid and everything after the blank line are skipped.
        var lvl = Replay.Read("red: 0, A\nblue: B\n+++++++\n+0A a +\n+B b+\n+++++++\n\n+ ignored\n");

        Assert.Equal(4, lvl.Rigid.GetLength(0));
        Assert.Equal(7, lvl.Rigid.GetLength(1));
        // Row 2 is five cells wide, so column 5 lies past its end and is read as wall.
        Assert.Equal(Planning.Cell.Wall, lvl.Rigid[2, 5]);
        Assert.Equal(Planning.Cell.Square, lvl.Rigid[1, 1]);
        Assert.Equal(Planning.Cell.NewGoal('a'), lvl.Rigid[1, 4]);
        Assert.Equal(new[] { Tuple.Create(new Planning.Position(4, 1), 'A'), Tuple.Create(new Planning.Position(3, 2), 'B') }.OrderBy(g => g.Item1), lvl.Goals);
        Assert.Equal(new[] { Tuple.Create(new Planning.Position(1, 2), 'B'), Tuple.Create(new Planning.Position(2, 1), 'A') }, lvl.BoxPositions);
        Assert.Equal(new[] { Tuple.Create(new Planning.Position(1, 1), 0) }, lvl.AgentPositions);
        Assert.True(lvl.AgentGoalPositions.IsEmpty);
    }
}
