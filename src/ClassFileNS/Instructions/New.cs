/*
 * Models the JVM new instruction, which names a class constant from the same pool. The Class
 * setter validates the constant and registers this instruction as one of its referencers.
 * GetReferences and RedirectReference let the pool enumerate and swap that reference, and Emit
 * writes three bytes.
 */
using System;
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;

namespace JavaBytecodeEditor.ClassFileNS.Instructions
{
    /// <summary>
    /// クラスの新規オブジェクトを生成する。
    /// 開始が0xBBで示される。
    /// </summary>
    public class New : Instruction
    {
        private JavaBytecodeEditor.ClassFileNS.Constants.Class _ref = null;
        public JavaBytecodeEditor.ClassFileNS.Constants.Class Class
        {
            get
            {
                if (_ref == null) throw new InvalidOperationException("Not initialized");
                return _ref;
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                // Rejects constants from any other pool with ArgumentException, so the emitted
                // index always points into this class file.
                if (value.Pool != Code.ClassFile.Constants) throw new ArgumentException("Pool mismatch", "value");
                _ref = value;
                _ref.AddReference(this);
            }
        }

        public New(JCode owner, ushort index)
            : base(owner, ByteCode.New)
        {
            // The cast throws InvalidCastException if the entry at index is not a Class constant.
            this.Class = (JavaBytecodeEditor.ClassFileNS.Constants.Class)owner.ClassFile.Constants[index];
        }

        public override byte[] Emit(ushort offset, Dictionary<ushort, LabelPatchInfo> labelPatch)
        {
            byte[] tmp = Helpers.ToBytesBE(Class.Number);
            // Opcode followed by the class constant's number as two big-endian bytes.
            return new byte[] { (byte)ByteCode.New, tmp[0], tmp[1] };
        }

        public override string ToString()
        {
            return string.Format("New {0}", Class.Explain());
        }

        protected override IEnumerable<Constant> GetReferences()
        {
            yield return _ref;
        }

        protected override void RedirectReference(Constant orig, Constant current)
        {
            // Only a matching constant is replaced, through the setter, so current must come from
            // the same pool.
            if (object.ReferenceEquals(orig, this.Class))
            {
                this.Class = (JavaBytecodeEditor.ClassFileNS.Constants.Class)current;
            }
        }
    }
}
