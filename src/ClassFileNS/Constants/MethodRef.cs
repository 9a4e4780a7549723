/*
 * Method reference entry of a constant pool, linking a Class constant and a NameAndType constant
 * from the same pool. The stream constructor keeps only the two raw pool indexes, so
 * PopulateReference must run once the whole pool is loaded to turn them into object links. The
 * other constructor links objects directly. Each link is registered with its target through
 * AddReference, and RedirectReference lets the pool swap a target for another. Emit looks up the
 * targets' current pool numbers, so it follows any renumbering.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
	public class MethodRef : Constant
	{
		public override byte Tag { get { return 0x0A; } }

		/// <summary>
		/// Raw pool indexes kept only between reading and PopulateReference; zero means resolved or
		/// built from objects.
		/// </summary>
		private ushort class_index = 0;
		private ushort nameType_index = 0;

		private Class _class = null;
		/// <exception cref="InvalidOperationException">Not fully initialized.</exception>
		public Class Class { get { if (_class == null) throw new InvalidOperationException("Not fully initialized."); return _class; } }
		private NameAndType _nameType = null;
		/// <exception cref="InvalidOperationException">Not fully initialized.</exception>
		public NameAndType NameType { get { if (_nameType == null) throw new InvalidOperationException("Not fully initialized."); return _nameType; } }


		private MethodRef(ConstantPool pool) : base(pool) { }
		internal MethodRef(ConstantPool pool, BinaryReader rdr) : this(pool)
		{
			class_index = Helpers.ReadU16BE(rdr);
			nameType_index = Helpers.ReadU16BE(rdr);
		}
		internal MethodRef(ConstantPool pool, Class classRef, NameAndType nameType) : this(pool)
		{
			if (classRef == null)
				throw new ArgumentNullException("classRef");
			if (nameType == null)
				throw new ArgumentNullException("nameType");
			// Both targets must belong to this constant's pool, because Emit looks up their
			// numbers in Pool.
			if (classRef.Pool != Pool)
				throw new ArgumentException("Pool mismatch", "classRef");
			if (nameType.Pool != Pool)
				throw new ArgumentException("Pool mismatch", "nameType");
			_class = classRef;
			_class.AddReference(this);
			_nameType = nameType;
			_nameType.AddReference(this);
		}

		internal override void PopulateReference()
		{
			if (class_index != 0 && nameType_index != 0)
			{
				_class = Pool[class_index] as Class;
				_class.AddReference(this);
				_nameType = Pool[nameType_index] as NameAndType;
				_nameType.AddReference(this);
				// Clearing the indexes marks the constant as resolved, so a second call throws.
				class_index = nameType_index = 0;
			}
			else throw new InvalidOperationException("Already initialized.");
		}
		internal override void RedirectReference(Constant orig, Constant current)
		{
			// Both fields are checked, so one call updates either or both if they point at orig.
			if (ReferenceEquals(orig, _class))
			{
				_class = current as Class;
				_class.AddReference(this);
			}
			if (ReferenceEquals(orig, _nameType))
			{
				_nameType = current as NameAndType;
				_nameType.AddReference(this);
			}
		}

		#region Base overrides
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			else if (!(obj is MethodRef))
				return false;
			else return Class == (obj as MethodRef).Class && NameType == (obj as MethodRef).NameType;
		}
		public override byte[] Emit()
		{
			// Two big-endian index values, class first and then name-and-type, taken from the pool
			// at emit time.
			return Helpers.Concat(Helpers.ToBytesBE(Pool[Class]), Helpers.ToBytesBE(Pool[NameType]));
		}
		public override int GetHashCode()
		{
			return Class.GetHashCode() ^ NameType.GetHashCode();
		}
		public override string ToString()
		{
			return string.Format("MethodRef#{0} [{1}] [{2}]", Number, _class, _nameType);
		}
		public override string Explain()
		{
			return string.Format("{0}/{1}{2}", Class.Name.Content, NameType.Name.Content, NameType.Type.Content);
		}
		public override string Format()
		{
			return string.Format("MethodRef#{0,-5} {1}/{2}{3}", Number, Class.Name.Content, NameType.Name.Content, NameType.Type.Content);
		}
		protected override IEnumerable<Constant> GetReferences()
		{
			yield return _nameType;
			yield return _class;
		}
		#endregion
	}
}
