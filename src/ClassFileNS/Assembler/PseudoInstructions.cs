/*
 * Assembles a sequence of instruction objects into one block of method bytecode in two passes, and
 * defines the structs that describe branch destinations and pending branch patches. The first pass
 * emits each instruction at a running offset and records where each of its labels falls.
 * Instructions that branch to labels add patch entries to a shared dictionary as they emit. The
 * second pass, once every label offset is known, writes each branch displacement into the finished
 * bytes, so branches may point forward as well as backward. It also lists the accepted instruction
 * mnemonics and the dot-prefixed directive names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using System.IO;

using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Instructions;
using static JavaBytecodeEditor.ClassFileNS.Constant;

namespace JavaBytecodeEditor.ClassFileNS.Assembler
{
    public static class ASM
    {
        /// <summary>
        /// Mnemonic names for instructions, spelled in the casing used by the instruction classes;
        /// the entries after the plain one-byte opcodes are the ones that take operands.
        /// </summary>
        public static readonly string[] Instructions = new string[]
        {
            "AALoad", "AAStore", "AConstNull", "AReturn", "ArrayLength", "AThrow",
            "BALoad", "BAStore", "CALoad", "CAStore",
            "D2F", "D2I", "D2L", "DAdd", "DALoad", "DAStore", "DCmpG", "DCmpL",
            "DConst0", "DConst1", "DDiv", "DMul", "DNeg", "DRem", "DReturn", "DSub",
            "Dup", "DupX1", "DupX2", "Dup2", "Dup2X1", "Dup2X2",
            "F2D", "F2I", "F2L",
            "FAdd", "FALoad", "FAStore", "FCmpG", "FCmpL", "FConst0", "FConst1", "FConst2", "FDiv", "FMul", "FNeg", "FRem", "FReturn", "FSub",
            "I2B", "I2C", "I2D", "I2F", "I2L", "I2S",
            "IAdd", "IALoad", "IAnd", "IAStore",
            "IConstM1", "IConst0", "IConst1", "IConst2", "IConst3", "IConst4", "IConst5",
            "IDiv", "IMul", "INeg",
            "IOr", "IRem", "IReturn", "IShl", "IShr", "ISub", "IUShr", "IXor",
            "L2D", "L2F", "L2I",
            "LAdd", "LALoad", "LAnd", "LAStore", "LCmp",
            "LConst0", "LConst1",
            "LDiv", "LMul", "LNeg",
            "LOr", "LRem", "LReturn", "LShl", "LShr", "LSub", "LUShr", "LXor",
            "MonitorEnter", "MonitorExit",
            "Nop", "Pop", "Pop2",
            "Return",
            "SALoad", "SAStore", "Swap",

            #region Manual added
            "Ldc", "Ldc2", "InstanceOf", "CheckCast", "New",
            "InvokeStatic", "InvokeSpecial", "InvokeVirtual", "InvokeInterface", "InvokeDynamic",
            "ANewArray", "MultiANewArray", "NewArray", "PutField", "PutStatic",
            "GetField", "GetStatic",
            "SIPush",
            "LookupSwitch",
            "TableSwitch",
            "ALoad", "DLoad", "FLoad", "ILoad", "LLoad",
            "AStore", "DStore", "FStore", "IStore", "LStore",
            "IInc",
            "IfEq", "IfNe", "IfLt", "IfGe", "IfGt", "IfLe", "IfNonNull",
            "IfNull", "IfACmpEq", "IfACmpNe", "IfICmpEq", "IfICmpNe",
            "IfICmpLt", "IfICmpGe", "IfICmpGt", "IfICmpLe",
            "Goto",
            #endregion Manual added
        };

        /// <summary>
        /// Directive names, each beginning with a dot, that sit beside real instructions in a
        /// listing.
        /// </summary>
        public static readonly string[] PseudoInstructions = new string[]
        {
            ".exc", ".stack", ".locals", ".local", ".try", ".catch", ".finally", ".alias"
        };

        /// <summary>
        /// For Patch/static methods.
        /// </summary>
        public static byte[] Assemble(this IEnumerable<Instruction> listing, Dictionary<string, ushort> labels)
        {
            // Filled once the stream is complete; the patch pass then rewrites bytes in place
            // inside this array.
            byte[] block;

            // Keyed by the byte offset where a displacement must be written, so two patches aimed
            // at the same position would collide.
            Dictionary<ushort, LabelPatchInfo> patch = new Dictionary<ushort, LabelPatchInfo>();

            using (var ms = new MemoryStream())
            {
                ushort cOffset = 0;

                foreach (var inst in listing)
                {
                    foreach (var label in inst.Labels)
                    {
                        // The caller's dictionary receives every label's offset; Dictionary.Add
                        // throws if a label is defined twice, either within the listing or already
                        // present on entry.
                        labels.Add(label, cOffset);
                    }

                    // The instruction learns its own start offset and may register patch entries
                    // for label operands it cannot resolve yet.
                    byte[] inst_block = inst.Emit(cOffset, patch);

                    // The switches pad themselves to alignment and carry a table, so only they may
                    // exceed six bytes.
                    if (!(inst is LookupSwitch || inst is TableSwitch)) // Special treatment for align.
                        Debug.Assert(inst_block.Length < 7);
                    // Checked so that code growing past 65535 bytes throws OverflowException
                    // instead of wrapping the offset.
                    cOffset = checked((ushort)(cOffset + (ushort)inst_block.Length));

                    ms.Write(inst_block, 0, inst_block.Length);
                }

                block = ms.ToArray();
            }

            foreach (var pair in patch)
            {
                var patch_offset = pair.Value.BaseOffset;

                var inst_offset = pair.Key;

                // Throws KeyNotFoundException when a branch names a label that no instruction
                // defined.
                var target_offset = labels[pair.Value.Label];
                // Displacement is measured from the patch's base offset, e.g. label at 20 and base
                // 5 gives +15, label at 2 and base 10 gives -8.
                var diff = checked(target_offset - patch_offset);

                if (pair.Value.IsShort)
                {
                    // Short patches are narrowed with an overflow check, so a displacement outside
                    // -32768..32767 throws instead of being truncated.
                    Helpers.PutBE(block, inst_offset, Helpers.UnSigned(checked((short)diff)));
                }
                else
                {
                    // Wide patches write the full int displacement.
                    Helpers.PutBE(block, inst_offset, Helpers.UnSigned(diff));
                }
            }

            return block;
        }
    }
}

namespace JavaBytecodeEditor.ClassFileNS
{
    // Some data structures

    public struct BranchTarget
    {
        /// <summary>
        /// Selects which field of the struct holds the destination: Offset, Target or Label.
        /// </summary>
        public enum Type
        {
            Offset,
            Label,
            Absolute
        }

        public Type TargetType;
        public int Offset;
        public ushort Target;
        public string Label;

        /// <summary>
        /// Builds a label-named target; the numeric fields are zeroed because only Label is read
        /// for this kind.
        /// </summary>
        public BranchTarget(string target)
        {
            TargetType = Type.Label;
            Label = target;

            Offset = Target = 0;
        }

        /// <summary>
        /// Builds a numeric target; Offset keeps a signed relative value, while Absolute must fit
        /// in 0..65535 or the checked cast throws.
        /// </summary>
        public BranchTarget(Type type, int offset)
        {
            Label = null;

            TargetType = type;

            switch (type)
            {
                case Type.Offset:
                    Offset = offset;
                    Target = 0; break;
                case Type.Absolute:
                    Target = checked((ushort)offset);
                    Offset = 0; break;
                default:
                    // Label targets must use the string constructor, so asking for one here
                    // throws.
                    throw new InvalidOperationException();
            }


        }

        public override string ToString()
        {
            switch (TargetType)
            {
                case Type.Label:
                    return Label;
                case Type.Offset:
                    // Signed relative form, e.g. 5 gives "+5", -3 gives "-3" and 0 gives "+0".
                    return string.Format("{0:+0;-0}", Offset);
                case Type.Absolute:
                    return Target.ToString();
            }

            throw new Exception();
        }
    }

    /// <summary>
    /// A branch displacement still to be written once labels are known: the label, the offset the
    /// displacement is measured from, and whether it is 16 or 32 bits wide.
    /// </summary>
    public struct LabelPatchInfo
    {
        public string Label;

        public bool IsShort;
        public ushort BaseOffset;

        public LabelPatchInfo(string label, ushort baseOffset, bool isShort = true)
        {
            Label = label;
            BaseOffset = baseOffset;
            IsShort = isShort;
        }
    }

}
