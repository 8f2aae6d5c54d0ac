/*
 * Builds a level from console input: leading lines that contain a colon are dropped, then lines
 * are collected up to a blank line or the end of input. The collected rows are scanned into a
 * rectangular cell grid and into collections of lettered and digit cells with their coordinates.
 * Each scanner walks rows, then columns, and reports positions as (column, row).
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using static Microsoft.FSharp.Collections.SeqModule;
using static Planning;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class ServerInteraction {
internal static IEnumerable<string>
  ReadInputLines(FSharpOption<string> last_line)
{
  // The optional first line is one the caller has already read, and None arrives as null, so both
  // null checks stand for None. A Some holding an empty string ends the level at once, which
  // matches the blank-line rule of the loop below.
  if(last_line != null && String.Equals(last_line.Value, ""))
      yield break;
  
  foreach(var line in last_line == null
    ? Empty<string>()
    : Singleton(last_line.Value))
  {
    yield return line;
  }
  // Keeps reading until end of input (null) or a blank line; the line that ends the level is
  // consumed but never yielded.
  for(;;) {
    var line = Console.ReadLine();
    if(line == null || String.Equals(line, ""))
      yield break;
      
    yield return line;
  }
}

/// <summary>
/// Reads one level from standard input: colour lines (holding a ':') are skipped, the map runs to
/// a blank line or the end of input. Goal letters come uppercased so that they match box letters.
/// </summary>
public static LevelState create_level()
{
  var line = Console.ReadLine();
  // The first line without a colon has already been consumed here, so it is passed on to
  // ReadInputLines rather than lost.
  while(line != null && line.Contains(':'))
    line = Console.ReadLine();

  var raw_level = ToList(ReadInputLines(line == null ? null : FSharpOption<string>.Some(line)));
  // Width is the length of the longest row, e.g. rows "+++" and "+a" give 3; shorter rows are
  // padded with walls by LevelCellFunc.
  var width = ListModule.Max(ListModule.Map(new LineLengthFunc(), raw_level));
  // The grid has one row per input line and width columns, and the initializer is called with
  // (row, column).
  var grid = Array2DModule.Initialize(raw_level.Length, width, new LevelCellFunc(raw_level));
  return new LevelState(grid,
    SetModule.OfSeq(new LowercaseCellSequence(raw_level)),
    SetModule.OfSeq(new UppercaseCellSequence(raw_level)),
    ToList(new DigitCellSequence(raw_level)),
    FSharpList<Tuple<Position, int>>.Empty);
}

[Serializable]
internal class LineLengthFunc : FSharpFunc<string, int>
{
  internal LineLengthFunc()
  {
  }

  public override int Invoke(string x)
  {
    return x.Length;
  }
}

[Serializable]
internal class LevelCellFunc : OptimizedClosures.FSharpFunc<int, int, Cell>
{
  public FSharpList<string> raw_level;

  internal LevelCellFunc(FSharpList<string> raw_level)
  {
    this.raw_level = raw_level;
  }

  /// <summary>
  /// Positions past the end of a row count as walls. Only '+' and lowercase letters are special,
  /// and the goal keeps its lowercase letter in the grid. Every other character, including
  /// uppercase letters, digits and spaces, becomes an open square.
  /// </summary>
  public override Cell Invoke(int y, int x)
  {
    var line = raw_level[y];
    if(x >= line.Length)
      return Cell.Wall;

    var c = line[x];
    if(c == '+')
      return Cell.Wall;
    if('a' <= c && c <= 'z')
      return Cell.NewGoal(c);
    return Cell.Square;
  }
}

[Serializable]
internal sealed class LowercaseCellSequence : IEnumerable<Tuple<Position, char>>
{
  public FSharpList<string> raw_level;

  internal LowercaseCellSequence(FSharpList<string> raw_level)
  {
    this.raw_level = raw_level;
  }

  public IEnumerator<Tuple<Position, char>> GetEnumerator()
  {
    // Each call to GetEnumerator rescans raw_level from the first row.
    for(var line = 0; line < raw_level.Length; line++)
      for(var column = 0; column < raw_level[line].Length; column++)
      {
        var c = raw_level[line][column];
        if('a' <= c && c <= 'z')
          yield return Tuple.Create(new Position(column, line), (char)('A' + c - 'a'));
      }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }
}

[Serializable]
internal sealed class UppercaseCellSequence : IEnumerable<Tuple<Position, char>>
{
  public FSharpList<string> raw_level;

  internal UppercaseCellSequence(FSharpList<string> raw_level)
  {
    this.raw_level = raw_level;
  }

  public IEnumerator<Tuple<Position, char>> GetEnumerator()
  {
    for(var line = 0; line < raw_level.Length; line++)
      for(var column = 0; column < raw_level[line].Length; column++)
      {
        var c = raw_level[line][column];
        if('A' <= c && c <= 'Z')
          yield return Tuple.Create(new Position(column, line), c);
      }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }
}

[Serializable]
internal sealed class DigitCellSequence : IEnumerable<Tuple<Position, int>>
{
  public FSharpList<string> raw_level;

  internal DigitCellSequence(FSharpList<string> raw_level)
  {
    this.raw_level = raw_level;
  }

  public IEnumerator<Tuple<Position, int>> GetEnumerator()
  {
    for(var line = 0; line < raw_level.Length; line++)
      for(var column = 0; column < raw_level[line].Length; column++)
      {
        var c = raw_level[line][column];
        // The digit character becomes its numeric value, e.g. '7' gives 7.
        if('0' <= c && c <= '9')
          yield return Tuple.Create(new Position(column, line), c - '0');
      }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }
}
}
