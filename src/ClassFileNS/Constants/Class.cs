/*
 * Represents a class-reference entry of the constant pool that points at a Utf8 name constant. A
 * loaded entry only stores the raw name index, and PopulateReference later resolves it against the
 * Pool. An editor-built entry is linked to its Utf8 at once. Every link registers this constant on
 * its target through AddReference, and RedirectReference swaps the target when another constant
 * replaces it. Name, Equals, GetHashCode, Emit, Format and Explain all go through the Name getter
 * and throw until the link exists; ToString reads the field directly and does not throw.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class Class : Constant
    {
        #region IConstant Implementation
        // Tag
        public override byte Tag { get { return 7; } }
        #endregion

        #region IConstantReference Implementation
        /// <summary>
        /// Holds the pool index read from the file until PopulateReference resolves it. Zero means
        /// nothing is pending, so a second call throws, and so does a call on an editor-built
        /// instance.
        /// </summary>
        private ushort name_index = 0;
        // Refs
        private Utf8 _ref = null;

        // Get
        public Utf8 Name
        {
            get
            {
                if (_ref == null)
                    throw new InvalidOperationException("Not fully initialized.");
                return _ref;
            }
        }

        // Link
        internal override void PopulateReference()
        {
            if (name_index != 0)
            {
                // Throws InvalidCastException if the entry at that index is not a Utf8.
                _ref = (Utf8)Pool[name_index];
                _ref.AddReference(this);
                name_index = 0;
            }
            else
            {
                throw new InvalidOperationException("Already initialized.");
            }
        }

        // Redirect
        internal override void RedirectReference(Constant orig, Constant current)
        {
            // Only an exact instance match is replaced, and current must be a Utf8 or the cast
            // throws. Any other target is left alone.
            if (object.ReferenceEquals(orig, _ref))
            {
                _ref = (Utf8)current;
                _ref.AddReference(this);
            }
        }

        // Get reference list
        protected override IEnumerable<Constant> GetReferences()
        {
            yield return _ref;
        }
        #endregion

        #region Const
        // Constructor 1 for internal use
        private Class(ConstantPool pool) : base(pool) { }

        // Constructor 2 for loading class file
        internal Class(ConstantPool pool, BinaryReader rdr) : this(pool)
        {
            name_index = Helpers.ReadU16BE(rdr);
        }
        // Constructor 3 for editor user
        internal Class(ConstantPool pool, Utf8 u8ref) : this(pool)
        {
            if (u8ref == null) throw new ArgumentNullException("u8ref");
            if (u8ref.Pool != Pool) throw new ArgumentException("Pool mismatch", "u8ref");
            _ref = u8ref;
            _ref.AddReference(this);
        }
        #endregion

        #region object Impl
        // Equals

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is Class)) return false;
            // Both sides must be linked, since Name throws otherwise. The result follows how Utf8
            // defines ==, and Number plays no part.
            return Name == (obj as Class).Name;
        }

        #region Implementation
        public override byte[] Emit()
        {
            return Helpers.ToBytesBE(Pool[Name]);
        }
        #endregion
        // GetHashCode
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
        // ToString()
        public override string ToString()
        {
            return string.Format("Class#{0} [{1}]", Number, _ref);
        }
        #endregion

        #region Constant Impl
        public override string Format()
        {
            return string.Format("Class#{0,-5} {1}", Number, Name.Content);
        }

        public override string Explain()
        {
            return Name.Content;
        }
        #endregion
    }
}
