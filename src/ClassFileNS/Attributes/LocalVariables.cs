/*
 * Parses and re-emits the body of a local-variable debug attribute: a big-endian u16 entry count,
 * then 10-byte entries, each holding a start offset, a length, two constant-pool indices and a
 * slot number. The constructor turns each entry into an Info. In an Info the offsets become
 * label-form BranchTargets, and the indices become Utf8 constants that register that Info as a
 * referencer. Emit reverses the process and resolves labels through the owning JCode's label map,
 * so that map must hold every label the entries use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Attributes
{
    public class LocalVariableTable : JAttribute
    {

        /// <summary>
        /// One table entry. It registers itself with the constants it points at, so pool rewrites
        /// reach it through the IReferencer members below.
        /// </summary>
        public class Info : IReferencer
        {
            /// <summary>
            /// The constructor sets this before Name or Descriptor is assigned, because their
            /// setters read the class file's pool through it.
            /// </summary>
            internal LocalVariableTable parent;
            private Utf8 _name;
            private Utf8 _desc;

            public Utf8 Name
            {
                get
                {
                    if (_name == null)
                        throw new InvalidOperationException("Not initialized");
                    return _name;
                }
                set
                {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    // Only constants from this class file's pool are accepted, and each assignment
                    // registers this entry as a referencer of the new constant.
                    if (value.Pool != parent.ClassFile.Constants)
                        throw new ArgumentException("Pool mismatch", "value");
                    _name = value;
                    _name.AddReference(this);
                }
            }

            public Utf8 Descriptor
            {
                get
                {
                    if (_desc == null)
                        throw new InvalidOperationException("Not initialized");
                    return _desc;
                }
                set
                {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (value.Pool != parent.ClassFile.Constants)
                        throw new ArgumentException("Pool mismatch", "value");
                    _desc = value;
                    _desc.AddReference(this);
                }
            }

            private BranchTarget _startPC;
            private BranchTarget _endPC;
            private ushort _variableIndex;
            private int _allocNum;

            public BranchTarget StartPC { get { return _startPC; } set { _startPC = value; } }
            public BranchTarget EndPC { get { return _endPC; } set { _endPC = value; } }
            public ushort VariableIndex { get { return _variableIndex; } set { _variableIndex = value; } }

            public int AllocNum { get { return _allocNum; } set { _allocNum = value; } }

            public string FormatUser()
            {
                return parent.FormatUser();
            }

            /// <summary>
            /// Called when a pool constant is replaced. Either slot that holds the old instance
            /// switches to the new one through its setter, so the pool check and the registration
            /// run again.
            /// </summary>
            void IReferencer.RedirectReference(Constant orig, Constant current)
            {
                if (ReferenceEquals(orig, Name))
                {
                    Name = (Utf8)current;
                }
                if (ReferenceEquals(orig, Descriptor))
                {
                    Descriptor = (Utf8)current;
                }
            }

            /// <summary>
            /// Reads through the getters, so enumerating an entry whose name or descriptor is unset
            /// throws.
            /// </summary>
            IEnumerable<Constant> IReferencer.GetReferences()
            {
                yield return Name;
                yield return Descriptor;
            }
        }

        private List<Info> _table;

        /// <summary>
        /// The attribute name is fixed at construction, and assigning it always throws.
        /// </summary>
        public override Utf8 Name
        {
            get { return base.Name; }
            set { throw new InvalidOperationException(); }
        }


        protected override void RedirectReference(Constant orig, Constant current)
        {
        }

        /// <summary>
        /// Each Info reports its own constants, so the table itself lists none.
        /// </summary>
        protected override IEnumerable<Constant> GetReferences()
        {
            yield break; // Nothing!
        }

        public List<Info> Table
        {
            get { return _table; }
            private set { _table = value; }
        }

        internal LocalVariableTable(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : this(owner, name, data, directParent, "LocalVariableTable")
        {
        }
        /// <summary>
        /// The type-table subclass also uses this constructor and passes its own expected name. A
        /// name mismatch or null data throws before any parsing.
        /// </summary>
        protected LocalVariableTable(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent, string expectedName)
            : base(owner, name, directParent)
        {
            if (Name.Content != expectedName)
                throw new ArgumentException("name");
            if (data == null)
                throw new ArgumentNullException("data");

            // Entries begin at byte 2 and are 10 bytes apart, so entry i's fields sit at 2 + 10i
            // plus 0, 2, 4, 6 and 8.
            var count = Helpers.GetU16BE(data, 0);

            Table = new List<Info>(count);
            for (var i = 0; i < count; i++)
            {
                var info = new Info();

                info.parent = this;

                info.StartPC = new BranchTarget(string.Format("BC_{0:x4}", Helpers.GetU16BE(data, 2 + (i * 10))));
                // The end label is start plus length. A start of 0x0010 and a length of 0x0005
                // give StartPC "BC_0010" and EndPC "BC_0015".
                info.EndPC =
                    new BranchTarget(string.Format("BC_{0:x4}",
                        Helpers.GetU16BE(data, 2 + (i * 10)) + Helpers.GetU16BE(data, 2 + (i * 10) + 2)));
                info.Name = (Utf8) ClassFile.Constants[Helpers.GetU16BE(data, 2 + (i * 10) + 4)];
                info.Descriptor = (Utf8)ClassFile.Constants[Helpers.GetU16BE(data, 2 + (i * 10) + 6)];
                info.VariableIndex = Helpers.GetU16BE(data, 2 + (i * 10) + 8);


                Table.Add(info);
            }
        }

        /// <summary>
        /// Writes the layout the constructor reads, with the length recomputed as end minus start.
        /// </summary>
        public override byte[] Emit()
        {
            var data = new byte[(Table.Count*10) + 2];

            Helpers.PutBE(data, 0, (ushort) Table.Count);

            var offset = 0;
            foreach (var info in Table)
            {
                var pc = info.StartPC;
                var end = info.EndPC;

                // Label targets are looked up in the label map of the JCode this attribute belongs
                // to. Absolute targets are used as they are, and any other kind throws
                // InvalidDataException.
                if (pc.TargetType == BranchTarget.Type.Label)
                    pc.Target = ((JCode) Referencer).labels[pc.Label];
                else if (pc.TargetType != BranchTarget.Type.Absolute)
                    throw new InvalidDataException();
                if (end.TargetType == BranchTarget.Type.Label)
                    end.Target = ((JCode) Referencer).labels[end.Label];
                else if (end.TargetType != BranchTarget.Type.Absolute)
                    throw new InvalidDataException();

                Helpers.PutBE(data, 2 + (offset*10), pc.Target);
                Helpers.PutBE(data, 2 + (offset*10) + 2, (ushort) (end.Target - pc.Target));
                Helpers.PutBE(data, 2 + (offset*10) + 4, info.Name.Number);
                Helpers.PutBE(data, 2 + (offset*10) + 6, info.Descriptor.Number);
                Helpers.PutBE(data, 2 + (offset*10) + 8, info.VariableIndex);

                offset++;
            }

            // Each entry advanced offset once, so the buffer is filled exactly.
            Debug.Assert((offset * 10) + 2 == data.Length);

            return data;
        }
    }

    /// <summary>
    /// Uses the parent's layout and parsing unchanged and differs only in the attribute name it
    /// requires.
    /// </summary>
    public class LocalVariableTypeTable : LocalVariableTable, IDebugInfoAttr, INonCriticalAttr
    {

        internal LocalVariableTypeTable(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, data, directParent, "LocalVariableTypeTable")
        {
        }
    }
}
