/*
 * Constant pool entry with tag 15 that pairs a handle kind with a reference to another pool
 * constant. An entry read from a class file keeps only the raw index until PopulateReference
 * resolves it against the pool, while the other constructor links a constant from the same pool at
 * once. Linking registers this entry with the target through AddReference, and RedirectReference
 * repeats that when the target is replaced. Reference, Equals, GetHashCode, Emit, Explain and
 * Format all throw until the reference is resolved; ToString does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using JavaBytecodeEditor.ClassFileNS;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class MethodHandle : Constant
    {
        public override byte Tag { get { return 15; } }

        // Bytecode
        ushort ref_index = 0;

        // Constant
        Constant _ref = null;

        public HandleType Type { get; private set; }

        public Constant Reference { get { if (_ref == null) throw new InvalidOperationException("Not fully initialized."); else return _ref; } }

        private MethodHandle(ConstantPool pool) : base(pool)
        {
        }

        internal MethodHandle(ConstantPool pool, BinaryReader rdr) : this(pool)
        {
            // The kind byte is read before the two-byte big-endian index, matching the order Emit
            // writes back.
            this.Type = (HandleType)rdr.ReadByte();
            ref_index = Helpers.ReadU16BE(rdr);
        }

        internal MethodHandle(ConstantPool pool, HandleType ht, Constant reference) : this(pool)
        {
            this.Type = ht;

            if (reference == null)
                throw new ArgumentNullException("reference");

            // Entries of another pool are rejected because Emit writes an index into this entry's
            // own pool.
            if (!(Pool == reference.Pool))
                throw new ArgumentException("Pool mismatch", "reference");

            _ref = reference;
            _ref.AddReference(this);
        }

        internal override void PopulateReference()
        {
            // A nonzero index means resolution is still pending; it is cleared afterwards, so a
            // second call, or an entry read with index 0, reaches the throw below.
            if (ref_index != 0)
            {
                _ref = Pool[ref_index];
                _ref.AddReference(this);

                ref_index = 0;
                return;
            }

            throw new InvalidOperationException("Already initialized.");
        }

        internal override void RedirectReference(Constant orig, Constant current)
        {
            // Only the exact object being replaced is swapped; other constants leave this entry
            // alone.
            if (object.ReferenceEquals(orig, _ref))
            {
                _ref = current;
                _ref.AddReference(this);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            else if (!(obj is MethodHandle))
                return false;

            // Kind and reference are both compared, so handles that differ just in Type stay apart.
            return Type == ((MethodHandle)obj).Type && Reference == ((MethodHandle)obj).Reference;
        }

        public override byte[] Emit()
        {
            IEnumerable<byte> bytes = new byte[] { (byte)Type };

            // The kind byte is followed by the current pool index of the referenced constant,
            // looked up now so it reflects any renumbering.
            bytes = bytes.Concat(Helpers.ToBytesBE(Pool[Reference]));

            return bytes.ToArray();
        }

        public override int GetHashCode()
        {
            return ~Reference.GetHashCode() ^ (int)Type;
        }

        public override string ToString()
        {
            // Uses the raw field so it can be printed before resolution.
            return string.Format("MethodHandle#{0} {1} [{2}]", this.Number, Type, _ref);
        }

        public override string Explain()
        {
            return string.Format("{0}|{1}", Type, Reference.Explain());
        }

        public override string Format()
        {
            return string.Format("MethodHandle#{0,-5} {1} {2}", Number, Type, Reference);
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return _ref;
        }
    }
}
