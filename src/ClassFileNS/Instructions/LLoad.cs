using System;
using System.Collections.Generic;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'lload' instruction, i.e. load long from local variable
    /// </summary>
    public class LLoad : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction loading a long from a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public LLoad(JCode owner, ushort index)
            : base(owner, ByteCode.LLoad, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // The compact forms cover slots 0 to 3; higher slots fall back to LLoad with an
            // operand.
            return Emit(ByteCode.LLoad0, ByteCode.LLoad1, ByteCode.LLoad2, ByteCode.LLoad3);
        }
    }
}
