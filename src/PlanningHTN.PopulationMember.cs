/*
 * Holds one candidate subgoal order for the genetic search: the agent's start position, the order
 * and its score. Equality and ordering use the score alone, so sorting puts lower scores first.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static System.Math;
using static Microsoft.FSharp.Core.LanguagePrimitives;

public static partial class PlanningHTN
{
    public sealed class PopulationMember : IComparable
    {
        internal Planning.Position startPosition;
        internal FSharpList<SubGoal> subgoals;
        internal int score;

        public Planning.Position AgentStartPos { get { return startPosition; } }
        public FSharpList<SubGoal> SubGoals { get { return subgoals; } }
        public int Score { get { return score; } }

        public PopulationMember(Planning.Position agentStartPos, FSharpList<SubGoal> subgoals, int score)
        {
            this.startPosition = agentStartPos;
            this.subgoals = subgoals;
            this.score = score;
        }

        /// <summary>
        /// Two members with equal scores are equal even when their subgoal orders differ.
        /// </summary>
        public override bool Equals(object y)
        {
            var x = y as PopulationMember;
            if (x != null)
            {
                return score == x.score;
            }
            else throw new ArgumentException("cannot compare for equals", nameof(y));
        }

        public override int GetHashCode()
        {
            // Hashes the score alone, as Equals compares it, so equal members hash alike.
            return score.GetHashCode();
        }

        /// <summary>
        /// The sign of the score difference gives the order; for example, 12 against 30 gives -18,
        /// so the member scoring 12 sorts first.
        /// </summary>
        int IComparable.CompareTo(object y)
        {
            var x = y as PopulationMember;
            if (x != null)
            {
                return score - x.score;
            }
            else throw new ArgumentException("cannot compare", nameof(y));
        }
    }
}
