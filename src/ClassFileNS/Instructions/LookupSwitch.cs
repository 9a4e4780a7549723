/*
 * Decodes and re-encodes the JVM lookupswitch instruction: a default branch plus key/branch pairs.
 * The constructor reads raw code and turns every relative offset into a label named after the
 * absolute target. Emit rebuilds the bytes for a given start offset. It either writes relative
 * offsets directly or records in labelPatch where label offsets sit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JavaBytecodeEditor.ClassFileNS.Attributes;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// switch文に類似した制御。
    /// 0xABで示されます。
    /// キーの値が見つからなかった場合には Default に分岐します。
    /// </summary>
    public class LookupSwitch : NoConstantRefInstruction
    {
        public BranchTarget DefaultTarget { get; set; }
        /// <summary>
        /// Kept sorted by key, which gives Emit the ascending match order the class file format
        /// requires for the pairs.
        /// </summary>
        public SortedDictionary<int, BranchTarget> LookupTable { get; set; }

        public LookupSwitch(JCode owner, byte[] code, ref ushort offset)
            : base(owner, ByteCode.LookupSwitch)
        {
            if (code[offset] != (byte)ByteCode.LookupSwitch)
                throw new InvalidDataException();

            ushort head = offset;
            // Skips the opcode and its 0-3 padding bytes in one step, so offset lands on the next
            // multiple of 4: an opcode at 5 gives 8, at 4 gives 8, at 3 gives 4.
            offset = checked((ushort)(offset + (4 - (offset % 4))));

            // Branch offsets are relative to the opcode at head. The checked cast throws
            // OverflowException if the absolute target falls outside 0-65535.
            DefaultTarget = new BranchTarget(String.Format("BC_{0:x4}", checked((ushort)(head + Helpers.Signed(Helpers.GetU32BE(code, offset))))));
            offset = checked((ushort)(offset + 4));

            int npairs = Helpers.Signed(Helpers.GetU32BE(code, offset));
            LookupTable = new SortedDictionary<int, BranchTarget>();

            offset = checked((ushort)(offset + 4));
            // A negative npairs runs no iterations, and a repeated key makes Add throw. offset
            // ends just past the last pair, where the caller continues reading.
            for (int i = 0; i < npairs; i++)
            {
                int value = Helpers.Signed(Helpers.GetU32BE(code, offset));
                int branch = Helpers.Signed(Helpers.GetU32BE(code, checked(offset + 4)));

                BranchTarget target = new BranchTarget(String.Format("BC_{0:x4}", checked((ushort)(head + branch))));
                LookupTable.Add(value, target);
                offset = checked((ushort)(offset + 8));
            }
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            // Padding that puts the default field on a multiple of 4: offset 5 gives 4-1-1 = 2
            // bytes, offset 3 gives none. Padding bytes stay zero from the array allocation.
            int paddingLength = checked(4 - (offset % 4) - 1);
            int npairs = LookupTable.Count;
            byte[] r = new byte[checked(1 + paddingLength + 4 + 4 + (npairs * 8))];
            BranchTarget tmpTarget = DefaultTarget;
            if (tmpTarget.TargetType == BranchTarget.Type.Label)
            {
                // Records the absolute position of the 4-byte default field; Dictionary.Add throws
                // if that position is already recorded.
                labelPatch.Add(checked((ushort)(offset + paddingLength + 1)), new LabelPatchInfo(tmpTarget.Label, offset, false));
            }
            else if (tmpTarget.TargetType == BranchTarget.Type.Absolute)
            {
                // An absolute target is made relative to this instruction's start; any other
                // target type keeps its stored Offset.
                tmpTarget.Offset = checked(tmpTarget.Target - offset);
            }

            r[0] = (byte)ByteCode.LookupSwitch;
            Helpers.PutBE(r, paddingLength + 1, (Helpers.UnSigned(tmpTarget.Offset)));
            Helpers.PutBE(r, paddingLength + 5, (Helpers.UnSigned(npairs)));
            int i = 0;
            foreach (KeyValuePair<int, BranchTarget> kv in LookupTable)
            {
                if (i >= npairs)
                    throw new Exception();

                tmpTarget = kv.Value;
                if (tmpTarget.TargetType == BranchTarget.Type.Label)
                {
                    labelPatch.Add(checked((ushort)(offset + paddingLength + 9 + (i * 8) + 4)), new LabelPatchInfo(tmpTarget.Label, offset, false));
                }
                else if (tmpTarget.TargetType == BranchTarget.Type.Absolute)
                {
                    tmpTarget.Offset = checked(tmpTarget.Target - offset);
                }

                // Pair i takes 8 bytes at padding+9+i*8 in the result, key first: with padding 2,
                // pair 1's key sits at 19 and its offset at 23.
                Helpers.PutBE(r, paddingLength + 9 + (i * 8), (Helpers.UnSigned(kv.Key)));
                Helpers.PutBE(r, paddingLength + 9 + (i * 8) + 4, (Helpers.UnSigned(tmpTarget.Offset)));
                i++;
            }
            if (i != npairs)
                throw new Exception();

            return r;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("LookupSwitch default:{0}", DefaultTarget);

            foreach (KeyValuePair<int, BranchTarget> kv in LookupTable)
            {
                sb.AppendFormat(" {0}:{1}", kv.Key, kv.Value);
            }

            return sb.ToString();
        }
    }
}
