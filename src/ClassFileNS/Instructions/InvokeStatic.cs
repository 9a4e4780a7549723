/*
 * Models a static-method call tied to one constant pool entry of kind MethodRef or
 * InterfaceMethodRef, stored as the base Constant type. Every assignment, from the constructor and
 * from RedirectReference, goes through the Method setter. The setter requires the entry to come
 * from the owning class file's pool, checks its kind, and records this instruction on the constant
 * with AddReference. Emit reads the entry's Number at emit time.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'invokestatic' instruction
    /// </summary>
    public class InvokeStatic : Instruction
    {
        Constant _ref;
        public Constant Method
        {
            get
            {
                // Thrown only if Method is read before any assignment has succeeded.
                if (_ref == null) throw new InvalidOperationException("Not initialized");
                return _ref;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                if (value is MethodRef || value is InterfaceMethodRef)
                {
                    _ref = value;
                    _ref.AddReference(this);
                }
                else
                {
                    throw new ArgumentException("Invalid constant type", "value");
                }
            }
        }

        /// <summary>
        /// Initializes metadata for an invocation of a static method.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced method in the owner class file's constant pool</param>
        public InvokeStatic(JCode owner, ushort index)
            : base(owner, ByteCode.InvokeStatic)
        {
            // The raw entry is passed without a cast, so a wrong kind surfaces as an
            // ArgumentException from the setter.
            this.Method = owner.ClassFile.Constants[index];
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            var index = Helpers.ToBytesBE(this.Method.Number);
            return new byte[] { (byte)ByteCode.InvokeStatic, index[0],index[1] };
        }

        public override string ToString()
        {
            return string.Format("InvokeStatic {0}", this.Method.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            // Yields the field directly, so this enumeration does not throw while unset.
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (Object.ReferenceEquals(orig, this.Method))
            {
                this.Method = current;
            }
        }
    }
}
