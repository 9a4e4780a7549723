using System;
using System.Collections.Generic;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'dload' instruction, i.e. load double from local variable
    /// </summary>
    public class DLoad : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction loading a double from a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public DLoad(JCode owner, ushort index)
            : base(owner, ByteCode.DLoad, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Same mapping as the other loads: 0 to 3 compact, up to 255 with a byte operand,
            // beyond that Wide.
            return Emit(ByteCode.DLoad0, ByteCode.DLoad1, ByteCode.DLoad2, ByteCode.DLoad3);
        }
    }
}
