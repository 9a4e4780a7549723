/*
 * Holds a single-precision value of the constant pool, read big-endian from a class file or given
 * by the editor. It refers to no other constant, so the link and redirect hooks are empty and
 * GetReferences yields nothing. Equality and hashing rest on the value alone.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class Float : Constant
    {
        #region IConstant Impl
        // Vars
        public readonly float Content;

        // Tag
        public override byte Tag { get { return 4; } }
        #endregion

        #region Const
        private Float(ConstantPool pool) : base(pool)
        {
            // Stops the runtime from calling a finalizer on this instance.
            GC.SuppressFinalize(this);
        }
        internal Float(ConstantPool pool, BinaryReader rdr)
            : this(pool)
        {
            this.Content = Helpers.ReadSingleBE(rdr);
        }
        internal Float(ConstantPool pool, float content)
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
            if (!(obj is Float)) return false;
            // Compares with ==, so a NaN content never equals another Float, and 0f equals -0f.
            return Content == (obj as Float).Content;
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
            return string.Format("Float#{0} {1}", Number, Content);
        }
        #endregion

        #region Constant Impl
        public override string Explain()
        {
            return Content.ToString();
        }

        public override string Format()
        {
            // Pads the number to five columns on the left, e.g. Number 3 with 1.5 gives "Float#3
            // 1.5".
            return string.Format("Float#{0,-5} {1}", Number, Content);
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }
        #endregion
    }
}
