/*
 * Models an invokedynamic constant pool entry: an index into the BootstrapMethods attribute table
 * plus a reference to a NameAndType constant. Entries read from a stream keep the raw NameAndType
 * pool index until PopulateReference resolves it once the whole pool exists. Entries built in code
 * take the NameAndType directly. Emit, equality, hashing and the display methods go through the
 * resolved NameAndType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class InvokeDynamic : Constant
    {
        public override byte Tag
        {
            get
            {
                // 18 is the class-file tag for CONSTANT_InvokeDynamic.
                return 18;
            }
        }

        public ushort AttrIndex { get; private set; }

        public NameAndType NameType
        {
            get
            {
                if (_nameType == null)
                    throw new InvalidOperationException("Not fully initialized.");
                return _nameType;
            }
        }

        private InvokeDynamic(ConstantPool pool)
            : base(pool)
        {

        }

        internal InvokeDynamic(ConstantPool pool, BinaryReader rdr)
            : this(pool)
        {
            AttrIndex = Helpers.ReadU16BE(rdr);
            nameType_index = Helpers.ReadU16BE(rdr);
        }

        internal InvokeDynamic(ConstantPool pool, ushort attrIndex, NameAndType nameType)
            : this(pool)
        {
            if (nameType == null)
                throw new ArgumentNullException("nameType");
            if (nameType.Pool != Pool)
                throw new ArgumentException("Pool mismatch", "nameType");
            AttrIndex = attrIndex;
            _nameType = nameType;
            _nameType.AddReference(this);
        }

        private ushort nameType_index = 0;
        private NameAndType _nameType = null;

        internal override void PopulateReference()
        {
            // A nonzero raw index means the entry is still unresolved. Zeroing it afterwards makes
            // a second call throw, as does a call on an instance built with a NameAndType.
            if (nameType_index != 0)
            {
                _nameType = (NameAndType)Pool[nameType_index];
                _nameType.AddReference(this);
                nameType_index = 0;
            }
            else
            {
                throw new InvalidOperationException("Already initialized.");
            }
        }

        internal override void RedirectReference(Constant orig, Constant current)
        {
            if (ReferenceEquals(orig, _nameType))
            {
                _nameType = (NameAndType)current;
                _nameType.AddReference(this);
            }
        }

        /// <summary>
        /// Two entries are equal when their bootstrap indices match and their NameAndType constants
        /// compare equal by value through ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            else if (!(obj is InvokeDynamic))
                return false;
            else
                return this.AttrIndex == (obj as InvokeDynamic).AttrIndex && this.NameType == (obj as InvokeDynamic).NameType;
        }

        public override byte[] Emit()
        {
            // Writes two big-endian u2 fields, the bootstrap index and then the NameAndType's
            // current pool number, four bytes in all.
            return Helpers.Concat(Helpers.ToBytesBE(AttrIndex), Helpers.ToBytesBE(Pool[NameType]));
        }

        public override int GetHashCode()
        {
            // Shift binds tighter than XOR, so AttrIndex 3 gives 768, which is then XORed with the
            // NameAndType hash.
            return AttrIndex << 8 ^ NameType.GetHashCode();
        }

        public override string ToString()
        {
            // Uses the field rather than NameType so it can print before resolution.
            return string.Format("InvokeDynamic#{0} [{2}] @ {1}", Number, AttrIndex, _nameType);
        }

        public override string Explain()
        {
            // Looks up the first attribute registered as BootstrapMethods in the owning class file
            // and explains its entry at AttrIndex. Throws if no such attribute exists or the index
            // is out of range.
            return string.Format("{0}{1} {2}", NameType.Name.Content, NameType.Type.Content, Pool.ClassFile.Attributes["BootstrapMethods"].Cast<Attributes.BootstrapMethods>().First().Table[AttrIndex].Explain());
        }

        public override string Format()
        {
            return string.Format("InvokeDynamic#{0,-5} {2} @ {1}", Number, AttrIndex, NameType.Type.Content);
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return _nameType;
        }
    }
}
