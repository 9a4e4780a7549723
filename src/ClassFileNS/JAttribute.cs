/*
 * Base for every class-file attribute, holding the owning class file, the Utf8 constant that names
 * the attribute and the object that directly contains it. ParseAttribute reads one attribute's
 * header and body from a stream and picks a subclass by name. It falls back to an undecoded holder
 * for unknown names or when decoding is turned off. As an IReferencer, an attribute reports its
 * name constant plus whatever the subclass reports. It redirects the name before letting the
 * subclass redirect its own references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS
{
    public abstract class JAttribute : IReferencer
    {
        public readonly ClassFile ClassFile;
        /// <summary>
        /// May be null, in which case FormatUser prints "(null)" for it.
        /// </summary>
        protected readonly IReferencer Referencer;

        /// <summary>
        /// This must be the same as the value written.
        /// </summary>
        public abstract byte[] Emit();

        /// <summary>
        /// Enumerates references to constants.
        /// </summary>
        protected abstract IEnumerable<Constant> GetReferences();

        /// <summary>
        /// Redirects any references of <paramref name="orig"/> to <paramref name="current"/>.
        /// </summary>
        protected abstract void RedirectReference(Constant orig, Constant current);

        private Utf8 _name = null;

        public virtual Utf8 Name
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
                if (value.Pool != ClassFile.Constants)
                    throw new ArgumentException("Pool mismatch", "value");
                _name = value;
                _name.AddReference(this);
            }
        }

        public virtual string DisplayName
        {
            get { return Name.Content; }
        }

        protected JAttribute(ClassFile file, Utf8 name, IReferencer directParent)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            if (name == null)
                throw new ArgumentNullException("name");
            if (name.Pool != file.Constants)
                throw new ArgumentException("Pool mismatch", "name");
            ClassFile = file;
            // The field is set directly rather than through the virtual Name setter, which a
            // subclass may override to throw, as BootstrapMethods does.
            _name = name;
            _name.AddReference(this);
            Referencer = directParent;
        }

        IEnumerable<Constant> IReferencer.GetReferences()
        {
            yield return _name;
            foreach (var cr in GetReferences())
                yield return cr;
        }

        public static JAttribute ParseAttribute(ClassFile owner, BinaryReader rdr, IReferencer directParent, bool noDecode)
        {
            // Header is a big-endian u2 pool index of the name, then a signed 32-bit length and
            // exactly that many body bytes. The cast throws if the index is not a Utf8 constant.
            var name = (Utf8)owner.Constants[Helpers.ReadU16BE(rdr)];
            var length = Helpers.ReadS32BE(rdr);
            var data = Helpers.ReadFull(rdr, length);
            // When noDecode is set, the body bytes are kept as read, even for known names.
            if (noDecode)
            {
                return new JUnknownAttribute(owner, name, data, directParent);
            }
            switch (name.Content)
            {
                case "ConstantValue": return new JConstantValue(owner, name, data, directParent);
                case "Code": return new JCode(owner, name, data, directParent);
                case "Exceptions": return new JExceptions(owner, name, data, directParent);
                case "InnerClasses": return new InnerClasses(owner, name, data, directParent);
                case "EnclosingMethod": return new EnclosingMethod(owner, name, data, directParent);
                case "Synthetic": return new Synthetic(owner, name, data, directParent);
                case "Deprecated": return new Deprecated(owner, name, data, directParent);
                case "Signature": return new Signature(owner, name, data, directParent);
                case "SourceFile": return new SourceFile(owner, name, data, directParent);
                case "LocalVariableTable": return new LocalVariableTable(owner, name, data, directParent);
                case "LocalVariableTypeTable": return new LocalVariableTypeTable(owner, name, data, directParent);
                case "LineNumberTable": return new LineNumberTable(owner, name, data, directParent);
                case "BootstrapMethods": return new BootstrapMethods(owner, name, data, directParent);
            }
            // Names with no case here are kept as raw bytes as well.
            return new JUnknownAttribute(owner, name, data, directParent);
        }

        void IReferencer.RedirectReference(Constant orig, Constant current)
        {
            // The exact name instance is swapped through the setter, which rechecks the pool and
            // registers this attribute with the new constant, before the subclass handles its own
            // references.
            if (ReferenceEquals(orig, Name))
            {
                Name = (Utf8)current;
            }
            RedirectReference(orig, current);
        }

        public string FormatUser()
        {
            // Shows the attribute's display name followed by its container's description, which
            // may itself chain further up.
            return string.Format("{0} @ {1}", DisplayName, Referencer == null ? "(null)" : Referencer.FormatUser());
        }
    }
}
