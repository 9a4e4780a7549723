/*
 * Reads a Java class file from a stream into an editable model, field by field in the order the
 * class-file layout sets, and Emit writes the model back in that same order. The constant pool is
 * read first because every later field is an index into it. Each constant the class itself uses
 * (this class, superclass, interfaces) gets AddReference(this), and through IReferencer the class
 * lists those constants and lets them be swapped for replacements. The setters only accept Class
 * constants from this file's own pool.
 */
using JavaBytecodeEditor.ClassFileNS.Constants;
using Microsoft.Collections.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace JavaBytecodeEditor.ClassFileNS {
   public class ClassFile : IReferencer {
      private readonly HashSet<Class> _Interfaces = new HashSet<Class>();
      private Class _ThisClass = null;
      private Class _SuperClass = null;
      private bool superIsNull = false;

      /// <summary>
      /// The reader is opened with leaveOpen true, so the caller's stream stays open afterwards.
      /// ignoreAttr is handed on to every Field, Method and class attribute parse.
      /// </summary>
      public ClassFile(Stream input, bool ignoreAttr) {
         using (BinaryReader reader = new BinaryReader(input, Encoding.UTF8, true)) {
            if (Helpers.ReadU32BE(reader) != 0xCAFEBABE) throw new InvalidDataException("Wrong magic");
            this.VersionMinor = Helpers.ReadU16BE(reader);
            this.VersionMajor = Helpers.ReadU16BE(reader);
            this.Constants = new ConstantPool(this, reader);
            this.Access = (ClassAccess)Helpers.ReadU16BE(reader);
            // The (Class) cast throws InvalidCastException if the index names a constant of
            // another kind.
            this._ThisClass = (Class)this.Constants[Helpers.ReadU16BE(reader)];
            _ThisClass.AddReference(this);
            // java/lang/Object and module descriptors (super_class 0) have no superclass, so their
            // super_class slot is read and dropped, and superIsNull marks the null as intended and
            // not as uninitialized.
            var superIndex = Helpers.ReadU16BE(reader);
            // For java/lang/Object the index is dropped even when it is nonzero.
            if (_ThisClass.Name.Content == "java/lang/Object" || superIndex == 0) {
               _SuperClass = null;
               superIsNull = true;
            } else {
               _SuperClass = (Class)this.Constants[superIndex];
               _SuperClass.AddReference(this);
            }
            var interfaces = Helpers.ReadU16BE(reader);
            for (int i = 0; i < interfaces; i++) {
               var id = Helpers.ReadU16BE(reader);
               // _Interfaces is a set, so an entry equal to one already held is not added again,
               // yet AddReference still runs for it.
               _Interfaces.Add((Class)(this.Constants[id]));
               this.Constants[id].AddReference(this);
            }
            var fields = Helpers.ReadU16BE(reader);
            // Presetting Capacity to the declared count avoids regrowing the list while it is
            // filled.
            Fields.Capacity = fields;
            for (int i = 0; i < fields; i++) {
               Fields.Add(new Field(this, reader, ignoreAttr));
            }
            var methods = Helpers.ReadU16BE(reader);
            Methods.Capacity = methods;
            for (int i = 0; i < methods; i++) {
               Methods.Add(new Method(this, reader, ignoreAttr));
            }
            var attributes = Helpers.ReadU16BE(reader);
            for (int i = 0; i < attributes; i++) {
               var cattr = JAttribute.ParseAttribute(this, reader, this, ignoreAttr);
               // Attributes are keyed by their name constant's text, and the multi-value
               // dictionary keeps several attributes that share one name.
               this.Attributes.Add(cattr.Name.Content, cattr);
            }
         }
      }

      /// <summary>
      /// Constants are written by their Number, so these numbers must match the pool layout that
      /// Constants.Emit writes just before them. Each checked cast throws OverflowException past
      /// 65535 entries. Interfaces come out in set enumeration order, which need not match the
      /// order they were read in.
      /// </summary>
      public byte[] Emit() {
         using (var outS = new MemoryStream()) {
            using (var writer = new BinaryWriter(outS, Encoding.UTF8, true)) {
               Helpers.WriteBE(writer, 0xCAFEBABE);
               Helpers.WriteBE(writer, this.VersionMinor);
               Helpers.WriteBE(writer, this.VersionMajor);
               writer.Write(this.Constants.Emit());

               Helpers.WriteBE(writer, (ushort)this.Access);
               Helpers.WriteBE(writer, this.ThisClass.Number);
               // 0 in the super_class slot marks the absence of a superclass, mirroring how the
               // constructor reads it.
               if (this.SuperClass != null) Helpers.WriteBE(writer, this.SuperClass.Number);
               else Helpers.WriteBE(writer, (ushort)0);

               Helpers.WriteBE(writer, checked((ushort)this.Interfaces.Count));
               foreach (Class intf in this.Interfaces) {
                  Helpers.WriteBE(writer, intf.Number);
               }

               Helpers.WriteBE(writer, checked((ushort)this.Fields.Count));
               foreach (var field in this.Fields) {
                  writer.Write(field.Emit());
               }

               Helpers.WriteBE(writer, checked((ushort)this.Methods.Count));
               foreach (var method in this.Methods) {
                  writer.Write(method.Emit());
               }

               // The count written here is the number of attributes under all names, not the
               // number of names.
               Helpers.WriteBE(writer, checked((ushort)this.Attributes.Values.Sum(v => v.Count)));
               foreach (var attrL in this.Attributes.Values) {
                  foreach (var attr in attrL) {
                     Helpers.WriteBE(writer, attr.Name.Number);
                     byte[] rawAttr = attr.Emit();
                     // Each attribute is written as name index, then the length of its emitted
                     // body, then the body.
                     Helpers.WriteBE(writer, rawAttr.Length);
                     writer.Write(rawAttr);
                  }
               }
            }
            return outS.ToArray();
         }
      }
      public void PopulateReference() {
         // Always throws, whatever the class's state.
         throw new InvalidOperationException();
      }

      public string FormatUser() {
         return "Class: " + this.ThisClass.Explain();
      }

      IEnumerable<Constant> IReferencer.GetReferences() {
         // _SuperClass is yielded even when it is null.
         yield return this._ThisClass;
         yield return this._SuperClass;
         foreach (var @interface in this.Interfaces) {
            yield return @interface;
         }
      }

      void IReferencer.RedirectReference(Constant orig, Constant current) {
         // The checks are independent, so a constant used both as this class and as superclass is
         // replaced in both places. The setters run their pool check on current and add this class
         // as a referencer of it.
         if (object.ReferenceEquals(orig, this.ThisClass)) {
            this.ThisClass = (Class)current;
         }
         if (object.ReferenceEquals(orig, this.SuperClass)) {
            this.SuperClass = (Class)current;
         }
         // A matching interface is removed and current is added through AddInterface, which also
         // checks its pool.
         if (this._Interfaces.RemoveWhere(x => object.ReferenceEquals(orig, x)) != 0) {
            this.AddInterface((Class)current);
         }
      }

      public ushort VersionMajor { get; set; }
      public ushort VersionMinor { get; set; }
      public ClassAccess Access { get; set; }

      public readonly ConstantPool Constants;
      public readonly List<Field> Fields = new List<Field>();
      public readonly List<Method> Methods = new List<Method>();
      public readonly MultiValueDictionary<string, JAttribute> Attributes = new MultiValueDictionary<string, JAttribute>();
      public bool IsInterface { get { return this.Access.HasFlag(ClassAccess.Interface); } }
      /// <summary>
      /// Each call wraps the live set, so later changes show through an earlier wrapper.
      /// </summary>
      public IReadOnlyCollection<Class> Interfaces { get { return new ReadOnlyWrapper<Class>(_Interfaces); } }

      public void AddInterface(Class intf) {
         if (intf == null) throw new ArgumentNullException("value");
         if (intf.Pool != this.Constants) throw new ArgumentException("Pool mismatch", "value");
         this._Interfaces.Add(intf);
         intf.AddReference(this);
      }

      public void RemoveInterface(Class intf) {
         // Only the set changes; AddReference has no counterpart call here.
         this._Interfaces.Remove(intf);
      }
      /// <summary>
      /// The getter throws while the field is still null; the setter adds a reference to the new
      /// constant only.
      /// </summary>
      public Class ThisClass {
         get {
            if (this._ThisClass == null) throw new InvalidOperationException("Not initialized");
            return _ThisClass;
         }
         set {
            if (value == null) throw new ArgumentNullException("value");
            if (value.Pool != this.Constants) throw new ArgumentException("Pool mismatch", "value");
            this._ThisClass = value;
            _ThisClass.AddReference(this);
         }
      }

      /// <summary>
      /// Once superIsNull is set, the setter ignores value and keeps null, so a class without a
      /// superclass can't gain one. Otherwise null is rejected.
      /// </summary>
      public Class SuperClass {
         get {
            if (!this.superIsNull && this._SuperClass == null) throw new InvalidOperationException("Not initialized");
            return _SuperClass;
         }
         set {
            if (this.superIsNull) {
               this._SuperClass = null;
            } else {
               if (value == null) throw new ArgumentNullException("value");
               if (value.Pool != this.Constants) throw new ArgumentException("Pool mismatch", "value");
               this._SuperClass = value;
               _SuperClass.AddReference(this);
            }
         }
      }
      public override string ToString() {
         // With VersionMajor 52 and VersionMinor 0 the text starts with "[52.0]"; with no
         // superclass nothing follows the colon.
         return $"[{this.VersionMajor}.{this.VersionMinor}]{this.Access} {ThisClass.Explain()} : {SuperClass?.Explain()}";
      }


   }
}
