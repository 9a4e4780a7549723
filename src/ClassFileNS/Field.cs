/*
 * Reads, edits and writes one field entry of a class file. The constructor parses access flags,
 * the name and type pool indexes, and the attribute list from the stream. It resolves the indexes
 * at once against the owner's constant pool, so that pool must already be loaded. Emit writes the
 * same layout back using the constants' current numbers. As an IReferencer it registers with its
 * name and type constants and accepts redirects from the pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JavaBytecodeEditor.ClassFileNS.Constants;
using Microsoft.Collections.Extensions;

namespace JavaBytecodeEditor.ClassFileNS
{
	public class Field : IReferencer
	{
		public readonly ClassFile ClassFile;

		private FieldAccess access;
		public FieldAccess Access { get { return access; } set { access = value; } }
		private Utf8 _name = null;
		/// <exception cref="InvalidOperationException">Not initialized</exception>
		public Utf8 Name { get { if (_name == null) throw new InvalidOperationException("Not initialized"); return _name; } set { if (value == null) throw new ArgumentNullException("value"); if (value.Pool != ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value"); _name = value; _name.AddReference(this); } }
		private Utf8 _type = null;
		/// <exception cref="InvalidOperationException">Not initialized</exception>
		public Utf8 Type { get { if (_type == null) throw new InvalidOperationException("Not initialized"); return _type; } set { if (value == null) throw new ArgumentNullException("value"); if (value.Pool != ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value"); _type = value; _type.AddReference(this); } }

		/// <summary>
		/// Keyed by attribute name, so several attributes with the same name are all kept.
		/// </summary>
		public readonly MultiValueDictionary<System.String, JAttribute> Attributes = new MultiValueDictionary<System.String, JAttribute>();


		internal Field(ClassFile owner, BinaryReader rdr, bool ignoreAttr)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (rdr == null)
				throw new ArgumentNullException("rdr");

			ClassFile = owner;

			Access = (FieldAccess)Helpers.ReadU16BE(rdr);
			_name = ClassFile.Constants[Helpers.ReadU16BE(rdr)] as Utf8;
			_name.AddReference(this);

			// Get type
			_type = ClassFile.Constants[Helpers.ReadU16BE(rdr)] as Utf8;
			_type.AddReference(this);

			// Get attributes
			int count = Helpers.ReadU16BE(rdr);
			for (int i = 0; i < count; i++)
			{
				JAttribute attr = JAttribute.ParseAttribute(ClassFile, rdr, this, ignoreAttr);
				Attributes.Add(attr.Name.Content, attr);
			}
		}
		public byte[] Emit()
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter bwr = new BinaryWriter(ms, Encoding.UTF8, true))
			{
				Helpers.WriteBE(bwr, (ushort)Access);
				Helpers.WriteBE(bwr, Name.Number);
				Helpers.WriteBE(bwr, Type.Number);

				// The count is a 16-bit value; checked makes more than 65535 attributes throw
				// OverflowException instead of wrapping.
				Helpers.WriteBE(bwr, checked((ushort)Attributes.Values.Sum(v => v.Count)));
				foreach(JAttribute attr in Attributes.Values.Flatten())
				{
					Helpers.WriteBE(bwr, attr.Name.Number);
					byte[] attrbin = attr.Emit();
					// Each attribute is written as name index, then byte length, then body.
					Helpers.WriteBE(bwr, attrbin.Length);
					bwr.Write(attrbin);
				}
				return ms.ToArray();
			}
		}



		public string FormatUser()
		{
			return string.Format("Field: {1} {0}", _name.Content, _type.Content);
		}
		public override string ToString()
		{
			return string.Format("{0} {2} {1}", Access, _type, _name);
		}
		IEnumerable<Constant> IReferencer.GetReferences()
		{
			yield return _name;
			yield return _type;
		}
		void IReferencer.RedirectReference(Constant orig, Constant current)
		{
			if(ReferenceEquals(orig, Name))
			{
				// Going through the setter re-checks the pool and registers the new constant; a
				// replacement that is not a Utf8 becomes null, and the setter throws
				// ArgumentNullException.
				Name = current as Utf8;
			}
			if (ReferenceEquals(orig, Type))
			{
				Type = current as Utf8;
			}
		}
	}
}
