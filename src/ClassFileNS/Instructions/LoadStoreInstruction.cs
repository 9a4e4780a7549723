using System;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Abstract Instruction representing an instruction that loads a value
    /// from, or stores a value in, a local variable
    /// </summary>
    public abstract class LoadStoreInstruction : NoConstantRefInstruction
    {
        /// <summary>
        /// The index has no upper bound check; its value alone decides which of the four emitted
        /// forms is used.
        /// </summary>
        public ushort VariableIndex { get; set; }

        /// <summary>
        /// Initializes metadata for a load/store instruction loading/storing from a local variable .
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index to access in owner.Code.MaxLocals</param>
        protected LoadStoreInstruction(JCode owner, ByteCode instruction, ushort index)
            : base(owner, instruction)
        {
            VariableIndex = index;
        }

        /// <summary>
        /// i0 to i3 are the single-byte opcodes for slots 0 to 3, each passed by the concrete
        /// subclass.
        /// </summary>
        protected byte[] Emit(ByteCode i0, ByteCode i1, ByteCode i2, ByteCode i3)
        {
            // Slots 0 to 3 are encoded in one byte with no operand.
            if (VariableIndex == 0)
            {
                return new byte[] { (byte)i0 };
            }
            else if (VariableIndex == 1)
            {
                return new byte[] { (byte)i1 };
            }
            else if (VariableIndex == 2)
            {
                return new byte[] { (byte)i2 };
            }
            else if (VariableIndex == 3)
            {
                return new byte[] { (byte)i3 };
            }
            else if (VariableIndex > 255)
            {
                var index = Helpers.ToBytesBE(this.VariableIndex);
                return new byte[] { (byte)ByteCode.Wide, (byte)this.OpCode, index[0], index[1] };
            }
            else
            {
                // This covers 4 to 255, which fits in one byte, e.g. index 10 emits the opcode
                // then 0x0A.
                return new byte[] { (byte)this.OpCode, checked((byte)VariableIndex) };
            }
        }

        public override String ToString()
        {
            // Prints the general opcode and the index even when a compact form will be emitted.
            return String.Format("{0} {1}", this.OpCode, this.VariableIndex);
        }
    }
}
