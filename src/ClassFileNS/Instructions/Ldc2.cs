/*
 * Models loading a two-slot constant, a Double or Long entry from the owning class file's constant
 * pool. The Constant setter checks that the entry belongs to that pool and is one of those two
 * kinds, then registers this instruction through AddReference. The constructor and
 * RedirectReference both assign through it. Emit has no short form and always writes the wide
 * opcode with a two-byte pool index.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'ldc2' instruction, ie. a double or long constant
    /// </summary>
    public class Ldc2 : Instruction
    {
        Constant _ref;
        public Constant Constant
        {
            get
            {
                if (_ref == null) throw new InvalidOperationException("Not initialized");
                return _ref;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                // Constants.Double is written out in full so it is not taken as System.Double.
                if (value is JavaBytecodeEditor.ClassFileNS.Constants.Double|| value is Long)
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
        /// Initializes metadata for an invocation of an ldc2,double or long constant instruction.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced in the owner class file's constant pool</param>
        public Ldc2(JCode owner, ushort index)
            : base(owner, ByteCode.Ldc2W)
        {
            // The entry is passed without a cast; any other kind fails in the setter with 'Invalid
            // constant type'.
            this.Constant = owner.ClassFile.Constants[index];
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            var index = Helpers.ToBytesBE(this.Constant.Number);
            // Always three bytes, whatever the Number, since this opcode has no one-byte index
            // form.
            return new byte[] { (byte)ByteCode.Ldc2W, index[0], index[1] };
        }

        public override string ToString()
        {
            return string.Format("Ldc2 {0}", this.Constant.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // Matches by object identity, not by value equality.
            if (Object.ReferenceEquals(orig, this.Constant))
            {
                this.Constant = current;
            }
        }
    }
}
