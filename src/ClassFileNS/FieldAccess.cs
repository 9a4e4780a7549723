/*
 * Bit flags for a field's access_flags, stored as ushort to fit the 16-bit field; several can be
 * set together with OR.
 */
using System;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// access_flags of a field.
    /// </summary>
    [Flags]
    public enum FieldAccess : ushort
    {
        Public = 0x0001,
        Private = 0x0002,
        Protected = 0x0004,
        Static = 0x0008,
        Final = 0x0010,
        Volatile = 0x0040,
        Transient = 0x0080,
        Synthetic = 0x1000,
        Enum = 0x4000
    }
}
