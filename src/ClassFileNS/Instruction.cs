using JavaBytecodeEditor.ClassFileNS.Attributes;
using System;
using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS {
  /// <summary>
  /// Represents an instruction within Code
  /// </summary>
  public abstract class Instruction : IReferencer {
    /// <summary>
    /// Code containing this
    /// </summary>
    public readonly Attributes.JCode Code;

    /// <summary>
    /// Opcode of the bytecode operation
    /// </summary>
    public readonly ByteCode OpCode;

    /// <summary>
    /// Labels of this instruction
    /// populated after we have information about all the instructions
    /// </summary>
    public List<string> Labels { get; private set; }

    /// <summary>
    /// Gets references of this instruction
    /// </summary>
    /// <returns>references of this instruction</returns>
    protected abstract IEnumerable<Constant> GetReferences();

    /// <summary>
    /// The explicit interface implementation passes calls to the protected abstract member, so
    /// subclasses supply the behavior but outside callers need the interface.
    /// </summary>
    IEnumerable<Constant> IReferencer.GetReferences() {
      return GetReferences();
    }

    /// <summary>
    /// Replace a reference called orig to current
    /// </summary>
    /// <param name="orig">original reference</param>
    /// <param name="current">current reference</param>
    protected abstract void RedirectReference(Constant orig, Constant current);

    void IReferencer.RedirectReference(Constant orig, Constant current) {
      RedirectReference(orig, current);
    }

    /// <summary>
    /// Emits the instruction
    /// </summary>
    /// <param name="offset">position of this instruction</param>
    /// <param name="labelPatch">label patch dictionary, which needs to be populated</param>
    /// <returns>encoded bytecode</returns>
    public abstract byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch);

    /// <summary>
    /// Initializes a bytecode instruction
    /// </summary>
    /// <param name="owner">parent's parent code</param>
    /// <param name="instruction">opcode</param>
    /// <exception cref="System.ArgumentNullException"></exception>
    /// <exception cref="System.ArgumentException" ></exception>
    protected Instruction(JavaBytecodeEditor.ClassFileNS.Attributes.JCode owner, ByteCode instruction) {
      if (owner == null) throw new ArgumentNullException("owner");
      // Rejects byte values that are not members of ByteCode, so OpCode always names a known
      // opcode.
      if (!Enum.IsDefined(typeof(ByteCode), instruction)) throw new ArgumentException(String.Format("Unknown opcode {0}", instruction), "instruction");

      Code = owner;
      OpCode = instruction;
      // Starts empty; labels are added later, once all instructions are known.
      Labels = new List<string>();
    }

    /// <summary>
    /// Populates references
    /// </summary>
    public virtual void PopulateReference() {
    }

    /// <summary>
    /// Generates string with relevant information.
    /// useful for display.
    /// </summary>
    /// <returns>formatted string</returns>
    public string FormatUser() {
      // The instruction's own ToString comes first, then where it lives in the code, for display.
      return string.Format("{0} @ {1}", this, Code.FormatUser());
    }
  }
}
