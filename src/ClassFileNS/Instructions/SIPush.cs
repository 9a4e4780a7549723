/*
 * Pushes a signed 16-bit constant, picking the shorter of the JVM bipush and sipush encodings when
 * emitted.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// 符号付きの小さな整数値(shortの範囲内)をstackにpushする。
    /// sipushとbipushが用意されている。
    /// </summary>
    public class SIPush : NoConstantRefInstruction
    {
        public short Value { get; set; }

        public SIPush(JCode owner, short val)
            : base(owner, ByteCode.SIPush)
        {
            Value = val;
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Values from -128 to 127 use the 2-byte bipush. Others use the 3-byte sipush, so 300
            // gives sipush 0x01 0x2C.
            if (Value < SByte.MinValue || Value > SByte.MaxValue)
            {
                byte[] tmp = Helpers.ToBytesBE(Helpers.UnSigned(Value));
                return new byte[] { (byte)ByteCode.SIPush, tmp[0], tmp[1] };
            }
            else
                return new byte[] { (byte)ByteCode.BIPush, unchecked((byte)Helpers.UnSigned(Value)) };
        }

        public override string ToString()
        {
            // Always prints SIPush, even when Emit writes bipush.
            return String.Format("SIPush {0}", Value);
        }
    }
}
