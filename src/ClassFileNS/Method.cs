/*
 * Holds one method_info entry of a class file: access flags, name and descriptor as Utf8 constants
 * from the owning pool, and attributes grouped by name. The constructor reads that layout from a
 * big-endian stream, and Emit writes it back in the same order. The method registers itself with
 * its name and descriptor constants. Through IReferencer the pool can list and replace them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JavaBytecodeEditor.ClassFileNS.Constants;
using Microsoft.Collections.Extensions;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// クラスが持つメソッドを表す
    /// </summary>
    public class Method : IReferencer
    {
        public readonly ClassFile ClassFile;
        public MethodAccess Access { get; set; }
        private Utf8 _name = null;
        /// <summary>
        /// メソッドが持つ名前
        /// </summary>
        public Utf8 Name
        {
            get
            {
                if (_name == null) throw new InvalidOperationException("Not initialized");
                return _name;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Pool != this.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                _name = value;
                _name.AddReference(this);
            }
        }
        private Utf8 _type = null;
        /// <summary>
        /// メソッドがとる引数と戻り値の型情報
        /// </summary>
        public Utf8 Type
        {
            get
            {
                if (_type == null) throw new InvalidOperationException("Not initialized");
                return _type;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Pool != this.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                _type = value;
                _type.AddReference(this);
            }
        }
        /// <summary>
        /// 属性
        /// </summary>
        public readonly MultiValueDictionary<string, JAttribute> Attributes = new MultiValueDictionary<string, JAttribute>();

        internal Method(ClassFile owner, System.IO.BinaryReader rdr, bool ignoreAttr)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            if (rdr == null) throw new ArgumentNullException("rdr");
            this.ClassFile = owner;

            // Read in method_info order: access flags, name index, descriptor index, attribute
            // count, then the attributes; each count or index is u2.
            this.Access = (MethodAccess)Helpers.ReadU16BE(rdr);

            // Set through the fields rather than the setters. The casts throw InvalidCastException
            // if an index does not name a Utf8 constant.
            this._name = (Utf8)this.ClassFile.Constants[Helpers.ReadU16BE(rdr)];
            this._name.AddReference(this);
            this._type = (Utf8)this.ClassFile.Constants[Helpers.ReadU16BE(rdr)];
            this._type.AddReference(this);
            int count = Helpers.ReadU16BE(rdr);
            for (int i = 0; i < count; i++)
            {
                // Stored under the attribute's name; several attributes with the same name share
                // one key.
                JAttribute t = JAttribute.ParseAttribute(this.ClassFile, rdr, this, ignoreAttr);
                Attributes.Add(t.Name.Content, t);
            }
        }

        /// <summary>
        /// バイトコード
        /// </summary>
        /// <returns></returns>
        public byte[] Emit()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter wtr = new BinaryWriter(ms, Encoding.UTF8, true))
                {
                    Helpers.WriteBE(wtr, (ushort)this.Access);
                    Helpers.WriteBE(wtr, this.Name.Number);
                    Helpers.WriteBE(wtr, this.Type.Number);
                    // Counts attributes across all names. The checked conversion throws
                    // OverflowException above 65535.
                    Helpers.WriteBE(wtr, checked((ushort)this.Attributes.Values.Sum(v => v.Count)));
                    foreach (var attr in Helpers.Flatten(Attributes.Values))
                    {
                        // Each attribute is written as its name index, then the length of the body
                        // from attr.Emit, then that body.
                        Helpers.WriteBE(wtr, attr.Name.Number);
                        byte[] concrete = attr.Emit();
                        Helpers.WriteBE(wtr, concrete.Length);
                        wtr.Write(concrete);
                    }
                }
                // Read only after the writer is disposed, so all it wrote has been flushed;
                // leaveOpen keeps the stream usable for ToArray.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// バイナリエディター用の文字列化
        /// </summary>
        public string FormatUser()
        {
            return string.Format("Method: {0}{1}", _name.Content, _type.Content);
        }

        /// <summary>
        /// デバッグ用の文字列化
        /// </summary>
        public override string ToString()
        {
            // Prints access, then name, then descriptor.
            return string.Format("{0} {2} {1}", Access, _type, _name);
        }

        IEnumerable<Constant> IReferencer.GetReferences()
        {
            yield return _name;
            yield return _type;
        }

        void IReferencer.RedirectReference(Constant orig, Constant current)
        {
            // Both checks run, so a constant used as both name and descriptor is redirected in
            // each. The setters require current to be a Utf8 constant from the same pool.
            if (object.ReferenceEquals(orig, Name))
            {
                Name = (Utf8)current;
            }
            if (object.ReferenceEquals(orig, Type))
            {
                Type = (Utf8)current;
            }
        }
    }
}
