/*
 * Models attributes with an empty body. The base class checks the attribute name, records no
 * constant references and emits zero bytes. The two subclasses fix the expected name and make
 * renaming throw.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Attributes
{
    public abstract class NoContentAttribute : JAttribute
    {

        /// <summary>
        /// The subclass constructors do not read the data array they receive; only the name is
        /// checked.
        /// </summary>
        protected NoContentAttribute(ClassFile owner, Utf8 name, IReferencer directParent, string expectedName) : base(owner, name, directParent)
        {
            if (Name.Content != expectedName)
                throw new ArgumentException("name");
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {

        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield break;
        }

        public override byte[] Emit()
        {
            // Returns a new empty array on each call.
            return new byte[0];
        }
    }

    public class Synthetic : NoContentAttribute, INonCriticalAttr
    {
        public override Utf8 Name
        {
            get { return base.Name; }
            // The setter always throws, so the name stays the one checked at construction.
            set { throw new InvalidOperationException(); }
        }

        internal Synthetic(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, directParent, "Synthetic")
        {
        }
    }

    public class Deprecated : NoContentAttribute, INonCriticalAttr
    {
        public override Utf8 Name
        {
            get { return base.Name; }
            set { throw new InvalidOperationException(); }
        }
        internal Deprecated(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, directParent, "Deprecated")
        {
        }
    }
}
