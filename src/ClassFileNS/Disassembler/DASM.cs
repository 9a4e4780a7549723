/*
 * Turns the raw bytes of a method's code into a list of Instruction objects, and renders a JCode
 * as assembler-style text. The decoder walks the byte array one instruction at a time. It builds
 * the object for each opcode, works out the instruction's length and tags the instruction with a
 * label made from its byte offset. The renderer prints .stack, local-variable and exception-table
 * directives, then each instruction after its labels. When a LocalVariableTable is present, it
 * tracks which variable entries are in scope by matching their start and end label text against
 * instruction labels, so load and store operands print as variable names.
 */
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Instructions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;



namespace JavaBytecodeEditor.ClassFileNS.Disassembler
{
    /// <summary>
    /// Static helpers only; the one piece of shared state is the nested comparer's cached Default
    /// instance.
    /// </summary>
    public static class DASM
    {
        /// <summary>
        /// Decodes code from offset 0 to its end and returns one instruction per opcode, in byte
        /// order. Operand bytes are read at c + 1 onward with no length check of their own. A
        /// truncated final instruction therefore makes a direct index such as code[c + 1] throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static List<Instruction> Disassemble(JCode owner, byte[] code)
        {
            var retVal = new List<Instruction>();

            // c is the offset of the current opcode and s is that instruction's full length
            // including operands. For aload_0, invokespecial #1, return, the instructions sit at
            // offsets 0, 1 and 4 with s values 1, 3 and 1.
            for (ushort c = 0, s = 1; c < code.Length; c += s)
            {
                // Reset to 1, the size of every one-byte opcode; cases with operands overwrite it.
                s = 1;

                // The byte is cast to ByteCode without validation; any value no case lists reaches
                // the default branch.
                ByteCode b = (ByteCode)code[c];
                // A copy of the offset that the switch-instruction constructors advance by ref; c
                // itself must stay on the opcode for the label and size arithmetic.
                ushort i = c;

                // Assigned in every case that does not throw, so the label step after the switch
                // always has an instance.
                Instruction inst;

                switch (b)
                {
                    #region No operand
                    case ByteCode.Nop:
                    case ByteCode.AConstNull:
                    case ByteCode.IConstM1:
                    case ByteCode.IConst0:
                    case ByteCode.IConst1:
                    case ByteCode.IConst2:
                    case ByteCode.IConst3:
                    case ByteCode.IConst4:
                    case ByteCode.IConst5:
                    case ByteCode.LConst0:
                    case ByteCode.LConst1:
                    case ByteCode.FConst0:
                    case ByteCode.FConst1:
                    case ByteCode.FConst2:
                    case ByteCode.DConst0:
                    case ByteCode.DConst1:
                    case ByteCode.IALoad:
                    case ByteCode.LALoad:
                    case ByteCode.FALoad:
                    case ByteCode.DALoad:
                    case ByteCode.AALoad:
                    case ByteCode.BALoad:
                    case ByteCode.CALoad:
                    case ByteCode.SALoad:
                    case ByteCode.IAStore:
                    case ByteCode.LAStore:
                    case ByteCode.FAStore:
                    case ByteCode.DAStore:
                    case ByteCode.AAStore:
                    case ByteCode.BAStore:
                    case ByteCode.CAStore:
                    case ByteCode.SAStore:
                    case ByteCode.Pop:
                    case ByteCode.Pop2:
                    case ByteCode.Dup:
                    case ByteCode.DupX1:
                    case ByteCode.DupX2:
                    case ByteCode.Dup2:
                    case ByteCode.Dup2X1:
                    case ByteCode.Dup2X2:
                    case ByteCode.Swap:
                    case ByteCode.IAdd:
                    case ByteCode.LAdd:
                    case ByteCode.FAdd:
                    case ByteCode.DAdd:
                    case ByteCode.ISub:
                    case ByteCode.LSub:
                    case ByteCode.FSub:
                    case ByteCode.DSub:
                    case ByteCode.IMul:
                    case ByteCode.LMul:
                    case ByteCode.FMul:
                    case ByteCode.DMul:
                    case ByteCode.IDiv:
                    case ByteCode.LDiv:
                    case ByteCode.FDiv:
                    case ByteCode.DDiv:
                    case ByteCode.IRem:
                    case ByteCode.LRem:
                    case ByteCode.FRem:
                    case ByteCode.DRem:
                    case ByteCode.INeg:
                    case ByteCode.LNeg:
                    case ByteCode.FNeg:
                    case ByteCode.DNeg:
                    case ByteCode.IShl:
                    case ByteCode.LShl:
                    case ByteCode.IShr:
                    case ByteCode.LShr:
                    case ByteCode.IUShr:
                    case ByteCode.LUShr:
                    case ByteCode.IAnd:
                    case ByteCode.LAnd:
                    case ByteCode.IOr:
                    case ByteCode.LOr:
                    case ByteCode.IXor:
                    case ByteCode.LXor:
                    case ByteCode.I2L:
                    case ByteCode.I2F:
                    case ByteCode.I2D:
                    case ByteCode.L2I:
                    case ByteCode.L2F:
                    case ByteCode.L2D:
                    case ByteCode.F2I:
                    case ByteCode.F2L:
                    case ByteCode.F2D:
                    case ByteCode.D2I:
                    case ByteCode.D2L:
                    case ByteCode.D2F:
                    case ByteCode.I2B:
                    case ByteCode.I2C:
                    case ByteCode.I2S:
                    case ByteCode.LCmp:
                    case ByteCode.FCmpL:
                    case ByteCode.FCmpG:
                    case ByteCode.DCmpL:
                    case ByteCode.DCmpG:
                    case ByteCode.IReturn:
                    case ByteCode.LReturn:
                    case ByteCode.FReturn:
                    case ByteCode.DReturn:
                    case ByteCode.AReturn:
                    case ByteCode.Return:
                    case ByteCode.ArrayLength:
                    case ByteCode.AThrow:
                    case ByteCode.MonitorEnter:
                    case ByteCode.MonitorExit:
                        // All of these are one byte long, so s stays 1; the ByteCode value alone
                        // tells them apart inside the shared class.
                        retVal.Add(inst = new NoOperandInstruction(owner, b));
                        break;
                    #endregion

                    #region Single operand
                    // The general form takes its slot index from the next byte (0 to 255) and is
                    // two bytes long. The numbered forms encode the slot in the opcode and stay
                    // one byte, yet both produce the same class. The same pattern repeats for
                    // every load and store family below.
                    case ByteCode.ALoad:
                        retVal.Add(inst = new ALoad(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.ALoad0:
                        retVal.Add(inst = new ALoad(owner, 0));
                        break;
                    case ByteCode.ALoad1:
                        retVal.Add(inst = new ALoad(owner, 1));
                        break;
                    case ByteCode.ALoad2:
                        retVal.Add(inst = new ALoad(owner, 2));
                        break;
                    case ByteCode.ALoad3:
                        retVal.Add(inst = new ALoad(owner, 3));
                        break;
                    case ByteCode.DLoad:
                        retVal.Add(inst = new DLoad(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.DLoad0:
                        retVal.Add(inst = new DLoad(owner, 0));
                        break;
                    case ByteCode.DLoad1:
                        retVal.Add(inst = new DLoad(owner, 1));
                        break;
                    case ByteCode.DLoad2:
                        retVal.Add(inst = new DLoad(owner, 2));
                        break;
                    case ByteCode.DLoad3:
                        retVal.Add(inst = new DLoad(owner, 3));
                        break;
                    case ByteCode.FLoad:
                        retVal.Add(inst = new FLoad(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.FLoad0:
                        retVal.Add(inst = new FLoad(owner, 0));
                        break;
                    case ByteCode.FLoad1:
                        retVal.Add(inst = new FLoad(owner, 1));
                        break;
                    case ByteCode.FLoad2:
                        retVal.Add(inst = new FLoad(owner, 2));
                        break;
                    case ByteCode.FLoad3:
                        retVal.Add(inst = new FLoad(owner, 3));
                        break;
                    case ByteCode.ILoad:
                        retVal.Add(inst = new ILoad(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.ILoad0:
                        retVal.Add(inst = new ILoad(owner, 0));
                        break;
                    case ByteCode.ILoad1:
                        retVal.Add(inst = new ILoad(owner, 1));
                        break;
                    case ByteCode.ILoad2:
                        retVal.Add(inst = new ILoad(owner, 2));
                        break;
                    case ByteCode.ILoad3:
                        retVal.Add(inst = new ILoad(owner, 3));
                        break;
                    case ByteCode.LLoad:
                        retVal.Add(inst = new LLoad(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.LLoad0:
                        retVal.Add(inst = new LLoad(owner, 0));
                        break;
                    case ByteCode.LLoad1:
                        retVal.Add(inst = new LLoad(owner, 1));
                        break;
                    case ByteCode.LLoad2:
                        retVal.Add(inst = new LLoad(owner, 2));
                        break;
                    case ByteCode.LLoad3:
                        retVal.Add(inst = new LLoad(owner, 3));
                        break;
                    case ByteCode.AStore:
                        retVal.Add(inst = new AStore(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.AStore0:
                        retVal.Add(inst = new AStore(owner, 0));
                        break;
                    case ByteCode.AStore1:
                        retVal.Add(inst = new AStore(owner, 1));
                        break;
                    case ByteCode.AStore2:
                        retVal.Add(inst = new AStore(owner, 2));
                        break;
                    case ByteCode.AStore3:
                        retVal.Add(inst = new AStore(owner, 3));
                        break;
                    case ByteCode.DStore:
                        retVal.Add(inst = new DStore(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.DStore0:
                        retVal.Add(inst = new DStore(owner, 0));
                        break;
                    case ByteCode.DStore1:
                        retVal.Add(inst = new DStore(owner, 1));
                        break;
                    case ByteCode.DStore2:
                        retVal.Add(inst = new DStore(owner, 2));
                        break;
                    case ByteCode.DStore3:
                        retVal.Add(inst = new DStore(owner, 3));
                        break;
                    case ByteCode.FStore:
                        retVal.Add(inst = new FStore(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.FStore0:
                        retVal.Add(inst = new FStore(owner, 0));
                        break;
                    case ByteCode.FStore1:
                        retVal.Add(inst = new FStore(owner, 1));
                        break;
                    case ByteCode.FStore2:
                        retVal.Add(inst = new FStore(owner, 2));
                        break;
                    case ByteCode.FStore3:
                        retVal.Add(inst = new FStore(owner, 3));
                        break;
                    case ByteCode.IStore:
                        retVal.Add(inst = new IStore(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.IStore0:
                        retVal.Add(inst = new IStore(owner, 0));
                        break;
                    case ByteCode.IStore1:
                        retVal.Add(inst = new IStore(owner, 1));
                        break;
                    case ByteCode.IStore2:
                        retVal.Add(inst = new IStore(owner, 2));
                        break;
                    case ByteCode.IStore3:
                        retVal.Add(inst = new IStore(owner, 3));
                        break;
                    case ByteCode.LStore:
                        retVal.Add(inst = new LStore(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.LStore0:
                        retVal.Add(inst = new LStore(owner, 0));
                        break;
                    case ByteCode.LStore1:
                        retVal.Add(inst = new LStore(owner, 1));
                        break;
                    case ByteCode.LStore2:
                        retVal.Add(inst = new LStore(owner, 2));
                        break;
                    case ByteCode.LStore3:
                        retVal.Add(inst = new LStore(owner, 3));
                        break;
                    // wide widens the next opcode's slot index to 16 bits: the real opcode is at c
                    // + 1 and its index at c + 2 and c + 3, so the sequence spans four bytes. b is
                    // overwritten with the inner opcode.
                    case ByteCode.Wide:
                        b = (ByteCode)code[c + 1];
                        switch (b)
                        {
                            case ByteCode.ALoad:
                                retVal.Add(inst = new ALoad(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.DLoad:
                                retVal.Add(inst = new DLoad(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.FLoad:
                                retVal.Add(inst = new FLoad(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.ILoad:
                                retVal.Add(inst = new ILoad(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.LLoad:
                                retVal.Add(inst = new LLoad(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.AStore:
                                retVal.Add(inst = new AStore(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.DStore:
                                retVal.Add(inst = new DStore(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.FStore:
                                retVal.Add(inst = new FStore(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.IStore:
                                retVal.Add(inst = new IStore(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            case ByteCode.LStore:
                                retVal.Add(inst = new LStore(owner, Helpers.GetU16BE(code, c + 2)));
                                s = 4;
                                break;
                            // Wide iinc also widens the increment to a 16-bit constant at c + 4,
                            // giving six bytes: wide, iinc, two index bytes and two constant
                            // bytes.
                            case ByteCode.IInc:
                                retVal.Add(inst = new IInc(owner, Helpers.GetU16BE(code, c + 2), Helpers.Signed(Helpers.GetU16BE(code, c + 4))));
                                s = 6;
                                break;
                            default:
                                // Any other opcode after wide is rejected, with the inner opcode
                                // named in the message.
                                throw new InvalidDataException($"Unknown wide OpCode {(ByteCode)code[c + 1]}");
                        }
                        break;
                    case ByteCode.IfEq:
                    case ByteCode.IfNe:
                    case ByteCode.IfLt:
                    case ByteCode.IfGe:
                    case ByteCode.IfGt:
                    case ByteCode.IfLe:
                    case ByteCode.IfICmpEq:
                    case ByteCode.IfICmpNe:
                    case ByteCode.IfICmpLt:
                    case ByteCode.IfICmpGe:
                    case ByteCode.IfICmpGt:
                    case ByteCode.IfICmpLe:
                    case ByteCode.IfACmpEq:
                    case ByteCode.IfACmpNe:
                    case ByteCode.Goto:
                    case ByteCode.IfNull:
                    case ByteCode.IfNonNull:
                        // The JVM encodes the offset as a signed 16-bit value relative to the
                        // branch's own opcode, which is why c is passed along. Operand bytes FF FD
                        // mean -3, so a goto at 0x0010 targets 0x000D.
                        retVal.Add(inst = new BranchInstruction(owner, b, Helpers.Signed(Helpers.GetU16BE(code, c + 1)), c));
                        s = 3;
                        break;
                    case ByteCode.IInc:
                        // Short iinc has one index byte and one signed constant byte, three bytes
                        // in all.
                        retVal.Add(inst = new IInc(owner, code[c + 1], Helpers.Signed(code[c + 2])));
                        s = 3;
                        break;
                    case ByteCode.Ldc:
                        // ldc has a one-byte constant-pool index and ldc_w a two-byte one, but
                        // both become Ldc with only the index kept.
                        retVal.Add(inst = new Ldc(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.LdcW:
                        retVal.Add(inst = new Ldc(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.Ldc2W:
                        // ldc2_w, for long and double constants, gets its own class and a two-byte
                        // index.
                        retVal.Add(inst = new Ldc2(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    // Each of these carries a two-byte constant-pool index at c + 1 and is three
                    // bytes long.
                    case ByteCode.InstanceOf:
                        retVal.Add(inst = new InstanceOf(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.CheckCast:
                        retVal.Add(inst = new CheckCast(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.New:
                        retVal.Add(inst = new New(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.InvokeStatic:
                        retVal.Add(inst = new InvokeStatic(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.InvokeSpecial:
                        retVal.Add(inst = new InvokeSpecial(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.InvokeVirtual:
                        retVal.Add(inst = new InvokeVirtual(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.InvokeInterface:
                        // invokeinterface carries the index, a count byte at c + 3 and one more
                        // operand byte at c + 4 that is not stored, five bytes in all.
                        retVal.Add(inst = new InvokeInterface(owner, Helpers.GetU16BE(code, c + 1), code[c + 3]));
                        s = 5;
                        break;
                    case ByteCode.InvokeDynamic:
                        // The two bytes after the index are always zero and are not kept.
                        retVal.Add(inst = new InvokeDynamic(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 5;
                        break;
                    case ByteCode.ANewArray:
                        retVal.Add(inst = new ANewArray(owner, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.MultiANewArray:
                        // multianewarray adds a dimensions byte at c + 3 after its index, four
                        // bytes in all.
                        retVal.Add(inst = new MultiANewArray(owner, Helpers.GetU16BE(code, c + 1), code[c + 3]));
                        s = 4;
                        break;
                    case ByteCode.NewArray:
                        // newarray's single operand byte is an element-type code, not a
                        // constant-pool index.
                        retVal.Add(inst = new NewArray(owner, code[c + 1]));
                        s = 2;
                        break;
                    case ByteCode.GetStatic:
                    case ByteCode.PutStatic:
                    case ByteCode.GetField:
                    case ByteCode.PutField:
                        // The four field opcodes share one class and are told apart by b.
                        retVal.Add(inst = new FieldOperations(owner, b, Helpers.GetU16BE(code, c + 1)));
                        s = 3;
                        break;
                    case ByteCode.SIPush:
                        // sipush's two operand bytes form a signed 16-bit value.
                        retVal.Add(inst = new SIPush(owner, Helpers.Signed(Helpers.GetU16BE(code, c + 1))));
                        s = 3;
                        break;
                    case ByteCode.BIPush:
                        // bipush has a single signed byte but reuses the SIPush class, keeping
                        // only the value; s is 2.
                        retVal.Add(inst = new SIPush(owner, Helpers.Signed(code[c + 1])));
                        s = 2;
                        break;
                    case ByteCode.LookupSwitch:
                        // Switch instructions vary in length because of alignment padding and
                        // their tables. The constructor reads from i and leaves i just past the
                        // last byte it consumed, and the distance from c is the size. If i ends at
                        // c + 24, s becomes 24.
                        retVal.Add(inst = new LookupSwitch(owner, code, ref i));
                        s = (ushort)(i - c);
                        break;
                    case ByteCode.TableSwitch:
                        retVal.Add(inst = new TableSwitch(owner, code, ref i));
                        s = (ushort)(i - c);
                        break;
                    default:
                        // Opcodes not listed in any group, such as jsr or ret,
                        // abort disassembly here instead of being skipped.
                        throw new NotImplementedException();
                        #endregion
                }

                // Every instruction is labeled with its start offset in four hex digits, for
                // example BC_001a for offset 26. The text renderer compares local-variable start
                // and end labels against these strings.
                inst.Labels.Add($"BC_{c:x4}");
            }

            return retVal;
        }

		/// <summary>
		/// Treats two LocalVariableTable entries as one variable when name, slot index and
		/// descriptor all match, without comparing StartPC or EndPC. The renderer uses it so a
		/// variable split across several ranges or tables gets a single number.
		/// </summary>
		public class VariableNameTypeIndexEqualityComparer : EqualityComparer<LocalVariableTable.Info>
		{
			private static IEqualityComparer<LocalVariableTable.Info> _defaultComparer = null;

			VariableNameTypeIndexEqualityComparer() { }
            /// <summary>
            /// Created on first access and reused afterwards; the constructor is private, so this
            /// property is how an instance is obtained.
            /// </summary>
            public static IEqualityComparer<LocalVariableTable.Info> Default{ get { return _defaultComparer ?? ( _defaultComparer = new VariableNameTypeIndexEqualityComparer()); } }
            public override bool Equals(LocalVariableTable.Info a, LocalVariableTable.Info b)
			{
				return a.Name == b.Name && a.VariableIndex == b.VariableIndex && a.Descriptor == b.Descriptor;
			}

			public override int GetHashCode(LocalVariableTable.Info obj)
			{
				// Hashes the same three fields that Equals compares, so entries that are equal
				// hash alike; the index is shifted left by 8, so index 3 contributes 0x300 to the
				// XOR.
				return obj.Name.GetHashCode() ^ obj.Descriptor.GetHashCode() ^ (obj.VariableIndex<<8);
			}
		}

        /// <summary>
        /// Produces the text form of a method body: header directives, then one line per
        /// instruction with its labels. It assigns AllocNum on the LocalVariableTable entries it
        /// reads, so it changes those entries as a side effect.
        /// </summary>
        public static string Disassemble(this JCode code)
        {
            StringBuilder retVal = new StringBuilder();
            // Stays null unless a LocalVariableTable exists; later it decides whether operands can
            // be printed by name.
            List<LocalVariableTable> locals = null;

			// pending holds entries whose range has not started at the current instruction,
			// currents those in scope. newActives and newInactives gather one instruction's
			// changes and are cleared for each instruction.
			var currents = new List<LocalVariableTable.Info>();
            var pending = new List<LocalVariableTable.Info>();

			var newActives = new List<LocalVariableTable.Info>();
			var newInactives = new List<LocalVariableTable.Info>();
            // The header begins with MaxStack.
            retVal.AppendFormat(".stack {0}", code.MaxStack).AppendLine();

            if (code.Attributes.ContainsKey("LocalVariableTable"))
            {
                // A Code attribute may hold several LocalVariableTable attributes; Cast throws
                // InvalidCastException if a stored attribute is not one.
                locals = code.Attributes["LocalVariableTable"].Cast<LocalVariableTable>().ToList();
	            int localnumber = 0;
				
	            foreach (var attr in locals)
                {
                    foreach (var local in attr.Table)
                    {
						// An entry already seen with the same name, slot and descriptor reuses
						// that number and prints no new .local line. For example, a variable i in
						// slot 1 with two ranges yields one line ".local i$0 I 1", and both
						// entries get AllocNum 0.
						if (!pending.Contains(local, VariableNameTypeIndexEqualityComparer.Default))
						{
							local.AllocNum = localnumber++;
							retVal.AppendFormat(".local {1}${2} {3} {0}", local.VariableIndex, local.Name.Content, local.AllocNum, local.Descriptor.Content).AppendLine();
						}
						else
						{
							// First always finds a match here, because Contains has just reported
							// one with the same comparer.
							local.AllocNum = pending.Where(x => VariableNameTypeIndexEqualityComparer.Default.Equals(x, local)).First().AllocNum;
						}
						// Every entry, new or repeated, goes to pending, so each range is tracked
						// on its own.
						pending.Add(local);
                    }
                }
            }
            else
            {
                // Without a variable table, only the slot count from MaxLocal is printed and
                // operands keep their plain form.
                retVal.AppendFormat(".locals {0}", code.MaxLocal).AppendLine();
            }

            retVal.AppendLine();

            foreach (var exc in code.ExceptionTable)
            {
                // A null Class marks a handler that catches everything, which is printed as
                // finally.
                if (exc.Class != null)
                {
                    // Prints the covered start and end PCs, the caught class as rendered by
                    // Explain, and the handler PC.
                    retVal.AppendFormat(".exc {0} till {1} type {2} handle {3}", exc.StartPC, exc.EndPC, exc.Class.Explain(), exc.HandlerPC).AppendLine();
                }
                else
                {
                    retVal.AppendFormat(".exc {0} till {1} finally {2}", exc.StartPC, exc.EndPC, exc.HandlerPC).AppendLine();
                }
            }

            retVal.AppendLine();

            foreach (var inst in code.Code)
            {
                // Labels are gathered into a prefix with an empty separator before the first one.
                // Labels BC_0005 and L1 give "BC_0005: ", a newline, then "L1: " followed by the
                // instruction text.
                var opcodePrefix = new StringBuilder();
                string opcodePrefixSep = "";

				newActives.Clear();
				newInactives.Clear();

				foreach (var l in inst.Labels)
                {
                    opcodePrefix.Append(opcodePrefixSep).Append(l).Append(": ");
                    opcodePrefixSep = Environment.NewLine;

					// A pending entry becomes live at the instruction carrying its start label. A
					// live entry whose end label is on this instruction leaves scope here, so the
					// instruction at EndPC no longer sees the variable.
					newActives.AddRange(pending.Where(v => v.StartPC.Label == l && !inst.Labels.Contains(v.EndPC.Label)));
					newInactives.AddRange(currents.Where(v => v.EndPC.Label == l));
                }

				// Lists are updated only after all labels on the instruction are scanned. A range
				// that starts and ends at the same instruction is empty, so it is never activated.
				pending.RemoveAll(i => newActives.Contains(i));
				currents.RemoveAll(i => newInactives.Contains(i));

				// Ended entries go back to pending instead of being dropped, so they remain
				// candidates if an instruction later carries their start label.
				pending.AddRange(newInactives);
                currents.AddRange(newActives);

                // Only load and store instructions get names, and only when a variable table
                // exists.
                if (locals != null && inst is LoadStoreInstruction)
                {
                    var inst_ = (LoadStoreInstruction)inst;
                    // Takes the first in-scope entry for this slot; if several are in scope, the
                    // earliest added wins. The line is then the opcode followed by name$number,
                    // such as i$0.
                    var currentLocal = currents.Where(i => i.VariableIndex == inst_.VariableIndex).FirstOrDefault();

                    if (currentLocal != null)
                        retVal.Append(opcodePrefix.ToString()).AppendFormat("{0} {1}${2}", inst_.OpCode, currentLocal.Name.Content, currentLocal.AllocNum).AppendLine();
                    else
                        retVal.Append(opcodePrefix.ToString()).AppendFormat("{0}", inst).AppendLine();
                }
                else
                {
                    retVal.Append(opcodePrefix.ToString()).AppendFormat("{0}", inst).AppendLine();
                }
            }

            return retVal.ToString();
        }
    }
}
