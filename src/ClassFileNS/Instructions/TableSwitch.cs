/*
 * Decodes and re-encodes the JVM tableswitch instruction: a default branch, a low key, and one
 * branch per key from low to high. The constructor reads raw code and converts each relative
 * offset into a label named after the absolute target. Emit pads for the given start offset and
 * derives high from StartValue and the table length. It fills in relative offsets or labelPatch
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// switch文の異なる想定値を、ディスパッチテーブルとして表現する。
    /// 0xAA で示される
    /// </summary>
    public class TableSwitch : NoConstantRefInstruction
    {
        public BranchTarget DefaultTarget { get; set; }
        public int StartValue { get; set; }
        /// <summary>
        /// Entry i handles key StartValue + i.
        /// </summary>
        public List<BranchTarget> JumpTable { get; set; }

        public TableSwitch(JCode owner, byte[] code, ref ushort offset)
            : base(owner, ByteCode.TableSwitch)
        {
            if (code[offset] != (byte)ByteCode.TableSwitch)
                throw new InvalidDataException();

            ushort head = offset;
            // Jumps past the opcode and padding to the next multiple of 4: an opcode at 6 gives 8.
            offset = checked((ushort)(offset + 4 - (offset % 4)));

            DefaultTarget = new BranchTarget(String.Format("BC_{0:x4}", checked((ushort)(head + Helpers.Signed(Helpers.GetU32BE(code, offset))))));
            offset = checked((ushort)(offset + 4));
            this.StartValue = Helpers.Signed(Helpers.GetU32BE(code, offset));
            offset = checked((ushort)(offset + 4));
            // Table length is high - low + 1, so low 10 and high 12 give 3. If high is below low
            // by more than one, the capacity is negative and the List constructor throws. The
            // checked subtraction throws on overflow.
            int count = checked(Helpers.Signed(Helpers.GetU32BE(code, offset)) - this.StartValue + 1);
            offset = checked((ushort)(offset + 4));
            this.JumpTable = new List<BranchTarget>(count);
            for (int i = 0; i < count; i++)
            {
                this.JumpTable.Add(new BranchTarget(String.Format("BC_{0:x4}", checked((ushort)(head + Helpers.Signed(Helpers.GetU32BE(code, offset)))))));
                offset = checked((ushort)(offset + 4));
            }
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Padding that puts the default field on a multiple of 4: offset 6 gives 4-2-1 = 1
            // byte.
            int paddingLength = checked(4 - (offset % 4) - 1);
            int count = JumpTable.Count;
            // Opcode, padding, default, low, high, then 4 bytes per entry: offset 6 with 3 entries
            // gives 1+1+12+12 = 26.
            byte[] r = new byte[checked(1 + paddingLength + 4 + 4 + 4 + (count * 4))];
            BranchTarget tmp = DefaultTarget;
            if (tmp.TargetType == BranchTarget.Type.Label)
            {
                labelPatch.Add(checked((ushort)(offset + paddingLength + 1)), new LabelPatchInfo(tmp.Label, offset, false));
            }
            else if (tmp.TargetType == BranchTarget.Type.Absolute)
            {
                tmp.Offset = checked(tmp.Target - offset);
            }

            r[0] = (byte)ByteCode.TableSwitch;
            Helpers.PutBE(r, paddingLength + 1, Helpers.UnSigned(tmp.Offset));
            Helpers.PutBE(r, paddingLength + 1 + 4, Helpers.UnSigned(this.StartValue));
            // high is recomputed from the table length, so an empty JumpTable writes high =
            // StartValue - 1.
            Helpers.PutBE(r, paddingLength + 1 + 4 + 4, Helpers.UnSigned(checked(this.StartValue + count - 1)));
            int i = 0;
            foreach (BranchTarget t in JumpTable)
            {
                if (i >= count)
                    throw new Exception();

                tmp = t;
                if (tmp.TargetType == BranchTarget.Type.Label)
                {
                    // Entry i's offset field sits at padding+13+i*4 past the opcode position.
                    labelPatch.Add(checked((ushort)(offset + paddingLength + 1 + 4 + 4 + 4 + (i * 4))), new LabelPatchInfo(tmp.Label, offset, false));
                }
                else if (tmp.TargetType == BranchTarget.Type.Absolute)
                {
                    tmp.Offset = checked(tmp.Target - offset);
                }

                Helpers.PutBE(r, paddingLength + 13 + (i * 4), Helpers.UnSigned(tmp.Offset));
                i++;
            }
            if (i != count)
                throw new Exception();

            return r;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("TableSwitch default:{0:+0;-0} {1}", DefaultTarget, this.StartValue);

            foreach (BranchTarget kv in JumpTable)
            {
                sb.AppendFormat(" {0}", kv);
            }

            return sb.ToString();
        }
    }
}
