/*
 * Holds a 32-bit signed integer constant, either read big-endian from a class file or passed in by
 * the editor. It has no links to other constants, so PopulateReference and RedirectReference are
 * empty and no references are yielded. Equals and GetHashCode compare only Content.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class Integer : Constant
    {
        #region ICosntant Impl
        // Vars
        public readonly int Content;

        // Tag
        public override byte Tag { get { return 3; } }
        #endregion

        #region Const
        private Integer(ConstantPool pool) : base(pool)
        {
            // Asks the runtime to skip finalization of this instance.
            GC.SuppressFinalize(this);
        }
        internal Integer(ConstantPool pool, BinaryReader rdr)
            : this(pool)
        {
            this.Content = Helpers.ReadS32BE(rdr);
        }
        internal Integer(ConstantPool pool, int content)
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
            if (!(obj is Integer)) return false;
            // Two Integer constants with the same value are equal even if they sit at different
            // pool numbers.
            return Content == (obj as Integer).Content;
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
            // The same Content gives the same hash, in step with Equals.
            return Content.GetHashCode();
        }

        // ToString
        public override string ToString()
        {
            return string.Format("Integer#{0} {1}", Number, Content);
        }
        #endregion

        #region Constant Impl
        public override string Explain()
        {
            return Content.ToString();
        }

        public override string Format()
        {
            // The number is left-aligned in five columns, e.g. Number 15 and Content -7 give
            // "Integer#15    -7".
            return string.Format("Integer#{0,-5} {1}", Number, Content);
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }
        #endregion
    }
}
