/*
 * Constant-pool entry pairing a name with a type descriptor, both Utf8 constants of the same pool.
 * The stream constructor stores raw indexes, and PopulateReference resolves them to Utf8 objects
 * and registers this entry with each. RedirectReference swaps a target and registers with the new
 * one. Explain and Format join the two texts with a space, while MethodRef puts the type right
 * after the name.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
	public class NameAndType : Constant
	{
		public override byte Tag { get { return 0x0C; } }

		/// <summary>
		/// Raw indexes from the stream; both nonzero means not yet resolved.
		/// </summary>
		private ushort name_index = 0;
		private ushort type_index = 0;

		private Utf8 _name = null;
		/// <exception cref="InvalidOperationException">Not fully initialized.</exception>
		public Utf8 Name { get { if (_name == null) throw new InvalidOperationException("Not fully initialized."); return _name; } }
		private Utf8 _type = null;
		/// <exception cref="InvalidOperationException">Not fully initialized.</exception>
		public Utf8 Type { get { if (_type == null) throw new InvalidOperationException("Not fully initialized."); return _type; } }


		private NameAndType(ConstantPool pool) : base(pool) { }
		internal NameAndType(ConstantPool pool, BinaryReader rdr) : this(pool)
		{
			name_index = Helpers.ReadU16BE(rdr);
			type_index = Helpers.ReadU16BE(rdr);
		}
		internal NameAndType(ConstantPool pool, Utf8 nameRef, Utf8 typeRef) : this(pool)
		{
			if (nameRef == null)
				throw new ArgumentNullException("nameRef");
			if (typeRef == null)
				throw new ArgumentNullException("typeRef");
			if (nameRef.Pool != Pool)
				throw new ArgumentException("Pool mismatch", "nameRef");
			if (typeRef.Pool != Pool)
				throw new ArgumentException("Pool mismatch", "typeRef");
			_name = nameRef;
			_name.AddReference(this);
			_type = typeRef;
			_type.AddReference(this);
		}

		internal override void PopulateReference()
		{
			if (name_index != 0 && type_index != 0)
			{
				_name = Pool[name_index] as Utf8;
				_name.AddReference(this);
				_type = Pool[type_index] as Utf8;
				_type.AddReference(this);
				// Zeroing both indexes makes a repeated PopulateReference throw "Already
				// initialized".
				name_index = type_index = 0;
			}
			else throw new InvalidOperationException("Already initialized.");
		}

		internal override void RedirectReference(Constant orig, Constant current)
		{
			if (ReferenceEquals(orig, _name))
			{
				_name = current as Utf8;
				_name.AddReference(this);
			}
			if (ReferenceEquals(orig, _type))
			{
				_type = current as Utf8;
				_type.AddReference(this);
			}
		}

		#region Base overrides
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			else if (!(obj is NameAndType))
				return false;
			else return Name == (obj as NameAndType).Name && Type == (obj as NameAndType).Type;
		}
		public override byte[] Emit()
		{
			// Writes the name index and then the type index, each as a big-endian value from the
			// pool's current numbering.
			return Helpers.Concat(Helpers.ToBytesBE(Pool[Name]), Helpers.ToBytesBE(Pool[Type]));
		}
		public override int GetHashCode()
		{
			return Name.GetHashCode() ^ Type.GetHashCode();
		}
		public override string ToString()
		{
			return string.Format("NameAndType#{0} [{1}] [{2}]", Number, _name, _type);
		}
		public override string Explain()
		{
			return string.Format("{0} {1}", Name.Content, Type.Content);
		}
		public override string Format()
		{
			return string.Format("NameAndType#{0,-5} {1} {2}", Number, Name.Content, Type.Content);
		}
		protected override IEnumerable<Constant> GetReferences()
		{
			yield return _name;
			yield return _type;
		}
		#endregion
	}
}
