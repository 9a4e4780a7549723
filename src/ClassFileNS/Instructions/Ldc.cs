/*
 * Models loading a single-slot constant, an Integer, Float, String or Class entry, from the owning
 * class file's constant pool. The Constant setter checks pool ownership and kind and registers
 * this instruction with the entry; the constructor and RedirectReference both assign through it.
 * Emit picks the encoding from the entry's pool Number at emit time, so the same object can
 * serialize as ldc or ldc_w depending on where the constant ends up.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'ldc' instruction, ie. integer,Float,String or Class constant
    /// </summary>
    public class Ldc : Instruction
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
                // Constants.String is written out in full so it is not read as System.String.
                if (value is Integer || value is Float || value is JavaBytecodeEditor.ClassFileNS.Constants.String || value is Class)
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
        /// Initializes metadata for an invocation of an ldc,Integer, Float, String or Class constant instruction.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced in the owner class file's constant pool</param>
        public Ldc(JCode owner, ushort index)
            : base(owner, ByteCode.Ldc)
        {
            this.Constant = owner.ClassFile.Constants[index];
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Numbers above 255 do not fit ldc's one-byte operand. For example, Number 300 emits
            // LdcW followed by 300 split into two index bytes.
            if (this.Constant.Number > 255)
            {
                var index = Helpers.ToBytesBE(this.Constant.Number);
                return new byte[] { (byte)ByteCode.LdcW, index[0], index[1] };
            }
            else
            {
                // Number is at most 255 here, so the checked cast cannot overflow; for example,
                // Number 7 emits the two bytes Ldc, 7.
                return new byte[] { (byte)ByteCode.Ldc, checked((byte)this.Constant.Number) };
            }
        }

        public override string ToString()
        {
            return string.Format("Ldc {0}", this.Constant.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (Object.ReferenceEquals(orig, this.Constant))
            {
                this.Constant = current;
            }
        }
    }
}
