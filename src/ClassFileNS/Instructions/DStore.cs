using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'dstore' instruction, i.e. store double in local variable
    /// </summary>
    public class DStore : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction storing a double in a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public DStore(JCode owner, ushort index)
            : base(owner, ByteCode.DStore, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Slots 0 to 3 emit the compact DStore0 to DStore3; other indexes carry an explicit
            // operand.
            return Emit(ByteCode.DStore0, ByteCode.DStore1, ByteCode.DStore2, ByteCode.DStore3);
        }
    }
}
