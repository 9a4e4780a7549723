/*
 * String constant of the pool, a thin wrapper around one Utf8 constant that carries the text. It
 * is resolved from its stored index by PopulateReference or linked directly by the object
 * constructor, and it registers itself with the Utf8 it points at. Explain renders the text as a
 * quoted literal with escape sequences, while Format prints it raw.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS.Constants
{
	public class String : Constant
	{
		public override byte Tag { get { return 0x08; } }

		private ushort string_index = 0;
		private Utf8 _ref = null;
		/// <exception cref="InvalidOperationException">Not fully initialized.</exception>
		public Utf8 Content { get { if (_ref == null) throw new InvalidOperationException("Not fully initialized."); return _ref; } }


		/// <summary>
		/// Replacement pairs applied in list order by Explain; the backslash entry must stay first,
		/// or backslashes inserted by later entries would be doubled.
		/// </summary>
		private static readonly List<KeyValuePair<System.String, System.String>> escapes = new List<KeyValuePair<System.String, System.String>>
		{
			new KeyValuePair<System.String, System.String>("\\", @"\\"),
			new KeyValuePair<System.String, System.String>(@"'", @"\'"),
			new KeyValuePair<System.String, System.String>("\"", "\\\""),
			new KeyValuePair<System.String, System.String>("\0", @"\0"),
			new KeyValuePair<System.String, System.String>("\a", @"\a"),
			new KeyValuePair<System.String, System.String>("\b", @"\b"),
			new KeyValuePair<System.String, System.String>("\f", @"\f"),
			new KeyValuePair<System.String, System.String>("\n", @"\n"),
			new KeyValuePair<System.String, System.String>("\r", @"\r"),
			new KeyValuePair<System.String, System.String>("\t", @"\t"),
			new KeyValuePair<System.String, System.String>("\v", @"\v")
		};


		private String(ConstantPool pool) : base(pool) { }
		internal String(ConstantPool pool, BinaryReader rdr) : this(pool)
		{
			string_index = Helpers.ReadU16BE(rdr);
		}
		internal String(ConstantPool pool, Utf8 u8ref) : this(pool)
		{
			if (u8ref == null)
				throw new ArgumentNullException("u8ref");
			if (u8ref.Pool != Pool)
				throw new ArgumentException("Pool mismatch", "u8ref");
			_ref = u8ref;
			_ref.AddReference(this);
		}

		internal override void PopulateReference()
		{
			if (string_index != 0)
			{
				_ref = Pool[string_index] as Utf8;
				_ref.AddReference(this);
				string_index = 0;
			}
			else throw new InvalidOperationException("Already initialized.");
		}

		internal override void RedirectReference(Constant orig, Constant current)
		{
			if (ReferenceEquals(orig, _ref))
			{
				_ref = current as Utf8;
				_ref.AddReference(this);
			}
		}

		#region Base overrides
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			else if (!(obj is String))
				return false;
			else return Content == (obj as String).Content;
		}
		public override byte[] Emit()
		{
			// Only the Utf8 target's current pool number is written, as one big-endian value.
			return Helpers.ToBytesBE(Pool[Content]);
		}
		public override int GetHashCode()
		{
			// Inverting the bits keeps a String's hash different from the hash of its own Utf8
			// target.
			return ~Content.GetHashCode();
		}
		public override string ToString()
		{
			return string.Format("String#{0} [{1}]", Number, _ref);
		}
		public override string Explain()
		{
			System.String str = Content.Content;
			// For example, the text a"b followed by a tab comes out as "a\"b\t", quotes included.
			foreach(KeyValuePair<System.String, System.String> p in escapes)
			{
				str = str.Replace(p.Key, p.Value);
			}
			return '"' + str + '"';
		}
		public override string Format()
		{
			return string.Format("String#{0,-5} {1}", Number, Content.Content);
		}
		protected override IEnumerable<Constant> GetReferences()
		{
			yield return _ref;
		}
		#endregion
	}
}
