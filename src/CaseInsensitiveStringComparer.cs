/*
 * Compares strings ignoring case by lowering both with invariant-culture rules; one shared
 * instance is created on first access to Default.
 */
using System;
using System.Collections.Generic;

namespace JavaBytecodeEditor
{
    public class CaseInsensitiveStringComparer : EqualityComparer<String>
    {
        private CaseInsensitiveStringComparer() { }
        private static CaseInsensitiveStringComparer inst;
        public static CaseInsensitiveStringComparer Default { get { return inst != null ? inst : inst = new CaseInsensitiveStringComparer(); } }

        public override bool Equals(string x, string y)
        {
            return x.ToLowerInvariant() == y.ToLowerInvariant();
        }

        public override int GetHashCode(string obj)
        {
            // Hashing the lowered form keeps hashes consistent with Equals, so "ABC" and "abc"
            // land in the same bucket.
            return obj.ToLowerInvariant().GetHashCode();
        }
    }

}
