/*
 * Reads, holds, edits and writes back the constant pool of a Java class file. The constructor
 * reads tagged entries from a big-endian stream, resolves the references between them and then
 * merges duplicate entries. Two maps share the pool's state: `forward` goes from slot index to
 * constant and `backward` goes from constant to its index, and every edit has to keep both maps in
 * step. The Create methods find a matching constant or append a new one. The Replace methods find
 * or build a constant and move every referencer of the old one onto it. `Renumber` drops
 * unreferenced constants and packs the rest into fresh indexes, and `Emit` serializes the pool in
 * index order.
 */
using JavaBytecodeEditor.ClassFileNS.Constants;
using JavaBytecodeEditor.ClassFileNS.Instructions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace JavaBytecodeEditor.ClassFileNS {
    /// <summary>
    /// Enumerating the pool yields constants, not slots, so the empty second slots of long and
    /// double entries never appear.
    /// </summary>
    public class ConstantPool : IEnumerable<Constant> {
        /// <summary>
        /// Kept sorted by index so that `Emit` writes entries in slot order. A long or double owns
        /// the next slot, which holds null. After duplicates are merged, more than one index can
        /// map to the same constant object.
        /// </summary>
        SortedDictionary<ushort, Constant> forward = new SortedDictionary<ushort, Constant>();
        /// <summary>
        /// Holds one index per constant, under whatever equality `Constant` defines. The
        /// constructor uses this map to detect duplicates.
        /// </summary>
        Dictionary<Constant, ushort> backward = new Dictionary<Constant, ushort>();

        public readonly ClassFile ClassFile;
        /// <summary>
        /// When set, both indexers treat index 0 and null as the same thing instead of throwing.
        /// Reading starts at slot 1, so 0 never names a stored entry.
        /// </summary>
        bool zeroIsNull;
        internal bool ZeroIsNull {
            get {
                return zeroIsNull;
            }
            set {
                zeroIsNull = value;
            }
        }

        public ConstantPool(ClassFile owner, BinaryReader rdr) {
            this.ClassFile = owner;

            // The count read here is one more than the number of slots, so the loop covers slots 1
            // to count-1.
            ushort cpCount = Helpers.ReadU16BE(rdr);

            // `i` is an int and is bumped inside the body for wide entries, so the loop can skip a
            // slot.
            for (int i = 1; i < cpCount; i++) {
                Constant c;
                var tag = rdr.ReadByte();

                bool wide = false;

                // Each tag selects the constant type that reads its own body from `rdr`. Any tag
                // not listed here stops the whole load with `InvalidDataException`.
                switch (tag) {
                    case 1: c = new Utf8(this, rdr); break;

                    case 3: c = new Integer(this, rdr); break;
                    case 4: c = new Float(this, rdr); break;

                    // wide
                    case 5: c = new Long(this, rdr); wide = true; break;
                    case 6: c = new Constants.Double(this, rdr); wide = true; break;

                    case 7: c = new Class(this, rdr); break;
                    case 8: c = new Constants.String(this, rdr); break;

                    case 9: c = new FieldRef(this, rdr); break;
                    case 10: c = new MethodRef(this, rdr); break;
                    case 11: c = new InterfaceMethodRef(this, rdr); break;

                    case 12: c = new NameAndType(this, rdr); break;

                    case 15: c = new MethodHandle(this, rdr); break;
                    case 16: c = new MethodType(this, rdr); break;

                    case 18: c = new Constants.InvokeDynamic(this, rdr); break;


                    default:
                        throw new InvalidDataException(string.Format("Unknown constant tag {0}", tag));
                }
                // For example, a Long read at #5 fills #5 and puts null in #6, so the next entry
                // is read as #7.
                forward.Add((ushort) i, c);
                if (wide) {
                    i++;
                    forward.Add((ushort) i, null);
                }
            }

            // References are resolved only after every entry is read, because an entry may point
            // to an index that comes later in the stream.
            foreach (var c in forward.Values) {
                if (c != null) c.PopulateReference();
            }



            // Duplicate merge: the first occurrence in index order keeps its entry in `backward`.
            // Each later equal constant has all references to it redirected, by every constant in
            // the pool, to that first copy.
            var redirects = new List<KeyValuePair<ushort, ushort>>();
            foreach (var v in forward) {
                if (v.Value != null) {
                    if (!backward.ContainsKey(v.Value)) {
                        backward.Add(v.Value, v.Key);
                    } else {
                        // `a` is the later duplicate and `b` is the copy already recorded in
                        // `backward`.
                        var a = forward[v.Key];
                        var b = forward[backward[v.Value]];

                        foreach(var c in forward.Values) {
                            if (c!=null) c.RedirectReference(a, b);
                        }
                        redirects.Add(new KeyValuePair<ushort, ushort>(v.Key, backward[v.Value]));
                    }
                }
            }

            // The redirects are applied after the enumeration because assigning into `forward`
            // while enumerating it would throw. The duplicate's slot then points to the kept
            // constant, so indexes that other code still holds continue to resolve.
            foreach (var kvp in redirects) {
                logger.Info("Redirect duplicate: {0} --> {1}", kvp.Key, forward[kvp.Value]);
                // Checks in debug builds that the redirect pass above left nothing pointing at the
                // discarded copy.
                System.Diagnostics.Debug.Assert(!forward[kvp.Key].GetReferencers().Any());
                forward[kvp.Key] = forward[kvp.Value];
            }
        }


        /// <summary>
        /// Looks up a slot. The second slot of a long or double returns null, and an index that was
        /// never filled throws from the dictionary.
        /// </summary>
        public Constant this[ushort i] {
            get {
                if (i == 0) {
                    if (ZeroIsNull) return null;
                    throw new ArgumentOutOfRangeException();
                }
                return forward[i];
            }
        }


        /// <summary>
        /// Looks up a constant's index. A constant that belongs to another pool is refused.
        /// </summary>
        public ushort this[Constant v] {
            get {
                if (v == null) {
                    if (ZeroIsNull) return 0;
                    throw new ArgumentNullException();
                }
                if (v.Pool != this) throw new Exception("Not related.");
                return backward[v];
            }
        }

        /// <summary>
        /// Removes unreferenced constants from the pool, shortening it as much as possible.
        /// Constants loaded by ldc instructions are placed first.
        /// </summary>
        public void Renumber() {
            // The contents are copied before both maps are cleared. `origKeys` keeps the old
            // numbers so that the log lines can report where each constant came from.
            var origContents = backward.Keys.ToList();
            var origKeys = new Dictionary<Constant, ushort>(backward);

            var removed = new List<Constant>();

            forward.Clear();
            backward.Clear();


            // Repeats passes until one removes nothing. Each pass runs a full garbage collection
            // before it asks each constant for its referencers.
            int iteration = 1;
            while (true) {
                removed.Clear();
                GC.Collect();


                // Removed constants are collected first and dropped from `origContents`
                // afterwards, because changing the list while this query is still enumerating it
                // would throw.
                foreach (var c in origContents.Where(c => !c.GetReferencers().Any())) {
                    removed.Add(c);
                    logger.Debug("Removing {0} from constant pool, was #{1}", c, origKeys[c]);
                    origKeys.Remove(c);
                }


                foreach (var c in removed) {
                    origContents.Remove(c);
                }
                logger.Info("{0} constsnts removed. Loop {1}", removed.Count, iteration++);
                if (removed.Count == 0) break;
            }

            // New numbering starts at 1. As an example, a String loaded by two ldc instructions
            // comes before an Integer loaded by one, and both come before a Utf8 loaded by none.
            // Ties are broken by tag.
            ushort i = 1;
            // order by: reference by ldc ordered by type, all others ordered by type
            foreach (var v in 
                from x in origContents
                where x.GetReferencers().Count != 0
                let lc = new { Value = x, Loads = x.GetReferencers().Count(r => r is Ldc) }
                orderby lc.Loads descending, lc.Value.Tag
                select lc.Value) {
                forward[i] = v;
                backward[v] = i;
                logger.Info("Moving {0} from #{1} to #{2}", v.Format(), origKeys[v], i);
                i++;
                // A long or double is followed by an empty slot here as well, so the slot after it
                // is never given to another constant.
                if (v is Constants.Double || v is Long) {
                    forward[i] = null;
                    i++;
                }
            }
        }



        #region Single constant

        /// <summary>
        /// The count written is the number of slots plus one. For example, three constants
        /// including one Long fill four slots, so 5 is written. Null second slots are counted but
        /// not written. A merged duplicate slot writes its constant again, which keeps later
        /// indexes aligned.
        /// </summary>
        public byte[] Emit() {
            using (var ms = new MemoryStream()) {
                // The stream is left open when the writer is disposed. Leaving the `using` block
                // flushes the writer before `ToArray` reads the bytes.
                using (var wtr = new BinaryWriter(ms, Encoding.UTF8, true)) {
                    Helpers.WriteBE(wtr, (UInt16)(forward.Count + 1));
                    foreach (var v in forward.Values) {
                        if (v != null) {
                            wtr.Write(v.Tag);
                            wtr.Write(v.Emit());
                        }
                    }
                }
                return ms.ToArray();
            }
        }






        /// <summary>
        /// Matches any existing strings that contain exactly the given string,
        /// or creates a new string.
        /// </summary>
        /// <param name="orig">Existing constant</param>
        /// <param name="newString">New replacement content</param>
        public Constants.String ReplaceString(Constants.String orig, string newString) {
            // Matches by the text of the string's Utf8 entry. A new String gets its Utf8 through
            // `CreateUtf8`, which appends it to the pool. The String itself is not appended; it
            // takes over `orig`'s slot in `ReplaceConstant`.
            Constants.String existing = backward.Keys.Where(x => x is Constants.String).Cast<Constants.String>().Where(x => x.Content.Content == newString).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.String(this, CreateUtf8(newString));
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.Utf8 ReplaceUtf8(Constants.Utf8 orig, string newString) {
            // The new Utf8 is not appended to the pool. `ReplaceConstant` puts it in `orig`'s
            // slot.
            Constants.Utf8 existing = backward.Keys.Where(x => x is Constants.Utf8).Cast<Constants.Utf8>().Where(x => x.Content == newString).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Utf8(this, newString);
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.Long ReplaceLong(Constants.Long orig, long newVal) {
            // A Long reuses `orig`'s slot, and `orig` was itself wide, so the null slot after it
            // still fits.
            Constants.Long existing = backward.Keys.Where(x => x is Constants.Long).Cast<Constants.Long>().Where(x => x.Content == newVal).FirstOrDefault();
            if (existing == null) {
                existing = new Long(this, newVal);
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.Integer ReplaceInt(Constants.Integer orig, int newVal) {
            Constants.Integer existing = backward.Keys.Where(x => x is Constants.Integer).Cast<Constants.Integer>().Where(x => x.Content == newVal).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Integer(this, newVal);
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.Float ReplaceFloat(Constants.Float orig, float newVal) {
            // The comparison uses `==`, so NaN never matches and always produces a new constant,
            // while 0.0f and -0.0f count as equal and can reuse each other.
            Constants.Float existing = backward.Keys.Where(x => x is Constants.Float).Cast<Constants.Float>().Where(x => x.Content == newVal).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Float(this, newVal);
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.Double ReplaceDouble(Constants.Double orig, double newVal) {
            // The same `==` matching as floats applies here: NaN never matches, and the two signed
            // zeros match each other.
            Constants.Double existing = backward.Keys.Where(x => x is Constants.Double).Cast<Constants.Double>().Where(x => x.Content == newVal).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Double(this, newVal);
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.Class ReplaceClassRef(Constants.Class orig, string newClass) {
            // Matches on the class's name text. A new Class appends its name through `CreateUtf8`.
            Constants.Class existing = backward.Keys.Where(x => x is Constants.Class).Cast<Constants.Class>().Where(x => x.Name.Content == newClass).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Class(this, CreateUtf8(newClass));
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.NameAndType ReplaceNameType(Constants.NameAndType orig, string newName, string newType) {
            // Both name and descriptor must match. A new entry appends any missing Utf8 entries
            // first.
            Constants.NameAndType existing = backward.Keys.Where(x => x is Constants.NameAndType).Cast<Constants.NameAndType>().Where(x => x.Name.Content == newName && x.Type.Content == newType).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.NameAndType(this, CreateUtf8(newName), CreateUtf8(newType));
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.MethodRef ReplaceMethodRef(Constants.MethodRef orig, string newClass, string newName, string newType) {
            // A match needs the class name, the member name and the descriptor all equal. If no
            // match is found, the class and name-type entries are found or appended through the
            // Create methods before the MethodRef takes `orig`'s slot.
            Constants.MethodRef existing = backward.Keys.Where(x => x is Constants.MethodRef).Cast<Constants.MethodRef>().Where(x => x.NameType.Name.Content == newName && x.NameType.Type.Content == newType && x.Class.Name.Content == newClass).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.MethodRef(this, CreateClassRef(newClass), CreateNameType(newName, newType));
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.InterfaceMethodRef ReplaceInterfaceMethodRef(Constants.InterfaceMethodRef orig, string newClass, string newName, string newType) {
            // Same matching and building as `ReplaceMethodRef`, for interface method entries.
            Constants.InterfaceMethodRef existing = backward.Keys.Where(x => x is Constants.InterfaceMethodRef).Cast<Constants.InterfaceMethodRef>().Where(x => x.NameType.Name.Content == newName && x.NameType.Type.Content == newType && x.Class.Name.Content == newClass).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.InterfaceMethodRef(this, CreateClassRef(newClass), CreateNameType(newName, newType));
            }
            ReplaceConstant(orig, existing);
            return existing;
        }

        public Constants.FieldRef ReplaceFieldRef(Constants.FieldRef orig, string newClass, string newName, string newType) {
            // Same matching and building as `ReplaceMethodRef`, for field entries.
            Constants.FieldRef existing = backward.Keys.Where(x => x is Constants.FieldRef).Cast<Constants.FieldRef>().Where(x => x.NameType.Name.Content == newName && x.NameType.Type.Content == newType && x.Class.Name.Content == newClass).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.FieldRef(this, CreateClassRef(newClass), CreateNameType(newName, newType));
            }
            ReplaceConstant(orig, existing);
            return existing;
        }







        /// <summary>
        /// Every referencer of `orig` is moved to `newVal` first, and then `orig`'s slot is given
        /// to `newVal`. The index is read before `orig` leaves `backward`.
        /// </summary>
        private void ReplaceConstant(Constant orig, Constant newVal) {
            foreach (var v in orig.GetReferencers()) {
                v.RedirectReference(orig, newVal);
            }

            var idx = orig.Number;
            backward.Remove(orig);
            forward[idx] = newVal;
            // If `newVal` already had a number, `backward` keeps that number, even though the old
            // slot now also points at it.
            if (!backward.ContainsKey(newVal)) backward[newVal] = idx;
        }

        /// <summary>
        /// Appends after the highest used index. For example, with #41 highest, a Double goes to
        /// #42 and null to #43. `Max` throws if the pool is empty.
        /// </summary>
        private void AddConstant(Constant newVal) {
            var highest = forward.Keys.Max();
            highest++;
            forward[highest] = newVal;
            backward[newVal] = highest;
            if (newVal is Constants.Double || newVal is Long) {
                highest++;
                forward[highest] = null;
            }
        }

        /// <summary>
        /// Find-or-append. Dependencies are created first, so they get lower indexes than the entry
        /// that uses them.
        /// </summary>
        public Constants.String CreateString(string content) {
            Constants.String existing = backward.Keys.Where(x => x is Constants.String).Cast<Constants.String>().Where(x => x.Content.Content == content).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.String(this, CreateUtf8(content));
                AddConstant(existing);
            }
            return existing;
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Utf8 entries reference nothing, so this method appends at most one entry.
        /// </summary>
        public Constants.Utf8 CreateUtf8(string content) {
            Constants.Utf8 existing = backward.Keys.Where(x => x is Constants.Utf8).Cast<Constants.Utf8>().Where(x => x.Content == content).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Utf8(this, content);
                AddConstant(existing);
            }
            return existing;
        }

        /// <summary>
        /// With nothing matching, up to two Utf8 entries are appended before the NameAndType.
        /// </summary>
        public Constants.NameAndType CreateNameType(string name, string type) {
            Constants.NameAndType existing = backward.Keys.Where(x => x is Constants.NameAndType).Cast<Constants.NameAndType>().Where(x => x.Name.Content == name && x.Type.Content == type).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.NameAndType(this, CreateUtf8(name), CreateUtf8(type));
                AddConstant(existing);
            }
            return existing;
        }

        public Constants.Class CreateClassRef(string name) {
            Constants.Class existing = backward.Keys.Where(x => x is Constants.Class).Cast<Constants.Class>().Where(x => x.Name.Content == name).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Class(this, CreateUtf8(name));
                AddConstant(existing);
            }
            return existing;
        }

        /// <summary>
        /// With nothing matching, the append order can run Utf8 class name, Class, Utf8 name, Utf8
        /// descriptor, NameAndType, then MethodRef last.
        /// </summary>
        public Constants.MethodRef CreateMethodRef(string className, string name, string type) {
            Constants.MethodRef existing = backward.Keys.Where(x => x is Constants.MethodRef).Cast<Constants.MethodRef>().Where(x => x.NameType.Name.Content == name && x.NameType.Type.Content == type && x.Class.Name.Content == className).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.MethodRef(this, CreateClassRef(className), CreateNameType(name, type));
                AddConstant(existing);
            }
            return existing;
        }
        public Constants.InterfaceMethodRef CreateInterfaceMethodRef(string className, string name, string type) {
            Constants.InterfaceMethodRef existing = backward.Keys.Where(x => x is Constants.InterfaceMethodRef).Cast<Constants.InterfaceMethodRef>().Where(x => x.NameType.Name.Content == name && x.NameType.Type.Content == type && x.Class.Name.Content == className).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.InterfaceMethodRef(this, CreateClassRef(className), CreateNameType(name, type));
                AddConstant(existing);
            }
            return existing;
        }

        public Constants.FieldRef CreateFieldRef(string className, string name, string type) {
            Constants.FieldRef existing = backward.Keys.Where(x => x is Constants.FieldRef).Cast<Constants.FieldRef>().Where(x => x.NameType.Name.Content == name && x.NameType.Type.Content == type && x.Class.Name.Content == className).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.FieldRef(this, CreateClassRef(className), CreateNameType(name, type));
                AddConstant(existing);
            }
            return existing;
        }

        /// <summary>
        /// A new Long is given two slots by `AddConstant`.
        /// </summary>
        public Constants.Long CreateLong(long val) {
            Constants.Long existing = backward.Keys.Where(x => x is Constants.Long).Cast<Constants.Long>().Where(x => x.Content == val).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Long(this, val);
                AddConstant(existing);
            }
            return existing;
        }

        public Constants.Integer CreateInteger(int val) {
            Constants.Integer existing = backward.Keys.Where(x => x is Constants.Integer).Cast<Constants.Integer>().Where(x => x.Content == val).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Integer(this, val);
                AddConstant(existing);
            }
            return existing;
        }

        /// <summary>
        /// A new Double is given two slots by `AddConstant`, and matching uses `==` as in
        /// `ReplaceDouble`.
        /// </summary>
        public Constants.Double CreateDouble(double val) {
            Constants.Double existing = backward.Keys.Where(x => x is Constants.Double).Cast<Constants.Double>().Where(x => x.Content == val).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Double(this, val);
                AddConstant(existing);
            }
            return existing;
        }

        public Constants.Float CreateFloat(float val) {
            Constants.Float existing = backward.Keys.Where(x => x is Constants.Float).Cast<Constants.Float>().Where(x => x.Content == val).FirstOrDefault();
            if (existing == null) {
                existing = new Constants.Float(this, val);
                AddConstant(existing);
            }
            return existing;
        }
        #endregion Single constant



        /// <summary>
        /// Each distinct constant is yielded once, in dictionary order rather than slot order.
        /// </summary>
        public IEnumerator<Constant> GetEnumerator() {
            return backward.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return backward.Keys.GetEnumerator();
        }
    }
}
