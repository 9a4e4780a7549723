/*
 * Models attributes whose body is one big-endian u16 index of a Utf8 constant. The constructor
 * checks the attribute name and resolves the index into Content, which registers this attribute as
 * a referencer. Pool redirects swap Content through its setter, and Emit writes Content's index
 * back as two bytes. Subclasses fix the expected name and make the attribute name read-only.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Attributes
{
    public abstract class SingleUtf8Attribute : JAttribute
    {
        private Utf8 _content;

        public Utf8 Content
        {
            get
            {
                if (_content == null)
                    throw new InvalidOperationException("Not initialized.");
                return _content;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Only constants from this class file's pool are accepted, and each assignment
                // registers this attribute as a referencer of the new value.
                if (value.Pool != ClassFile.Constants)
                    throw new ArgumentException("Pool mismatch", "value");
                _content = value;
                _content.AddReference(this);
            }
        }

        protected SingleUtf8Attribute(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent, string expectedName)
            : base(owner, name, directParent)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (Name.Content != expectedName)
                throw new ArgumentException("name");

            // Throws if the indexed constant is not a Utf8.
            Content = (Utf8) ClassFile.Constants[Helpers.GetU16BE(data, 0)];
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (ReferenceEquals(orig, Content))
            {
                Content = (Utf8)current;
            }
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            // Yields the backing field, so unlike Content this does not throw when unset.
            yield return _content;
        }

        public override byte[] Emit()
        {
            // Emits Content's index as it is when Emit runs.
            return Helpers.ToBytesBE(Content.Number);
        }
    }

    public class Signature : SingleUtf8Attribute, INonCriticalAttr
    {
        public override Utf8 Name
        {
            get { return base.Name; }
            set { throw new InvalidOperationException(); }
        }
        internal Signature(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, data, directParent, "Signature")
        {
        }
    }

    public class SourceFile : SingleUtf8Attribute, IDebugInfoAttr, INonCriticalAttr
    {
        public override Utf8 Name
        {
            get { return base.Name; }
            set { throw new InvalidOperationException(); }
        }
        internal SourceFile(ClassFile owner, Utf8 name, byte[] data, IReferencer directParent)
            : base(owner, name, data, directParent, "SourceFile")
        {
        }
    }
}
