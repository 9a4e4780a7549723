/*
 * Defines instructions whose operands are a branch target, a class or field constant, or a
 * local-variable increment. NoConstantRefInstruction gives its subclasses an empty reference list
 * and a no-op redirect, so in this file only CheckCast and FieldOperations take part in constant
 * tracking. Those two bind a pool entry through a setter that checks pool ownership and calls
 * AddReference. Each Emit returns the instruction's complete bytes for a given code offset, and
 * BranchInstruction may also add an entry to the shared label patch dictionary.
 */
using JavaBytecodeEditor.ClassFileNS.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JavaBytecodeEditor.ClassFileNS.Instructions {
  /// <summary>
  /// Base class for all instructions without constant reference
  /// </summary>
  public abstract class NoConstantRefInstruction : Instruction {
    protected NoConstantRefInstruction(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ByteCode inst)
      : base(owner, inst) {
    }

    /// <summary>
    /// Yields nothing, so these instructions report no constants to the pool and a redirect never
    /// changes them.
    /// </summary>
    protected override IEnumerable<Constant> GetReferences() {
      yield break;
    }

    protected override void RedirectReference(Constant orig, Constant current) {
    }
  }

  /// <summary>
  /// Represents a branch instruction
  /// </summary>
  public class BranchInstruction : NoConstantRefInstruction {
    private BranchTarget target;

    /// <summary>
    /// Branch Target
    /// </summary>
    public BranchTarget Target {
      get { return target; }
      set { target = value; }
    }

    /// <summary>
    /// Branch Instruction instance
    /// </summary>
    /// <param name="owner">Code containing this</param>
    /// <param name="instruction">bytecode</param>
    /// <param name="targetOffset">actaul target offset</param>
    /// <param name="offset">position of this instruction</param>
    public BranchInstruction(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ByteCode instruction, short targetOffset, UInt16 offset)
      : base(owner, instruction) {
      // The target becomes a label named after the absolute offset in four lowercase hex digits:
      // at offset 0x0010 with targetOffset -4 it is BC_000c. A sum below zero or above 65535
      // throws OverflowException.
      Target = new BranchTarget(string.Format("BC_{0:x4}", checked((UInt16)(offset + targetOffset))));
    }

    public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch) {
      var t = Target;
      // For a label target, the patch entry is keyed by offset+1, where the two operand bytes
      // start just after the opcode. Dictionary.Add throws if two instructions use the same key.
      if (t.TargetType == BranchTarget.Type.Label) {
        labelPatch.Add(checked((ushort)(offset + 1)), new LabelPatchInfo(t.Label, offset, true));
      } else if (t.TargetType == BranchTarget.Type.Absolute) {
        // An absolute target is turned into a jump relative to this instruction's start: Target
        // 0x30 emitted at 0x20 gives Offset 0x10.
        t.Offset = checked(t.Target - offset);
      }
      // The operand bytes come from Offset as it stands, so a label target writes whatever Offset
      // currently holds.
      var o = t.Offset.UnSigned().ToBytesBE();
      return new byte[] { (byte)OpCode, o[0], o[1] };
    }

    public override string ToString() {
      return string.Format("{0} {1}", OpCode, Target);
    }
  }

  public class CheckCast : Instruction {
    private Constants.Class _ref;

    /// <summary>
    /// Class Being Casted To
    /// </summary>
    /// <exception cref="System.InvalidOperationException">thrown when not initialized</exception>
    public JavaBytecodeEditor.ClassFileNS.Constants.Class Class {
      get {
        if (_ref == null) throw new InvalidOperationException("Not initialized");
        return _ref;
      }
      // Setting a class registers this instruction with it; RedirectReference goes through this
      // setter when the pool replaces the constant.
      set {
        if (value == null) throw new ArgumentNullException("value");
        if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
        _ref = value;
        _ref.AddReference(this);
      }
    }

    /// <summary>
    /// checkcast instance
    /// </summary>
    /// <param name="owner">code containing this</param>
    /// <param name="index">index within constant pool where class reference is located</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="System.ArgumentException"></exception>
    /// <exception cref="System.IndexOutOfRangeException"></exception>
    /// <exception cref="System.NullReferenceException"></exception>
    public CheckCast(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ushort index)
      : base(owner, ByteCode.CheckCast) {
      // The pool entry must be a Class constant, or the cast throws.
      Class = (Constants.Class)owner.ClassFile.Constants[index];
    }

    public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch) {
      var t = Class.Number.ToBytesBE();
      return new byte[] { (byte)ByteCode.CheckCast, t[0], t[1] };
    }

    public override string ToString() {
      return string.Format("CheckCast {0}", Class.Explain());
    }

    protected override IEnumerable<Constant> GetReferences() {
      yield return _ref;
      yield break;
    }

    protected override void RedirectReference(Constant orig, Constant current) {
      if (object.ReferenceEquals(orig, Class))
        Class = (JavaBytecodeEditor.ClassFileNS.Constants.Class)current;
    }
  }

  /// <summary>
  /// Represesnts a field access instruction
  /// </summary>
  public class FieldOperations : Instruction {
    private Constants.FieldRef _ref;

    /// <summary>
    /// Field Value
    /// </summary>
    /// <exception cref="System.InvalidOperationException">thrown when not initialized</exception>
    public JavaBytecodeEditor.ClassFileNS.Constants.FieldRef Field {
      get {
        if (_ref == null) throw new InvalidOperationException("Not initialized");
        return _ref;
      }
      set {
        if (value == null) throw new ArgumentNullException("value");
        if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
        _ref = value;
        _ref.AddReference(this);
      }
    }

    /// <summary>
    /// Initializes a field access instruction
    /// </summary>
    /// <param name="inst">opcode</param>
    /// <param name="owner">parent's parent</param>
    /// <param name="index">index within constant pool</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="System.ArgumentException"></exception>
    /// <exception cref="System.IndexOutOfRangeException"></exception>
    public FieldOperations(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ByteCode inst, ushort index)
      : base(owner, inst) {
      // Unlike CheckCast, the opcode comes from the caller, so the same class is used for
      // whichever field opcode is passed in; the pool entry must be a FieldRef.
      Field = (Constants.FieldRef)owner.ClassFile.Constants[index];
    }

    public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch) {
      var t = Field.Number.ToBytesBE();
      // Emits the caller's opcode and the first two bytes of the field constant's big-endian
      // Number.
      return new byte[] { (byte)OpCode, t[0], t[1] };
    }

    public override string ToString() {
      return string.Format("{0} {1}", OpCode, Field.Explain());
    }

    protected override IEnumerable<Constant> GetReferences() {
      yield return _ref;
      yield break;
    }

    protected override void RedirectReference(Constant orig, Constant current) {
      // Compares by reference, so only the exact constant object held here is replaced.
      if (object.ReferenceEquals(orig, Field))
        Field = (Constants.FieldRef)current;
    }
  }

  /// <summary>
  /// Represents IInc instruction
  /// </summary>
  public class IInc : NoConstantRefInstruction {
    /// <summary>
    /// Local variable index; values above 255 force the wide encoding.
    /// </summary>
    private ushort index;
    /// <summary>
    /// Signed increment; values outside -128..127 force the wide encoding.
    /// </summary>
    private short incVal;

    public ushort Index {
      get { return index; }
      set { index = value; }
    }
    public short IncVal {
      get { return incVal; }
      set { incVal = value; }
    }

    public IInc(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ushort index, short val)
      : base(owner, ByteCode.IInc) {
      this.Index = index;
      this.IncVal = val;
    }

    public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch) {
      // The short form has one byte for the index and one signed byte for the increment; if either
      // does not fit, the six-byte wide form is used. Index 300 with increment -200 gives Wide,
      // IInc, 01 2C, FF 38.
      if (this.Index > 255 ||
         this.IncVal < sbyte.MinValue || this.IncVal > sbyte.MaxValue) {
        var tmp = this.Index.ToBytesBE();
        var tmp2 = this.IncVal.UnSigned().ToBytesBE();
        return new byte[] { (byte)ByteCode.Wide, (byte)ByteCode.IInc, tmp[0], tmp[1], tmp2[0], tmp2[1] };
      } else {
        // Index 5 with increment -1 gives IInc, 05, FF, since -1 as an sbyte is 0xFF unsigned.
        return new byte[] { (byte)ByteCode.IInc, (byte)this.Index, ((sbyte)this.IncVal).UnSigned() };
      }
    }

    public override string ToString() {
      return String.Format("IInc {0} {1}", Index, IncVal);
    }
  }
}
