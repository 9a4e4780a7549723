/*
 * Compares objects by identity for hash-based collections, so two distinct objects whose Equals
 * says they match still stay separate keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// C#が提供する参照の等号比較の規定がうまくいかないときの代用品
    /// </summary>
    public class ReferenceEqualityComparer : EqualityComparer<Object>
    {
        static IEqualityComparer<Object> _defaultComparer = null;
        private ReferenceEqualityComparer()
        { }

        public static IEqualityComparer<Object> Default
        {
            get
            {
                // Created on first use. Default is the only way to obtain an instance, as the
                // constructor is private.
                return _defaultComparer ?? (_defaultComparer = new ReferenceEqualityComparer());
            }
        }
        public override bool Equals(Object x, Object y)
        {
            return Object.ReferenceEquals(x, y);
        }
        public override int GetHashCode(Object obj)
        {
            // Uses the runtime identity hash, ignoring any GetHashCode override, to stay
            // consistent with ReferenceEquals.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
