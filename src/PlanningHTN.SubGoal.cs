/*
 * Holds one box-to-goal assignment: a box (position, char), a goal (position, char) and an int
 * length. Comparison, hashing and equality work field by field, like an F# record. Ordering looks
 * at the box, then the goal, then the length, and each tuple compares its position before its
 * char.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static System.Math;
using static Microsoft.FSharp.Core.LanguagePrimitives;

public static partial class PlanningHTN
{
    public sealed class SubGoal : IEquatable<SubGoal>, IStructuralEquatable, IComparable<SubGoal>, IComparable, IStructuralComparable
    {
        internal Tuple<Planning.Position, char> boxTuple;
        internal Tuple<Planning.Position, char> goalTuple;
        internal int stepCount;

        public Tuple<Planning.Position, char> Box { get { return boxTuple; } }
        public Tuple<Planning.Position, char> Goal { get { return goalTuple; } }
        public int Length { get { return stepCount; } }

        public SubGoal(Tuple<Planning.Position, char> box, Tuple<Planning.Position, char> goal, int length)
        {
            boxTuple = box;
            goalTuple = goal;
            stepCount = length;
        }

        /// <summary>
        /// The position is compared through its structural comparer; chars compare by code, so 'A'
        /// sorts before 'B'.
        /// </summary>
        private static int CompareTuples(Tuple<Planning.Position, char> x, Tuple<Planning.Position, char> y, IComparer comp)
        {
            int result = x.Item1.CompareTo((object)y.Item1, comp);
            if (result != 0) return result;
            if (x.Item2 < y.Item2) return -1;
            return x.Item2 > y.Item2 ? 1 : 0;
        }

        /// <summary>
        /// (h &lt;&lt; 5) + h equals h * 33, which is then XORed with the char's hash.
        /// </summary>
        private static int HashTuple(Tuple<Planning.Position, char> t, IEqualityComparer comp)
        {
            int h = t.Item1.GetHashCode(comp);
            return ((h << 5) + h) ^ LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<char>(comp, t.Item2);
        }

        private static bool TuplesEqual(Tuple<Planning.Position, char> x, Tuple<Planning.Position, char> y, IEqualityComparer comp)
        {
            return x.Item1.Equals((object)y.Item1, comp) && x.Item2 == y.Item2;
        }

        public int CompareTo(SubGoal obj)
        {
            return CompareTo((object)obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((SubGoal)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            SubGoal other = (SubGoal)obj;
            if (other == null) return 1;
            int result = CompareTuples(boxTuple, other.boxTuple, comp);
            if (result != 0) return result;
            result = CompareTuples(goalTuple, other.goalTuple, comp);
            if (result != 0) return result;
            if (stepCount < other.stepCount) return -1;
            return stepCount > other.stepCount ? 1 : 0;
        }

        /// <summary>
        /// Starts from 0 and folds in the length, then the goal, then the box. Each step adds the
        /// fixed constant to the field's hash plus the running hash shifted left by 6 and right by
        /// 2, so swapping box and goal changes the result.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = -1640531527 + (stepCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (HashTuple(goalTuple, comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (HashTuple(boxTuple, comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the box, then the goal, then the length, stopping at the first difference;
        /// positions are compared through comp and chars directly.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SubGoal other = obj as SubGoal;
            if (other == null) return false;
            return TuplesEqual(boxTuple, other.boxTuple, comp)
                && TuplesEqual(goalTuple, other.goalTuple, comp)
                && stepCount == other.stepCount;
        }

        /// <summary>
        /// Static accessors that can be passed wherever a plain function over a SubGoal is needed.
        /// </summary>
        public static int Len(SubGoal sg) { return sg.stepCount; }
        public static Tuple<Planning.Position, char> GetBox(SubGoal sg) { return sg.boxTuple; }

        /// <summary>
        /// Compares whole tuples with F# ER structural equality rather than through a supplied
        /// comparer; null gives false.
        /// </summary>
        public bool Equals(SubGoal obj)
        {
            if (obj != null)
                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<Planning.Position, char>>(boxTuple, obj.boxTuple)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Tuple<Planning.Position, char>>(goalTuple, obj.goalTuple)
                    && stepCount == obj.stepCount;
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            SubGoal other = obj as SubGoal;
            if (other != null) return Equals(other);
            return false;
        }
    }
}
