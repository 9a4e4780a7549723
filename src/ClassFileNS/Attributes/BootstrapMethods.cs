/*
 * Parses and re-emits the class-level table of bootstrap methods that invokedynamic constants
 * point into by index. The constructor reads the raw attribute bytes into a list of Info entries.
 * Each entry pairs a method-handle constant with its static argument constants, all looked up in
 * the owning class file's constant pool. Emit writes the same layout back using current pool
 * numbers. Each Info registers itself as a referencer on the constants it holds, so the pool can
 * track them, and its RedirectReference swaps matching method or argument constants in place.
 */
using JavaBytecodeEditor.ClassFileNS.Constants;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace JavaBytecodeEditor.ClassFileNS.Attributes
{
    public class BootstrapMethods : JAttribute
    {
        private List<Info> _table;

        /// <summary>
        /// The attribute name is fixed to the one the constructor checks, so assigning a new name
        /// always throws.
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
        /// The attribute itself reports and redirects no constants, because every method handle and
        /// argument is tracked by its own Info entry.
        /// </summary>
        protected override void RedirectReference(Constant orig, Constant current)
        {
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }

        public List<Info> Table
        {
            get { return _table; }
            private set { _table = value; }
        }

        internal BootstrapMethods(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, directParent)
        {
            // Rejects any name other than the one ParseAttribute dispatches on, so a mismatched
            // Utf8 cannot produce this type.
            if (Name.Content != "BootstrapMethods")
                throw new ArgumentException("name");
            if (data == null)
                throw new ArgumentNullException("data");
            using (var ms = new MemoryStream(data, false))
            using (BinaryReader rdr = new BinaryReader(ms))
            {
                // Layout is a big-endian u2 entry count, then per entry a u2 pool index of the
                // method handle, a u2 argument count and that many u2 pool indices. For example,
                // bytes 00 01 00 05 00 02 00 07 00 08 give one entry with handle #5 and arguments
                // #7 and #8.
                ushort count = Helpers.ReadU16BE(rdr);
                Table = new List<Info>(count);
                for (int i = 0; i < count; ++i)
                {
                    Info info = new Info();
                    // parent must be set before Method is assigned, because the setter compares
                    // the handle's pool with parent.ClassFile.Constants.
                    info.parent = this;
                    // The cast throws InvalidCastException if the indexed constant is not a
                    // MethodHandle.
                    info.Method = (MethodHandle)ClassFile.Constants[Helpers.ReadU16BE(rdr)];
                    ushort numArgs = Helpers.ReadU16BE(rdr);
                    for (int j = 0; j < numArgs; ++j)
                    {
                        // Arguments go through Add, so each argument constant records this Info as
                        // a referencer.
                        info.Add(ClassFile.Constants[Helpers.ReadU16BE(rdr)]);
                    }
                    Table.Add(info);
                }
            }
        }

        public override byte[] Emit()
        {
            using (var ms = new MemoryStream())
            using (BinaryWriter wtr = new BinaryWriter(ms))
            {
                // checked casts throw OverflowException rather than truncating if the table or an
                // argument list exceeds 65535 entries.
                Helpers.WriteBE(wtr, checked((ushort)Table.Count));
                foreach (var item in Table)
                {
                    // Pool numbers are read at emit time, so entries follow any renumbering or
                    // redirection done since parsing, and a constant no longer in the pool emits
                    // 0.
                    Helpers.WriteBE(wtr, item.Method.Number);
                    Helpers.WriteBE(wtr, checked((ushort)item.Count));
                    foreach (var c in item)
                    {
                        Helpers.WriteBE(wtr, c.Number);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// One bootstrap method entry: a method handle plus an ordered, editable list of static
        /// arguments, acting as the IReferencer that those constants see.
        /// </summary>
        public class Info : IReferencer, IList<Constant>
        {
            internal BootstrapMethods parent;
            private MethodHandle _method = null;
            private List<Constant> param = new List<Constant>();

            public MethodHandle Method
            {
                get
                {
                    // Throws until a handle has been assigned, which the parsing constructor does
                    // for every entry.
                    if (_method == null)
                        throw new InvalidOperationException("Not initialized");
                    return _method;
                }
                set
                {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    // The handle must belong to the same pool as the owning class file's
                    // constants.
                    if (value.Pool != parent.ClassFile.Constants)
                        throw new ArgumentException("Pool mismatch", "value");
                    _method = value;
                    _method.AddReference(this);
                }
            }

            public Constant this[int i]
            {
                get
                {
                    return param[i];
                }
                set
                {
                    if (value == null)
                        throw new ArgumentNullException("value");
                    if (value.Pool != parent.ClassFile.Constants)
                        throw new ArgumentException("Pool mismatch", "value");
                    // Only loadable constant kinds are accepted as static arguments: long, float,
                    // double, integer, string, class, method handle and method type.
                    if (value is Long || value is Float || value is Constants.Double || value is Integer || value is Constants.String || value is Class || value is MethodHandle || value is MethodType)
                    {
                        param[i] = value;
                        value.AddReference(this);
                    }
                    else
                    {
                        throw new ArgumentException("Invalid constant type", "value");
                    }
                }
            }

            public void Add(Constant c)
            {
                this.param.Add(c);
                c.AddReference(this);
            }

            public int Count
            {
                get { return param.Count; }
            }

            public IEnumerator<Constant> GetEnumerator()
            {
                return ((IEnumerable<Constant>)param).GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return ((System.Collections.IEnumerable)param).GetEnumerator();
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public int IndexOf(Constant c)
            {
                return param.IndexOf(c);
            }

            public void Insert(int index, Constant c)
            {
                param.Insert(index, c);
            }

            public void RemoveAt(int index)
            {
                param.RemoveAt(index);
            }

            public bool Remove(Constant c)
            {
                return param.Remove(c);
            }

            public bool Contains(Constant c)
            {
                return param.Contains(c);
            }

            public void CopyTo(Constant[] target, int off)
            {
                param.CopyTo(target, off);
            }

            public void Clear()
            {
                param.Clear();
            }

            public string FormatUser()
            {
                return parent.FormatUser();
            }

            /// <summary>
            /// Reports the handle first, then each argument in order, and Constant.GetReferencers
            /// uses this list to decide whether this Info still refers to a given constant.
            /// </summary>
            System.Collections.Generic.IEnumerable<Constant> IReferencer.GetReferences()
            {
                yield return _method;
                foreach (var item in param)
                {
                    yield return item;
                }
            }

            void IReferencer.RedirectReference(Constant orig, Constant current)
            {
                if (object.ReferenceEquals(_method, orig))
                {
                    this.Method = (MethodHandle)current;
                }
                // UpdateReferences is lazy and reads the old list, so its result is materialized
                // into a new list rather than added into param while param is still being
                // enumerated.
                param = UpdateReferences(param, orig, current).ToList(); //Do not use AddRange()
            }

            private IEnumerable<Constant> UpdateReferences(IEnumerable<Constant> list, Constant orig, Constant current)
            {
                foreach (var item in list)
                {
                    if (object.ReferenceEquals(item, orig))
                    {
                        yield return current;
                        // Runs as ToList pulls each replacement, so the new constant learns of
                        // this Info once per replaced slot.
                        current.AddReference(this);
                    }
                    else
                    {
                        yield return item;
                    }
                }
            }

            public string Explain()
            {
                StringBuilder builder = new StringBuilder();
                // Produces the handle's explanation followed by each argument's, space-separated,
                // and throws if no handle is set.
                builder.Append(this.Method.Explain());
                foreach (var item in param)
                {
                    builder.Append(' ').Append(item.Explain());
                }
                return builder.ToString();
            }
        }
    }
}
