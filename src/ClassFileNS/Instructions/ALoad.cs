using System;
using System.Collections.Generic;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'aload' instruction, i.e. load a reference
    /// from a local variable onto the operand stack
    /// </summary>
    public class ALoad : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction loading a reference from a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public ALoad(JCode owner, ushort index)
            : base(owner, ByteCode.ALoad, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Index 2 emits just ALoad2; index 7 emits ALoad then 7; index 256 or more uses the
            // Wide prefix.
            return Emit(ByteCode.ALoad0, ByteCode.ALoad1, ByteCode.ALoad2, ByteCode.ALoad3);
        }
    }
}
