/*
 * Models a type-check instruction tied to one Class entry in the owning class file's constant
 * pool. The constructor turns a pool index into that entry through the Class property, which also
 * registers this instruction with the constant via AddReference. Emit writes the entry's current
 * pool Number, so renumbering the pool changes the output without touching the instruction.
 * RedirectReference swaps in a replacement constant.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'instanceof' instruction
    /// </summary>
    public class InstanceOf : Instruction
    {
        /// <summary>
        /// Backing field; stays null until the constructor's assignment succeeds.
        /// </summary>
        Class _ref;
        public Class Class
        {
            get
            {
                if (_ref == null) throw new InvalidOperationException("Not initialized");
                return _ref;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                _ref = value;
                _ref.AddReference(this);
            }
        }

        /// <summary>
        /// Initializes metadata for a check whether an object is of a given type.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced Class in the owner class file's constant pool</param>
        public InstanceOf(JCode owner, ushort index)
            : base(owner, ByteCode.InstanceOf)
        {
            // If the pool entry is not a Class, 'as' yields null and the setter throws
            // ArgumentNullException.
            this.Class = owner.ClassFile.Constants[index] as Class;
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            var index = Helpers.ToBytesBE(this.Class.Number);
            return new byte[] { (byte)ByteCode.InstanceOf, index[0], index[1] };
        }

        public override string ToString()
        {
            return string.Format("InstanceOf {0}", this.Class.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            // Reads the field, not the property, so enumeration does not throw while unset.
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (Object.ReferenceEquals(orig, this.Class))
            {
                this.Class = (Class)current;
            }
        }
    }
}
