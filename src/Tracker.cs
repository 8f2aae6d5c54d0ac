using System;
using Microsoft.FSharp.Core;

/// <summary>
/// Diagnostics module: everything it prints goes to standard error, so standard output carries
/// only the plan.
/// </summary>
[CompilationMapping(SourceConstructFlags.Module)]
public static class Tracker
{
  /// <summary>
  /// Writes x on standard error as one line; a LevelState draws its grid.
  /// </summary>
  public static void info_print(object x)
  {
    Console.Error.WriteLine(x);
  }
}
