/*
 * Parses a method's Code attribute into a disassembled instruction list, an exception table and
 * nested attributes, and rebuilds the same layout on Emit. Code positions are carried as labels
 * named BC_ plus a four-digit hex offset, so exception entries survive edits to the instruction
 * list. Emit clears labels, lets ASM.Assemble fill them with the new offsets, and then resolves
 * each entry's start, end and handler through them. Nested attributes are grouped by name, with
 * this attribute as their parent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Constants;
using JavaBytecodeEditor.ClassFileNS.Disassembler;
using JavaBytecodeEditor.ClassFileNS.Assembler;
using Microsoft.Collections.Extensions;

namespace JavaBytecodeEditor.ClassFileNS.Attributes {
  public class JCode : JAttribute {
    public override Utf8 Name { get { return base.Name; }
      set {
        throw new InvalidOperationException();
      }
    }

    public readonly List<Instruction> Code;
    public readonly List<ExceptionEntry> ExceptionTable = new List<ExceptionEntry>();
    public readonly MultiValueDictionary<string, JAttribute> Attributes = new MultiValueDictionary<string, JAttribute>();
    private ushort maxStack, maxLocal;
    public ushort MaxStack { get { return maxStack; } set { maxStack = value; } }
    public ushort MaxLocal { get { return maxLocal; } set { maxLocal = value; } }
    /// <summary>
    /// Rebuilt on every Emit call, so it holds the offsets of the most recently assembled code.
    /// </summary>
    internal Dictionary<string, ushort> labels = new Dictionary<string, ushort>();
    /// <summary>
    /// Label of the offset just past the last instruction, named after the code length read, where
    /// local variable ranges and exception ranges usually end.
    /// </summary>
    private readonly string endLabel;

    #region class ExceptionEntry
    /// <summary>
    /// One row of the exception table. A null Class stands for catch type 0, which in the class
    /// file format catches every exception.
    /// </summary>
    public class ExceptionEntry : IReferencer {
      public readonly JCode Code;
      private Class _class = null;
      public JavaBytecodeEditor.ClassFileNS.Constants.Class Class {
        get { return _class; }
        set {
          if (value != null) {
            if (value.Pool!=Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
            _class = value;
            _class.AddReference(this);
          } else {
            _class = null;
          }
        }
      }

      public BranchTarget StartPC { get; set; }
      public BranchTarget EndPC { get; set; }
      public BranchTarget HandlerPC { get; set; }

      /// <summary>
      /// Offsets become labels in the same BC_ form the code uses, so offset 26 gives BC_001a.
      /// </summary>
      internal ExceptionEntry(JCode owner, ushort start, ushort end, ushort handle, ushort type) {
        Code = owner;
        StartPC = new BranchTarget(string.Format("BC_{0:x4}", start));
        EndPC = new BranchTarget(string.Format("BC_{0:x4}", end));
        HandlerPC = new BranchTarget(string.Format("BC_{0:x4}", handle));
        Class = (Class)owner.ClassFile.Constants[type];
      }

      IEnumerable<Constant> IReferencer.GetReferences() {
        if (_class != null) yield return _class;
      }

      void IReferencer.RedirectReference(Constant orig, Constant current) {
        if (object.ReferenceEquals(orig, Class)) {
          Class = (Class)current;
        }
      }

      public string FormatUser() {
        return string.Format("ExceptionHandle#{0} @ {1}", Code.ExceptionTable.IndexOf(this), Code.FormatUser());
      }

    }
    #endregion

    internal JCode(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
      : base(owner, name, directParent) {
      if (Name.Content!= "Code")
        throw new ArgumentException("name");
      if (data == null)
        throw new ArgumentNullException("data");
      MaxStack = Helpers.GetU16BE(data, 0);
      MaxLocal = Helpers.GetU16BE(data, 2);
      // Layout: max_stack at 0, max_locals at 2, code_length as a 32-bit value at 4, and code
      // bytes from 8.
      int CodeLength = Helpers.Signed(Helpers.GetU32BE(data, 4));
      byte[] codeData = new byte[CodeLength];
      Array.Copy(data, 8, codeData, 0, CodeLength);
      Code = DASM.Disassemble(this,codeData);
      endLabel = string.Format("BC_{0:x4}", CodeLength);
      // Everything after the code is positioned relative to CodeLength. With CodeLength 5 and two
      // handlers, the table count is at 13, the entries at 15 and 23, the attribute count at 31
      // and the first attribute at 33.
      ushort ExceptionTableSize = Helpers.GetU16BE(data, 8 + CodeLength);
      ExceptionTable.Capacity = ExceptionTableSize;
      // On only for the table loop, so catch type 0 can come back as a null Class; it is switched
      // off before nested attributes are parsed.
      ClassFile.Constants.ZeroIsNull = true;
      for (int i = 0; i < ExceptionTableSize; i++) {
        ExceptionTable.Add(new ExceptionEntry(this,
          Helpers.GetU16BE(data, 10 + CodeLength + i * 8),
          Helpers.GetU16BE(data, 10 + CodeLength + i * 8 + 2),
          Helpers.GetU16BE(data, 10 + CodeLength + i * 8 + 4),
          Helpers.GetU16BE(data, 10 + CodeLength + i * 8 + 6)));
      }
      ClassFile.Constants.ZeroIsNull = false;
      ushort sub_attr_count = Helpers.GetU16BE(data, 10 + CodeLength + 8 * ExceptionTableSize);
      int x = 12 + CodeLength + 8 * ExceptionTableSize;
      // The reader starts at the first nested attribute, and ParseAttribute consumes one attribute
      // per call, so the count alone drives the loop.
      using (MemoryStream ms = new MemoryStream(data, x, data.Length - x, false)) {
        using (BinaryReader reader = new BinaryReader(ms)) {
          for (int i = 0; i < sub_attr_count; i++) {
            JAttribute attrs = JAttribute.ParseAttribute(ClassFile, reader, this, false);
            Attributes.Add(attrs.Name.Content, attrs);
          }
        }
      }
    }

    public override byte[] Emit() {
      using (MemoryStream ms = new MemoryStream()) {
        ms.Write(Helpers.ToBytesBE(MaxStack), 0, 2);
        ms.Write(Helpers.ToBytesBE(MaxLocal), 0, 2);
        labels.Clear();
        // Assembling first fills labels with the new offsets, which the exception table below
        // depends on.
        byte[] c = ASM.Assemble(Code, labels);
        // No instruction starts at the end of the code, so that offset gets its label here.
        labels.Add(endLabel, checked((ushort)c.Length));
        ms.Write(Helpers.ToBytesBE(c.Length), 0, 4);
        ms.Write(c, 0, c.Length);
        ms.Write(Helpers.ToBytesBE((ushort)this.ExceptionTable.Count), 0, 2);
        foreach (var e in ExceptionTable) {
          // Each position is either a label looked up in the fresh offsets or an absolute offset
          // written as is. Any other target type cannot be encoded and throws.
          if (e.StartPC.TargetType == BranchTarget.Type.Label)
            ms.Write(Helpers.ToBytesBE(labels[e.StartPC.Label]), 0, 2);
          else if (e.StartPC.TargetType == BranchTarget.Type.Absolute)
            ms.Write(Helpers.ToBytesBE(e.StartPC.Target), 0, 2);
          else throw new InvalidDataException();
          if (e.EndPC.TargetType == BranchTarget.Type.Label)
            ms.Write(Helpers.ToBytesBE(labels[e.EndPC.Label]), 0, 2);
          else if (e.EndPC.TargetType == BranchTarget.Type.Absolute)
            ms.Write(Helpers.ToBytesBE(e.EndPC.Target), 0, 2);
          else throw new InvalidDataException();
          if (e.HandlerPC.TargetType == BranchTarget.Type.Label)
            ms.Write(Helpers.ToBytesBE(labels[e.HandlerPC.Label]), 0, 2);
          else if (e.HandlerPC.TargetType == BranchTarget.Type.Absolute)
            ms.Write(Helpers.ToBytesBE(e.HandlerPC.Target), 0, 2);
          else throw new InvalidDataException();
          if (e.Class != null) {
            ms.Write(Helpers.ToBytesBE(e.Class.Number), 0, 2);
          } else {
            ms.WriteByte(0);
            ms.WriteByte(0);
          }
        }
        // The count sums every value list, because one name may map to several attributes. Each
        // attribute is then written as a name index, a 32-bit length and its body.
        ms.Write(Helpers.ToBytesBE((ushort)this.Attributes.Values.Sum(v => v.Count)), 0, 2);
        foreach (var attr in Attributes.Values.Flatten()) {
          ms.Write(Helpers.ToBytesBE(attr.Name.Number), 0, 2);
          byte[] d = attr.Emit();
          ms.Write(Helpers.ToBytesBE(d.Length), 0, 4);
          ms.Write(d, 0, d.Length);
        }
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Exception entries implement IReferencer themselves and report their catch types, so JCode
    /// lists none of its own.
    /// </summary>
    protected override IEnumerable<Constant> GetReferences() {
      return new Constant[0];
    }

    protected override void RedirectReference(Constant orig, Constant current) {
    }
  }
}
