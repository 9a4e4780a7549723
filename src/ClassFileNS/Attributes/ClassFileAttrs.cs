/*
 * Four class-file attribute types are turned from a raw byte payload into editable objects, and
 * Emit writes them back in the same layout. Each payload starts with a big-endian u16 count
 * followed by fixed-size records of u16 fields, which are either constant-pool indices or plain
 * numbers. When emitting, each constant's current Number is written, so constants may be
 * renumbered between load and emit. Attributes that hold pool constants register with AddReference
 * and answer GetReferences and RedirectReference, so the pool can swap one constant for another.
 * InnerClasses leaves that work to its Info records, and an unrecognised attribute keeps its bytes
 * unchanged.
 */
using JavaBytecodeEditor.ClassFileNS.Constants;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace JavaBytecodeEditor.ClassFileNS.Attributes
{
    /// <summary>
    /// Holds one 8-byte record per inner class, stored as editable Info objects.
    /// </summary>
    public class InnerClasses : JAttribute
    {
        /// <summary>
        /// Each record is its own IReferencer, so pool constants point at the record rather than at
        /// the attribute. parent must be assigned before any setter runs, because the setters read
        /// parent.ClassFile.Constants.
        /// </summary>
        public class Info : IReferencer
        {
            internal InnerClasses parent;

            private Class _thisClass;
            public Class ThisClass
            {
                get
                {
                    // ThisClass is mandatory, so reading it before it has been assigned throws
                    // rather than returning null.
                    if (_thisClass == null) throw new InvalidOperationException("Not initialized.");
                    return _thisClass;
                }
                set
                {
                    if (value == null) throw new ArgumentNullException("value");
                    // The constant must come from this class file's own pool, otherwise its Number
                    // would be meaningless when Emit writes it.
                    if (value.Pool != parent.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                    _thisClass = value; _thisClass.AddReference(this);
                }
            }

            private Class _outerClass;
            public Class OuterClass
            {
                get { return _outerClass; }
                set
                {
                    // Null is accepted here and is emitted as index 0.
                    if (value != null)
                    {
                        if (value.Pool != parent.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                        _outerClass = value; _outerClass.AddReference(this);
                    }
                    else { _outerClass = null; }
                }
            }

            private Utf8 _thisName;
            public Utf8 ThisName
            {
                get { return _thisName; }
                set
                {
                    if (value != null)
                    {
                        if (value.Pool != parent.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                        _thisName = value; _thisName.AddReference(this);
                    }
                    else { _thisName = null; }
                }
            }

            private InnerClassAccess _access;
            public InnerClassAccess Access { get { return _access; } set { _access = value; } }

            public string FormatUser()
            {
                return parent.FormatUser();
            }

            /// <summary>
            /// Each field is compared by identity with the replaced constant. Assigning through the
            /// setters repeats the pool check and registers this record on the replacement. The
            /// casts throw if the replacement is a different kind of constant.
            /// </summary>
            void IReferencer.RedirectReference(Constant orig, Constant current)
            {
                if (object.ReferenceEquals(orig, this.ThisClass)) { this.ThisClass = (Class)current; }
                if (object.ReferenceEquals(orig, this.OuterClass)) { this.OuterClass = (Class)current; }
                if (object.ReferenceEquals(orig, this.ThisName)) { this.ThisName = (Utf8)current; }
            }

            System.Collections.Generic.IEnumerable<Constant> IReferencer.GetReferences()
            {
                // ThisClass is always reported, while the optional outer class and name are
                // reported only when set.
                yield return _thisClass;
                if (_outerClass != null)
                    yield return _outerClass;
                if (_thisName != null)
                    yield return _thisName;
            }
        }

        /// <summary>
        /// The flags combine bitwise and are cast straight from the stored u16, so bits not named
        /// here still survive a load and emit.
        /// </summary>
        [Flags]
        public enum InnerClassAccess : ushort
        {
            Public = 0x0001,
            Private = 0x0002,
            Protected = 0x0004,
            Static = 0x0008,
            Final = 0x0010,
            Interface = 0x0200,
            Abstract = 0x0400,
            Synthetic = 0x1000,
            Annotation = 0x2000,
            Enum = 0x4000
        }

        private List<Info> _classes;
        public List<Info> Classes { get { return _classes; } private set { _classes = value; } }

        /// <summary>
        /// Renaming is refused because the constructor accepted this type only for the name
        /// "InnerClasses".
        /// </summary>
        public override Utf8 Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The payload is a u16 count followed by count records of four u16 fields: inner class
        /// index, outer class index, name index and access flags. For example, a count of 2 means 2
        /// + 2*8 = 18 bytes.
        /// </summary>
        internal InnerClasses(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent) : base(owner, name, directParent)
        {
            if (Name.Content != "InnerClasses") throw new ArgumentException("name");
            if (data == null) throw new ArgumentNullException("data");
            ushort count = Helpers.GetU16BE(data, 0);
            Classes = new List<Info>(count);
            // Zero indices are treated as null only while the records are read, which lets an
            // absent outer class or name come back as null. The flag is switched off again after
            // the loop.
            this.ClassFile.Constants.ZeroIsNull = true;
            for (int i = 0; i < count; i++)
            {
                // parent is set first because all three setters below dereference it.
                var info = new Info();
                info.parent = this;
                // The cast throws InvalidCastException if the index points at a constant that is
                // not a Class.
                info.ThisClass = (Class)ClassFile.Constants[Helpers.GetU16BE(data, 2 + i * 8 + 0)];
                info.OuterClass = (Class)ClassFile.Constants[Helpers.GetU16BE(data, 2 + i * 8 + 2)];
                info.ThisName = (Utf8)ClassFile.Constants[Helpers.GetU16BE(data, 2 + i * 8 + 4)];
                info.Access = (InnerClassAccess)Helpers.GetU16BE(data, 2 + i * 8 + 6);
                Classes.Add(info);
            }
            this.ClassFile.Constants.ZeroIsNull = false;
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            // nothing, since we have member refs as directParent
            yield break;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // nothing, since we have member refs as directParent
        }

        public override byte[] Emit()
        {
            // Two bytes for the count plus 8 per record, so 3 records give 26 bytes.
            byte[] retData = new byte[2 + Classes.Count * 8];
            Helpers.PutBE(retData, 0, (UInt16)Classes.Count);
            UInt16 i = 0;
            foreach (var inner in Classes)
            {
                Helpers.PutBE(retData, 2 + i * 8, inner.ThisClass.Number);
                // A missing outer class or name is written as 0, mirroring how the constructor
                // read it.
                Helpers.PutBE(retData, 2 + i * 8 + 2, inner.OuterClass == null ? (ushort)0 : inner.OuterClass.Number);
                Helpers.PutBE(retData, 2 + i * 8 + 4, inner.ThisName == null ? (ushort)0 : inner.ThisName.Number);
                Helpers.PutBE(retData, 2 + i * 8 + 6, (ushort)inner.Access);
                i++;
            }
            Debug.Assert(i * 8 + 2 == retData.Length);
            return retData;
        }
    }

    /// <summary>
    /// Holds the Class constants listed in an Exceptions attribute and exposes them as a directly
    /// editable collection. The backing HashSet collapses duplicates, and Emit writes entries in
    /// the set's enumeration order.
    /// </summary>
    public class JExceptions : JAttribute, INonCriticalAttr, ICollection<Class>
    {
        private readonly HashSet<Class> exceptions = new HashSet<Class>();

        public override Utf8 Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The reference is registered on every call, even when the class was already in the set.
        /// </summary>
        public void Add(Class c)
        {
            exceptions.Add(c);
            c.AddReference(this);
        }

        public int Count
        {
            get { return exceptions.Count; }
        }

        public IEnumerator<Class> GetEnumerator()
        {
            return ((IEnumerable<Class>)exceptions).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)exceptions).GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Class c)
        {
            return exceptions.Remove(c);
        }

        public bool Contains(Class c)
        {
            return exceptions.Contains(c);
        }

        public void CopyTo(Class[] target, int off)
        {
            exceptions.CopyTo(target, off);
        }

        public void Clear()
        {
            exceptions.Clear();
        }

        /// <summary>
        /// The payload is a u16 count followed by count u16 class indices. For example, a count of
        /// 3 means 8 bytes. A repeated index yields a single entry, so a later Emit can be shorter
        /// than the input.
        /// </summary>
        internal JExceptions(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, directParent)
        {
            if (Name.Content != "Exceptions") throw new ArgumentException("name");
            if (data == null) throw new ArgumentNullException("data");
            UInt16 count = Helpers.GetU16BE(data, 0);
            for (int i = 0; i < count; i++)
            {
                UInt16 index = Helpers.GetU16BE(data, 2 + i * 2);
                exceptions.Add((Class)ClassFile.Constants[index]);
                ClassFile.Constants[index].AddReference(this);
            }
        }

        public override byte[] Emit()
        {
            byte[] retData = new byte[2 + exceptions.Count * 2];
            Helpers.PutBE(retData, 0, (UInt16)exceptions.Count);
            // i starts at 1 because offset i*2 must skip the 2-byte count, so the first index
            // lands at byte 2. After the loop i is count+1, which makes i*2 equal the array
            // length.
            UInt16 i = 1;
            foreach (var exception in exceptions)
            {
                Helpers.PutBE(retData, i * 2, exception.Number);
                i++;
            }
            Debug.Assert(i * 2 == retData.Length);
            return retData;
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            // The live set is returned, not a snapshot.
            return exceptions;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // Entries are matched by identity. The replacement is added through Add only when
            // something was actually removed, so it is registered as a referrer at that point.
            if (exceptions.RemoveWhere(x => object.ReferenceEquals(orig, x)) != 0)
            {
                Add((Class)current);
            }
        }
    }

    /// <summary>
    /// Used for attributes with no dedicated type: the name is not checked, no constants are
    /// tracked, and the payload is carried unchanged.
    /// </summary>
    public class JUnknownAttribute : JAttribute
    {
        private byte[] _data;
        public byte[] Data { get { return _data; } set { _data = value; } }

        public override string DisplayName
        {
            get
            {
                return "? [" + base.DisplayName + "]";
            }
        }

        internal JUnknownAttribute(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, directParent)
        {
            if (data == null) throw new ArgumentNullException("data");
            Data = data;
        }

        public override byte[] Emit()
        {
            // The same array held in Data is returned, so writing to the result changes this
            // attribute.
            return Data;
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // no constants referenced
        }
    }

    /// <summary>
    /// Maps bytecode positions to source line numbers and references no pool constants.
    /// </summary>
    public class LineNumberTable : JAttribute, IDebugInfoAttr, INonCriticalAttr
    {
        /// <summary>
        /// This is a value type, so changing an entry obtained from Table only takes effect once it
        /// is stored back into the list.
        /// </summary>
        public struct Info
        {
            private BranchTarget _pc;
            public BranchTarget PC { get { return _pc; } set { _pc = value; } }

            private UInt16 _line;
            public UInt16 Line { get { return _line; } set { _line = value; } }
        }

        private List<Info> _table;

        public override Utf8 Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // nothing by design
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }

        public List<Info> Table { get { return _table; } private set { _table = value; } }

        internal LineNumberTable(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, directParent)
        {
            if (Name.Content != "LineNumberTable") throw new ArgumentException("name");
            if (data == null) throw new ArgumentNullException("data");
            UInt16 count = Helpers.GetU16BE(data, 0);
            Table = new List<Info>(count);
            for (int i = 0; i < count; i++)
            {
                var info = new Info();
                // Each pc becomes a label named "BC_" plus four lowercase hex digits, so pc 26
                // becomes "BC_001a". Emit later resolves that label through the owning code
                // attribute's label map.
                info.PC = new BranchTarget(string.Format("BC_{0:x4}", Helpers.GetU16BE(data, 2 + i * 4)));
                info.Line = Helpers.GetU16BE(data, 2 + i * 4 + 2);
                Table.Add(info);
            }
        }

        public override byte[] Emit()
        {
            // Two bytes for the count plus 4 per entry (pc and line).
            byte[] retData = new byte[2 + Table.Count * 4];
            Helpers.PutBE(retData, 0, (UInt16)Table.Count);
            UInt16 i = 0;
            BranchTarget target;
            foreach (var spot in Table)
            {
                target = spot.PC;
                // Label targets are resolved through the labels of the JCode this attribute
                // belongs to, so Referencer must be a JCode. Absolute targets are written as they
                // are, and any other kind throws InvalidDataException.
                if (target.TargetType == BranchTarget.Type.Label)
                {
                    target.Target = (Referencer as JCode).labels[target.Label];
                }
                else if (target.TargetType != BranchTarget.Type.Absolute)
                {
                    throw new InvalidDataException();
                }
                Helpers.PutBE(retData, 2 + i * 4, target.Target);
                Helpers.PutBE(retData, 2 + i * 4 + 2, spot.Line);
                i++;
            }
            // Confirms that every entry was written and the buffer is exactly filled.
            Debug.Assert(i * 4 + 2 == retData.Length);
            return retData;
        }
    }
}
