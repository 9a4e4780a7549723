/*
 * Models the JVM lstore instruction, which pops a long into a local variable slot. The generic
 * opcode and the slot index go to the base constructor.
 */
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// 符号付き長整数 (long型) を、ローカル変数に格納します。
    /// </summary>
    public class LStore : LoadStoreInstruction
    {
        public LStore(JCode owner, ushort index)
            : base(owner, ByteCode.LStore, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Passes the fixed-slot opcodes for slots 0 to 3, in that order. In the JVM a long
            // fills both index and index+1.
            return Emit(ByteCode.LStore0, ByteCode.LStore1, ByteCode.LStore2, ByteCode.LStore3);
        }
    }
}
