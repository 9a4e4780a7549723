using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'invokedynamic' instruction, i.e. a call through a dynamic call
    /// site described by an InvokeDynamic constant
    /// </summary>
    public class InvokeDynamic : Instruction
    {
        Constants.InvokeDynamic _ref;
        public Constants.InvokeDynamic CallSite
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
                _ref = value;
                _ref.AddReference(this);
            }
        }

        /// <summary>
        /// Initializes metadata for an invocation through a dynamic call site.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of the InvokeDynamic constant in the owner class file's constant pool</param>
        public InvokeDynamic(JCode owner, ushort index)
            : base(owner, ByteCode.InvokeDynamic)
        {
            // The cast throws if the entry is not an InvokeDynamic constant.
            this.CallSite = (Constants.InvokeDynamic)owner.ClassFile.Constants[index];
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // The opcode, the big-endian pool number, then two bytes that must be zero.
            var index = Helpers.ToBytesBE(this.CallSite.Number);
            return new byte[] { (byte)ByteCode.InvokeDynamic, index[0], index[1], 0, 0 };
        }

        public override string ToString()
        {
            return string.Format("InvokeDynamic {0}", this.CallSite.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (Object.ReferenceEquals(orig, this.CallSite))
            {
                this.CallSite = (Constants.InvokeDynamic)current;
            }
        }
    }
}
