/*
 * Two-case tag type with no data: HighLevelAction (tag 0) and Action (tag 1) are shared
 * singletons, and equality, hashing and ordering all use the tag alone.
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
    public class Method : IEquatable<Method>, IStructuralEquatable, IComparable<Method>, IComparable, IStructuralComparable
    {
        internal readonly int _tag;
        internal static readonly Method _unique_HighLevelAction = new Method(0);
        internal static readonly Method _unique_Action = new Method(1);

        internal Method(int tag)
        {
            this._tag = tag;
        }

        public static Method HighLevelAction { get { return _unique_HighLevelAction; } }
        public bool IsHighLevelAction { get { return Tag == 0; } }
        public static Method Action { get { return _unique_Action; } }
        public bool IsAction { get { return Tag == 1; } }

        public int Tag { get { return _tag; } }

        /// <summary>
        /// Since tags are 0 or 1, the difference is -1, 0 or 1. HighLevelAction sorts before
        /// Action, and a null argument counts as smaller than any instance.
        /// </summary>
        public int CompareTo(Method obj)
        {
            if (obj == null) return 1;
            return _tag - obj._tag;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((Method)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            Method other = (Method)obj;
            if (other == null) return 1;
            return _tag - other._tag;
        }

        /// <summary>
        /// The hash is the tag itself, matching equality by tag.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            return Tag == 0 ? 0 : 1;
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Any Method with the same tag counts as equal, not only the same instance; null and other
        /// types give false.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            Method other = obj as Method;
            if (other != null) return _tag == other._tag;
            return false;
        }

        public bool Equals(Method obj)
        {
            if (obj != null) return _tag == obj._tag;
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            Method other = obj as Method;
            if (other != null) return Equals(other);
            return false;
        }
    }
}
