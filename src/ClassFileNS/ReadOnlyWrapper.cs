/*
 * Gives a read-only view of an existing collection. It keeps the reference rather than a copy, so
 * later changes to the collection show through Count and enumeration.
 */
using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// .NET Framework 4.5 ではIReadOnlyCollection&lt;T&gt;が実装されていない。
    /// ICollection&lt;T&gt;を覆って読み取り専用にする。
    /// </summary>
    public class ReadOnlyWrapper<T> : IReadOnlyCollection<T>
    {
        private ICollection<T> col;
        public ReadOnlyWrapper(ICollection<T> col)
        {
            // A null col is stored as is and fails only when Count or enumeration is used.
            this.col = col;
        }
        public int Count
        {
            get { return col.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return col.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)col).GetEnumerator();
        }
    }
}
