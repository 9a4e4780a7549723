/*
 * Models the EnclosingMethod attribute as a class constant plus an optional name-and-type constant
 * from the owning class file's pool, both read and written as two big-endian 16-bit indexes. Each
 * setter rejects constants from another pool and registers this attribute as a referencer of the
 * new constant. RedirectReference uses those same setters to swap either constant when it is
 * replaced.
 */
using System;
using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS.Attributes {
  using Constants;
  public class EnclosingMethod : JAttribute {
    /// <summary>
    /// The attribute name is fixed once constructed; setting it throws.
    /// </summary>
    public override Utf8 Name
    {
      get { return base.Name; }
      set
      {
        throw new InvalidOperationException();
      }
    }
    private NameAndType _nameType;
    public NameAndType NameType {
      get { return _nameType; }
      set {
        if (value != null) {
          if (value.Pool != ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
          _nameType = value;
          _nameType.AddReference(this);
        } else {
          _nameType = null;
        }
      }
    }
    private Class _class;
    public Class Class {
      get { if (_class == null) throw new InvalidOperationException("Not initialized."); return _class; }
      set {
        if (value == null) throw new ArgumentNullException("value");
        if (value.Pool != ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
        _class = value;
        _class.AddReference(this);
      }
    }

    internal EnclosingMethod(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
      : base(owner, name, directParent) {
      if (Name.Content!= "EnclosingMethod")
        throw new ArgumentException("name");
      if (data == null)
        throw new ArgumentNullException("data");
      // The class index sits at bytes 0-1 and the method index at bytes 2-3. ZeroIsNull is
      // switched on only around the second lookup, so a zero method index can yield no NameType.
      Class = (Class)this.ClassFile.Constants[Helpers.GetU16BE(data, 0)];
      this.ClassFile.Constants.ZeroIsNull = true;
      NameType = (NameAndType)this.ClassFile.Constants[Helpers.GetU16BE(data, 2)];
      this.ClassFile.Constants.ZeroIsNull = false;
    }

    public override byte[] Emit() {
      var d = new byte[4];
      Helpers.PutBE(d, 0, Class.Number);
      // A missing NameType is written as index 0, matching how the constructor reads it.
      Helpers.PutBE(d, 2, NameType == null ? (ushort)0 : NameType.Number);
      return d;
    }

    protected override IEnumerable<Constant> GetReferences() {
      yield return _class;
      if (_nameType != null) yield return _nameType;
    }

    protected override void RedirectReference(Constant orig, Constant current) {
      if (object.ReferenceEquals(orig, Class)) {
        Class = (Class)current;
      }
      if (object.ReferenceEquals(orig, NameType)) {
        NameType = (NameAndType)current;
      }
    }
  }
}
