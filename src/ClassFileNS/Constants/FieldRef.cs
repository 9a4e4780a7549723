/*
 * Represents a field-reference entry of the constant pool, which ties a Class constant to a
 * NameAndType constant. A loaded entry first holds the two raw indices read from the file.
 * PopulateReference later resolves both against the Pool in one step and then clears the indices.
 * An editor-built entry receives the two constants directly, each checked for null and for
 * belonging to the same Pool. Each link is registered on its target through AddReference, and
 * RedirectReference retargets a link when a constant is replaced.
 */
using JavaBytecodeEditor.ClassFileNS.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
    public class FieldRef : Constant
    {
        #region IConstant Impl
        // Tag
        public override byte Tag { get { return 9; } }

        #endregion

        #region IConstantReference Implementation
        /// <summary>
        /// Raw indices from the file; both are nonzero only between loading and linking.
        /// </summary>
        private ushort class_index = 0;
        private ushort nameType_index = 0;

        // Refs
        private Class _class = null;
        private NameAndType _nameType = null;

        // Get
        public Class Class
        {
            get
            {
                if (_class == null)
                    throw new InvalidOperationException("Not fully initialized.");
                return _class;
            }
        }
        public NameAndType NameType
        {
            get
            {
                if (_nameType == null)
                    throw new InvalidOperationException("Not fully initialized.");
                return _nameType;
            }
        }

        // Link
        internal override void PopulateReference()
        {
            // Both indices must be nonzero. Once they are cleared below, another call throws, and
            // so does a call on an editor-built instance.
            if (class_index != 0 && nameType_index != 0)
            {
                // The casts throw InvalidCastException if the file puts a constant of another kind
                // at either index.
                _class = (Class)Pool[class_index];
                _class.AddReference(this);
                _nameType = (NameAndType)Pool[nameType_index];
                _nameType.AddReference(this);

                nameType_index = class_index = 0;
            }
            else
            {
                throw new InvalidOperationException("Already initialized.");
            }
        }

        // Redirect
        internal override void RedirectReference(Constant orig, Constant current)
        {
            // Each link is checked by instance identity, and a link that does not match orig stays
            // as it is. Current must be of the link's type or the cast throws.
            if (object.ReferenceEquals(orig, _class))
            {
                _class = (Class)current;
                _class.AddReference(this);
            }
            if (object.ReferenceEquals(orig, _nameType))
            {
                _nameType = (NameAndType)current;
                _nameType.AddReference(this);
            }
        }

        // GetReference
        protected override IEnumerable<Constant> GetReferences()
        {
            // Yields the NameAndType before the Class, the reverse of the order Emit writes them.
            yield return _nameType;
            yield return _class;
        }
        #endregion

        #region Const
        // Constructor 1 for internal use
        private FieldRef(ConstantPool pool) : base(pool) { }

        // Constructor 2 for loading class file
        internal FieldRef(ConstantPool pool, BinaryReader rdr)
            : this(pool)
        {
            class_index = Helpers.ReadU16BE(rdr);
            nameType_index = Helpers.ReadU16BE(rdr);
        }

        // Constructor 3 for editor user
        internal FieldRef(ConstantPool pool, Class classRef, NameAndType nameType)
            : this(pool)
        {
            if (classRef == null) throw new ArgumentNullException("classRef");
            if (nameType == null) throw new ArgumentNullException("nameType");
            if (classRef.Pool != Pool) throw new ArgumentException("Pool mismatch", "classRef");
            if (nameType.Pool != Pool) throw new ArgumentException("Pool mismatch", "nameType");

            _class = classRef;
            _class.AddReference(this);
            _nameType = nameType;
            _nameType.AddReference(this);
        }
        #endregion

        #region Object Impl

        // Equals
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is FieldRef)) return false;
            return Class == (obj as FieldRef).Class && NameType == (obj as FieldRef).NameType;
        }

        #region Implementation
        public override byte[] Emit()
        {
            // Writes the pool lookup for Class and then the one for NameAndType, each big-endian,
            // in the same order the loading constructor reads them.
            return Helpers.Concat(
                Helpers.ToBytesBE(Pool[Class]),
                Helpers.ToBytesBE(Pool[NameType]));
        }
        #endregion

        // GetHashCode
        public override int GetHashCode()
        {
            // XOR of the two hashes; both links must exist or the getters throw.
            return Class.GetHashCode() ^ NameType.GetHashCode();
        }

        // ToString
        public override string ToString()
        {
            return string.Format("FieldRef#{0} [{1}] [{2}]", Number, _class, _nameType);
        }
        #endregion

        #region Constant Impl
        public override string Explain()
        {
            // For example, class java/lang/System, name out and type Ljava/io/PrintStream; give
            // "java/lang/System/out;Ljava/io/PrintStream;".
            return string.Format("{0}/{1};{2}", Class.Name.Content, NameType.Name.Content, NameType.Type.Content);
        }

        public override string Format()
        {
            return string.Format("FieldRef#{0,-5} {1}/{2};{3}", Number, Class.Name.Content, NameType.Name.Content, NameType.Type.Content);
        }
        #endregion
    }
}
