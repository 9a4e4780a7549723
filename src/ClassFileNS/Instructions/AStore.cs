using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'astore' instruction, i.e. store a reference
    /// in a local variable
    /// </summary>
    public class AStore : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction storing a reference in a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public AStore(JCode owner, ushort index)
            : base(owner, ByteCode.AStore, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Index 1 emits AStore1 alone; index 300 emits Wide, AStore, 0x01, 0x2C.
            return Emit(ByteCode.AStore0, ByteCode.AStore1, ByteCode.AStore2, ByteCode.AStore3);
        }
    }
}
