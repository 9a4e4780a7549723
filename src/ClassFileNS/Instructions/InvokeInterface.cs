/*
 * Models an interface-method call tied to one InterfaceMethodRef entry in the owning class file's
 * constant pool, plus an argument-count byte. The Method setter checks that the entry belongs to
 * the same pool and registers this instruction with it through AddReference. The constructor
 * resolves the pool index through that setter. Emit writes the entry's current pool Number, and
 * RedirectReference moves the instruction to a replacement constant.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'invokeinterface' instruction
    /// </summary>
    public class InvokeInterface:Instruction
    {
        InterfaceMethodRef _ref;
        public InterfaceMethodRef Method
        {
            get
            {
                if (_ref == null) throw new InvalidOperationException("Not initialized");
                return _ref;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Pool != Code.ClassFile.Constants)throw new ArgumentException("Pool mismatch", "value");
                _ref = value;
                _ref.AddReference(this);
            }
        }
        byte argCount;
        public byte ArgCount 
        {
            get{ return argCount; }
            set{ argCount = value; }
        }
        /// <summary>
        /// Initializes metadata for an invocation of an interface method.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced InterfaceMethodRef in the owner class file's constant pool</param>
        /// <param name="count">Argument count of the interface method being referenced</param>
        public InvokeInterface(JCode owner, ushort index,byte count)
            : base(owner, ByteCode.InvokeInterface)
        {
            // If the entry is not an InterfaceMethodRef, 'as' yields null and the setter throws
            // ArgumentNullException.
            this.Method = owner.ClassFile.Constants[index] as InterfaceMethodRef;
            this.ArgCount = count;
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            var index = Helpers.ToBytesBE(this.Method.Number);
            // Five bytes: the opcode, two index bytes, the count as stored, and the trailing zero
            // byte the invokeinterface format requires. offset and labelPatch are unused because
            // there is no branch target.
            return new byte[] { (byte)ByteCode.InvokeInterface, index[0],index[1], this.ArgCount,0};
        }

        public override string ToString()
        {
            return string.Format("InvokeInterface {0}", this.Method.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // Identity comparison, so only the exact constant object held here is replaced; the
            // setter then re-checks the replacement's pool.
            if (Object.ReferenceEquals(orig, this.Method))
            {
                this.Method = (InterfaceMethodRef)current;
            }
        }
    }
}
