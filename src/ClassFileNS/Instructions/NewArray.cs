/*
 * Models the JVM newarray instruction for arrays of primitives. The element type is a one-byte
 * code, kept in a validated enum and emitted right after the opcode.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// プリミティブ型のオブジェクト配列を生成する。
    /// 0xBCで示される。
    /// </summary>
    public class NewArray : NoConstantRefInstruction
    {
        /// <summary>
        /// Values are the atype codes of the JVM specification, from 4 for boolean to 11 for long.
        /// </summary>
        public enum Types : byte
        {
            Boolean = 4,
            Char = 5,
            Float = 6,
            Double = 7,
            Byte = 8,
            Short = 9,
            Int = 10,
            Long = 11
        }

        private Types _val;
        public Types Type
        {
            get
            {
                return _val;
            }
            set
            {
                // Rejects undefined codes such as 3 or 12 with ArgumentOutOfRangeException. The
                // constructor goes through this setter, so a bad byte fails at construction.
                if (Enum.IsDefined(typeof(Types), value))
                {
                    _val = value;
                }
                else throw new ArgumentOutOfRangeException("value");
            }
        }

        public NewArray(JCode owner, byte type)
            : base(owner, ByteCode.NewArray)
        {
            this.Type = (Types)type;
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            return new byte[] { (byte)ByteCode.NewArray, (byte)this.Type };
        }

        public override string ToString()
        {
            return String.Format("NewArray {0}", this.Type);
        }
    }
}
