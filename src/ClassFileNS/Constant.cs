/*
 * Base for every constant pool entry, giving each one a tag, an owning pool, a pool number and
 * hooks for serialization and formatting. Constants also keep a weak list of the objects that
 * refer to them. Referencers call AddReference, and GetReferencers prunes that list by asking each
 * one, through IReferencer.GetReferences, whether it still points at this exact instance. Equality
 * is value-based through the abstract Equals, which the == operator uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JavaBytecodeEditor.ClassFileNS
{
    public abstract class Constant : IReferencer
    {
        /// <summary>
        /// An unsigned 8-bit integer indicating the type of constant.
        /// </summary>
        public abstract byte Tag { get; }

        public ConstantPool Pool { get; protected set; }

        public ushort Number
        {
            get
            {
                try
                {
                    // Any failure of the pool lookup, such as a constant that is not in the pool,
                    // yields 0 instead of throwing.
                    return Pool[this];
                }
                catch
                {
                    return 0;
                }
            }
        }

        protected Constant(ConstantPool pool)
        {
            if (pool == null)
                throw new ArgumentNullException("pool");
            Pool = pool;
        }

        /// <summary>
        /// This must be the same as the value written.
        /// </summary>
        public abstract byte[] Emit();

        public abstract override bool Equals(object obj);
        public abstract override int GetHashCode();

        public abstract override string ToString();
        public abstract string Explain();
        public abstract string Format();

        IEnumerable<Constant> IReferencer.GetReferences()
        {
            return this.GetReferences();
        }

        /// <summary>
        /// Weak references stop this constant from keeping an otherwise unreachable referencer
        /// alive. WeakReference does not compare targets, so adding the same referencer twice
        /// stores two entries.
        /// </summary>
        private HashSet<WeakReference<IReferencer>> referencers = new HashSet<WeakReference<IReferencer>>();

        public IReadOnlyCollection<IReferencer> GetReferencers()
        {
            HashSet<IReferencer> referencers = new HashSet<IReferencer>();
            List<WeakReference<IReferencer>> toRemove = new List<WeakReference<IReferencer>>();
            IReferencer target;
            foreach (var r in this.referencers)
            {
                if (r.TryGetTarget(out target))
                {
                    // Reference equality is used because Equals is value-based, so only this exact
                    // instance counts, not an equal one.
                    if (!referencers.Contains(target) && ((IEnumerable<object>)target.GetReferences()).Contains<object>(this, ReferenceEqualityComparer.Default)) //Still referenced?
                    {
                        if (target is Constant)
                        {
                            // A constant that refers to this one only counts while it is itself
                            // referenced, checked recursively, and unused ones are pruned from the
                            // list.
                            if (!(target as Constant).GetReferencers().Any()) //Referencing constant no longer used?
                            {
                                toRemove.Add(r); //...yes, this can prevent deadlock.
                            }
                            else
                            {
                                referencers.Add(target);
                            }
                        }
                        else
                        {
                            referencers.Add(target);
                        }
                    }
                    else
                    {
                        toRemove.Add(r); //Duplicate or redirected; remove it.
                    }
                }
                else
                {
                    toRemove.Add(r); //Dead reference; remove it.
                }
            }
            // Pruning happens after the loop because the set cannot be changed while it is being
            // enumerated.
            foreach (var item in toRemove)
                this.referencers.Remove(item);
            return new ReadOnlyWrapper<IReferencer>(referencers);
        }

        public void AddReference(IReferencer referencer)
        {
            this.referencers.Add(new WeakReference<IReferencer>(referencer));
        }

        protected abstract IEnumerable<Constant> GetReferences();

        internal abstract void PopulateReference();

        internal abstract void RedirectReference(Constant orig, Constant current);

        public static bool operator ==(Constant a, Constant b)
        {
            // Two nulls are equal, a non-null left side defers to its Equals, and a null left side
            // with a non-null right side is unequal.
            if ((object)a == null && (object)b == null)
                return true;
            else if ((object)a != null)
                return a.Equals(b);
            else
                return false;
        }

        public static bool operator !=(Constant a, Constant b)
        {
            return !(a == b);
        }

        void IReferencer.RedirectReference(Constant orig, Constant current)
        {
            RedirectReference(orig, current);
        }

        public string FormatUser()
        {
            return Format();
        }
    }
}
