/*
 * Holds a double-precision value of the constant pool, read big-endian from a class file or
 * supplied by the editor. It links to no other constant, so the linking and redirect hooks do
 * nothing and GetReferences yields nothing. Equality and hashing use the value alone.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class Double : Constant
    {
        #region ICosntant Impl
        // Vars
        public readonly double Content;

        // Tag
        public override byte Tag { get { return 6; } }
        #endregion

        #region Const
        private Double(ConstantPool pool) : base(pool)
        {
            // Tells the runtime not to run a finalizer for this instance.
            GC.SuppressFinalize(this);
        }
        internal Double(ConstantPool pool, BinaryReader rdr)
            : this(pool)
        {
            this.Content = Helpers.ReadDoubleBE(rdr);
        }
        internal Double(ConstantPool pool, double content)
            : this(pool)
        {
            this.Content = content;
        }
        #endregion

        #region Object Impl
        // Equals
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is Double)) return false;
            // Uses == on the values, so two NaN contents compare unequal while 0.0 and -0.0
            // compare equal.
            return Content == (obj as Double).Content;
        }

        #region IConstantReference Impl
        internal override void PopulateReference()
        {
        }

        internal override void RedirectReference(Constant orig, Constant current)
        {
        }
        #endregion

        #region Implementation
        public override byte[] Emit()
        {
            return Helpers.ToBytesBE(Content);
        }
        #endregion

        // GetHashCode
        public override int GetHashCode()
        {
            return Content.GetHashCode();
        }

        // ToString
        public override string ToString()
        {
            return string.Format("Double#{0} {1}", Number, Content);
        }
        #endregion

        #region Constant Impl
        public override string Explain()
        {
            return Content.ToString();
        }

        public override string Format()
        {
            // The number is left-aligned in five columns, e.g. Number 8 and 2.5 give "Double#8
            // 2.5".
            return string.Format("Double#{0,-5} {1}", Number, Content);
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }
        #endregion
    }
}
