using System;
using System.Collections.Generic;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'fload' instruction, i.e. load float from local variable
    /// </summary>
    public class FLoad : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction loading a float from a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public FLoad(JCode owner, ushort index)
            : base(owner, ByteCode.FLoad, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Slots 0 to 3 use FLoad0 to FLoad3; other indexes use FLoad with a one-byte or wide
            // operand.
            return Emit(ByteCode.FLoad0, ByteCode.FLoad1, ByteCode.FLoad2, ByteCode.FLoad3);
        }
    }
}
