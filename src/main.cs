/*
 * Entry point that reads one level, solves it and writes the plan. Each action goes to standard
 * output as one bracketed line, while progress messages, the solution length and the elapsed
 * milliseconds go to standard error.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.IO;
using static Tracker;
using static Planning;

[CompilationMapping(SourceConstructFlags.Module)]
public static class main
{
  [EntryPoint]
  public static int Main(string[] argv)
   {
    var stopwatch = new System.Diagnostics.Stopwatch();
    info_print("here we go!");

    var level = ServerInteraction.create_level();
    info_print(level);

    stopwatch.Start();
    // The stopwatch spans only this call; the function passed in maps a pair (a, b) to a + 2b,
    // e.g. (3, 4) gives 11.
    var solution = PlanningHTN.complete_level(
      FSharpFunc<Tuple<int, int>, int>.FromConverter(args => args.Item1 + 2 * args.Item2),
      level);
    stopwatch.Stop();

    // Turned into a list once, so the printed length and the printed actions come from the same
    // list.
    var sol = SeqModule.ToList(solution);
    PrintfModule.PrintFormatLineToTextWriter(Console.Error,
      new PrintfFormat<FSharpFunc<int, Unit>, TextWriter, Unit, Unit, int>("solution len: %d"))
      .Invoke(sol.Length);
    ListModule.Iterate(
      FSharpFunc<Planning.Action, Unit>.FromConverter(a =>
        PrintfModule.PrintFormatLineToTextWriter(Console.Out,
          new PrintfFormat<FSharpFunc<Planning.Action, Unit>, TextWriter, Unit, Unit, Planning.Action>("[%O]"))
          .Invoke(a)),
      sol);
    PrintfModule.PrintFormatLineToTextWriter(Console.Error,
      new PrintfFormat<FSharpFunc<long, Unit>, TextWriter, Unit, Unit, long>("time: %A"))
      .Invoke(stopwatch.ElapsedMilliseconds);

    return 0;
  }
}
