/*
 * Covers instructions that are just their opcode. Emit returns that single byte regardless of
 * offset or labelPatch, and ToString shows the opcode name.
 */
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    public class NoOperandInstruction : NoConstantRefInstruction
    {
        /// <summary>
        /// Internal, so only this assembly creates these.
        /// </summary>
        internal NoOperandInstruction(JCode owner, ByteCode instruction)
            : base(owner, instruction)
        {
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            return new byte[] { (byte)OpCode };
        }

        public override string ToString()
        {
            return OpCode.ToString();
        }
    }
}
