/*
 * Leaf constant holding decoded text; it refers to no other constant, so its resolve and redirect
 * hooks do nothing and GetReferences yields nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
	public class Utf8 : Constant
	{
		public readonly string Content;

		public override byte Tag { get { return 0x01; } }


		/// <summary>
		/// Suppresses finalization for every Utf8 instance, whichever constructor is used.
		/// </summary>
		private Utf8(ConstantPool pool) : base(pool) { GC.SuppressFinalize(this); }
		internal Utf8(ConstantPool pool, BinaryReader rdr) : this(pool)
		{
			// Helpers.ReadJString decodes the entry from the stream, and Emit writes it back with
			// Helpers.ToJBytes.
			Content = Helpers.ReadJString(rdr);
		}
		internal Utf8(ConstantPool pool, string content) : this(pool)
		{
			Content = content;
		}

		#region Base overrides
		/// <summary>
		/// Equality and hash depend only on the text, so two Utf8 entries with the same content
		/// compare equal whatever their pool numbers.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			else if (!(obj is Utf8))
				return false;
			else return Content == (obj as Utf8).Content;
		}
		internal override void PopulateReference()
		{
		}
		internal override void RedirectReference(Constant orig, Constant current)
		{
		}
		public override byte[] Emit()
		{
			return Helpers.ToJBytes(Content);
		}
		public override int GetHashCode()
		{
			return Content.GetHashCode();
		}
		public override string ToString()
		{
			return string.Format("Utf8#{0} {1}", Number, Content);
		}
		public override string Explain()
		{
			return Content;
		}
		public override string Format()
		{
			return string.Format("Utf8#{0,-5} {1}", Number, Content);
		}
		protected override IEnumerable<Constant> GetReferences()
		{
			yield break;
		}
		#endregion
	}
}
