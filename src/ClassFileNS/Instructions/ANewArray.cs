/*
 * Models an anewarray instruction bound to a Class constant from the owning code's constant pool.
 * The constructor resolves the pool index through the Class setter. That setter checks that the
 * constant belongs to the same pool and registers this instruction as a referencer. Emit writes
 * the opcode followed by the constant's number in big-endian order. RedirectReference lets the
 * pool swap in a different Class constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JavaBytecodeEditor.ClassFileNS.Instructions {
  /// <summary>
  /// Represents anewarray instruction
  /// </summary>
  public class ANewArray : Instruction {
    private Constants.Class _ref;

    /// <summary>
    /// Class Value
    /// </summary>
    /// <exception cref="System.InvalidOperationException">thrown when not initialized</exception>
    public JavaBytecodeEditor.ClassFileNS.Constants.Class Class {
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
    /// Initializes ANewArray from bytecode stream
    /// </summary>
    /// <param name="owner">code parent</param>
    /// <param name="index">index within constant pool</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="System.ArgumentException"></exception>
    /// <exception cref="System.IndexOutOfRangeException"></exception>
    public ANewArray(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ushort index)
      : base(owner, ByteCode.ANewArray) {
      // If the pool entry is not a Class constant, this cast throws InvalidCastException before
      // the setter runs.
      Class = (Constants.Class)owner.ClassFile.Constants[index];
    }

    public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch) {
      // Emits three bytes: the opcode, then the first two bytes of the constant's big-endian
      // Number.
      var t = Class.Number.ToBytesBE();
      return new byte[] { (byte)ByteCode.ANewArray, t[0], t[1] };
    }

    public override string ToString() {
      return string.Format("ANewArray {0}", Class.Explain());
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
}
