/*
 * Constant pool entry with tag 16 that holds a method descriptor by pointing at a Utf8 constant.
 * Reading from a class file stores only the descriptor index; PopulateReference later turns it
 * into the Utf8 object and registers this entry with it. The direct constructor requires a Utf8
 * from the same pool. Signature and every member built on it throw until resolution has happened.
 */
using System;
using System.Collections.Generic;

using System.IO;
using JavaBytecodeEditor.ClassFileNS;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class MethodType : Constant
    {
        public override byte Tag { get { return 16; } }

        // Bytecode
        ushort descriptor_index = 0;

        // Constant
        Utf8 _ref = null;

        public Utf8 Signature { get { if (_ref == null) throw new InvalidOperationException("Not fully initialized."); else return _ref; } }

        private MethodType(ConstantPool pool) : base(pool)
        {
        }

        internal MethodType(ConstantPool pool, BinaryReader rdr) : this(pool)
        {
            descriptor_index = Helpers.ReadU16BE(rdr);
        }

        internal MethodType(ConstantPool pool, Utf8 u8ref) : this(pool)
        {
            if (u8ref == null)
                throw new ArgumentNullException("u8ref");

            if (!(Pool == u8ref.Pool))
                throw new ArgumentException("Pool mismatch", "u8ref");

            _ref = u8ref;
            _ref.AddReference(this);
        }

        internal override void PopulateReference()
        {
            if (descriptor_index != 0)
            {
                // The cast throws InvalidCastException when the index points at a non-Utf8 entry.
                _ref = (Utf8)Pool[descriptor_index];
                _ref.AddReference(this);

                descriptor_index = 0;
                return;
            }

            throw new InvalidOperationException("Already initialized.");
        }

        internal override void RedirectReference(Constant orig, Constant current)
        {
            if (object.ReferenceEquals(orig, _ref))
            {
                // A replacement that is not a Utf8 throws on the cast.
                _ref = (Utf8)current;
                _ref.AddReference(this);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            else if (!(obj is MethodType))
                return false;

            return Signature == ((MethodType)obj).Signature;
        }

        public override byte[] Emit()
        {
            // Only the two-byte big-endian pool index of the descriptor is written.
            return Helpers.ToBytesBE(Pool[Signature]);
        }

        public override int GetHashCode()
        {
            return ~Signature.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("MethodType#{0} [{1}]", this.Number, _ref);
        }

        public override string Explain()
        {
            // Returns the descriptor text unchanged, e.g. "(I)V".
            return Signature.Content;
        }

        public override string Format()
        {
            return string.Format("MethodType#{0,-5} {1}", Number, Signature.Content);
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return _ref;
        }
    }
}
