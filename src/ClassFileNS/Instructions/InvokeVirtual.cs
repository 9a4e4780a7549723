using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'invokevirtual' instruction
    /// </summary>
    public class InvokeVirtual : Instruction
    {
        /// <summary>
        /// Only MethodRef entries are allowed; an interface method entry makes the constructor's
        /// cast yield null.
        /// </summary>
        MethodRef _ref;
        public MethodRef Method
        {
            get
            {
                if (_ref == null) throw new InvalidOperationException("Not initialized");
                return _ref;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // The entry must belong to this class file's pool, because only its number is
                // emitted.
                if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                _ref = value;
                _ref.AddReference(this);
            }
        }

        /// <summary>
        /// Initializes metadata for an invocation of an instance method
        /// dispatched on the class of an associated instance.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced MethodRef in the owner class file's constant pool</param>
        public InvokeVirtual(JCode owner, ushort index)
            : base(owner, ByteCode.InvokeVirtual)
        {
            // With the as-cast, a non-MethodRef entry becomes null and the setter throws
            // ArgumentNullException.
            this.Method = owner.ClassFile.Constants[index] as MethodRef;
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            var index = Helpers.ToBytesBE(this.Method.Number);
            // The big-endian index follows the opcode, e.g. pool number 5 emits opcode, 0x00,
            // 0x05.
            return new byte[] { (byte)ByteCode.InvokeVirtual, index[0], index[1] };
        }

        public override string ToString()
        {
            return string.Format("InvokeVirtual {0}", this.Method.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (Object.ReferenceEquals(orig, this.Method))
            {
                // The cast throws if the replacement constant is not a MethodRef.
                this.Method = (MethodRef)current;
            }
        }
    }
}
