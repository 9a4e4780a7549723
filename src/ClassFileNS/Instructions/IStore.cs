/*
 * Models the JVM istore instruction, which pops an int into a local variable slot. The generic
 * opcode and the slot index go to the base constructor.
 */
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// 符号付き整数 (int型) を、ローカル変数に格納します。
    /// </summary>
    public class IStore : LoadStoreInstruction
    {
        public IStore(JCode owner, ushort index)
            : base(owner, ByteCode.IStore, index)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Passes the fixed-slot opcodes for slots 0 to 3, in that order, alongside the generic
            // form given at construction.
            return Emit(ByteCode.IStore0, ByteCode.IStore1, ByteCode.IStore2, ByteCode.IStore3);
        }
    }
}
