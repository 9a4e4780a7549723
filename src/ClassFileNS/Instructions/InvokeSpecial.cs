/*
 * Models an invokespecial call tied to one constant pool entry that may be either a MethodRef or
 * an InterfaceMethodRef, which is why the reference is held as the base Constant type. The Method
 * setter enforces the shared pool and the two allowed kinds, then registers the instruction with
 * the constant. The constructor and RedirectReference both assign through it. Emit writes the
 * entry's current pool Number.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// Instruction representing 'invokespecial' instruction
    /// </summary>
    public class InvokeSpecial : Instruction
    {
        Constant _ref;
        public Constant Method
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
                // The kind is checked here rather than by a cast, so an unsuitable entry fails
                // with 'Invalid constant type' instead of a null or cast error.
                if (value is MethodRef || value is InterfaceMethodRef)
                {
                    _ref = value;
                    _ref.AddReference(this);
                }
                else
                {
                    throw new ArgumentException("Invalid constant type", "value");
                }
            }
        }

        /// <summary>
        /// Initializes metadata for an invocation of an initializer, instance method,
        /// or superclass method.
        /// </summary>
        /// <param name="owner">Owner/context of the instruction</param>
        /// <param name="index">Index of referenced method in the owner class file's constant pool</param>
        public InvokeSpecial(JCode owner, ushort index)
            : base(owner, ByteCode.InvokeSpecial)
        {
            this.Method = owner.ClassFile.Constants[index];
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            var index = Helpers.ToBytesBE(this.Method.Number);
            // Three bytes: the opcode, then the two bytes Helpers.ToBytesBE gives for the pool
            // Number.
            return new byte[] { (byte)ByteCode.InvokeSpecial, index[0], index[1] };
        }

        public override string ToString()
        {
            return string.Format("InvokeSpecial {0}", this.Method.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return this._ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            if (Object.ReferenceEquals(orig, this.Method))
            {
                // No cast is needed because the setter itself rejects a replacement of the wrong
                // kind.
                this.Method = current;
            }
        }
    }
}
