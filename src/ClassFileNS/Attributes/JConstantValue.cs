/*
 * Models the ConstantValue attribute: a single big-endian 16-bit index to a long, float, double,
 * int or string constant in the owning pool.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Attributes {
  public class JConstantValue : JAttribute {
    public override Utf8 Name { get { return base.Name; }
      set {
        throw new InvalidOperationException();
      }
    }
    private Constant _value;

    public Constant Value {
      get { if (_value == null) throw new InvalidOperationException("Not initialized."); return _value; }
      set {
        if (value == null) throw new ArgumentNullException("value");
        if (value.Pool!=this.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
        // Only these five constant kinds are accepted. Anything else throws, and this also applies
        // during redirection.
        if (value is Long || value is Float || value is JavaBytecodeEditor.ClassFileNS.Constants.Double || value is Integer || value is JavaBytecodeEditor.ClassFileNS.Constants.String) {
          _value = value;
          _value.AddReference(this);
        } else {
          throw new ArgumentException("Invalid constant type", "value");
        }
      }
    }
    
    internal JConstantValue(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
      : base(owner, name, directParent) {
      if (Name.Content != "ConstantValue")
        throw new ArgumentException("name");
      if (data == null)
        throw new ArgumentNullException("data");
      // Assigns the field rather than Value, then registers itself with the constant as the setter
      // would.
      _value = ClassFile.Constants[Helpers.GetU16BE(data, 0)];
      _value.AddReference(this);
    }

    public override byte[] Emit() {
      // Emits only the two-byte pool index of the constant.
      return Helpers.ToBytesBE(Value.Number);
    }

    protected override IEnumerable<Constant> GetReferences() {
      yield return _value;
    }

    protected override void RedirectReference(Constant orig, Constant current) {
      if (object.ReferenceEquals(orig, Value)) {
        // Goes through the setter, so the replacement must come from the same pool and be one of
        // the allowed kinds.
        Value = current;
      }
    }
  }
}
