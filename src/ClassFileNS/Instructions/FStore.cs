/*
 * Models the JVM fstore instruction, which pops a float into a local variable slot. The generic
 * opcode and the slot index go to the base constructor.
 */
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// 浮動小数点数を、ローカル変数に格納します。
    /// </summary>
    public class FStore : LoadStoreInstruction
    {
        public FStore(JCode owner, ushort index)
            : base(owner, ByteCode.FStore, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Passes the fixed-slot opcodes for slots 0 to 3, in that order, alongside the generic
            // form given at construction.
            return Emit(ByteCode.FStore0, ByteCode.FStore1, ByteCode.FStore2, ByteCode.FStore3);
        }
    }
}
