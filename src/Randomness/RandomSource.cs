namespace Randomness
{
    using System;
    
    /// <summary>
    /// Static holder, so every caller shares one Random and one counter for the whole AppDomain.
    /// </summary>
    internal static class RandomSource
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly System.Random Generator;
        
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int Counter;
        
        static RandomSource()
        {
            // One instance avoids identical sequences from clock-seeded Randoms created close
            // together; Random.Shared is thread-safe, so the parallel crossovers may draw from it.
            RandomSource.Generator = System.Random.Shared;
        }
    }
}
