using System;
using System.Collections.Generic;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'iload' instruction, i.e. load int from local variable
    /// </summary>
    public class ILoad : LoadStoreInstruction
    {
        /// <summary>
        /// Initializes metadata for an instruction loading a int from a local variable.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        public ILoad(JCode owner, ushort index)
            : base(owner, ByteCode.ILoad, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Index 3 emits ILoad3 alone; index 4 emits ILoad then 4.
            return Emit(ByteCode.ILoad0, ByteCode.ILoad1, ByteCode.ILoad2, ByteCode.ILoad3);
        }
    }
}
