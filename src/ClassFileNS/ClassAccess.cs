/*
 * Bit flags for a class's access_flags; the enum is ushort to match the 16-bit field, and flags
 * combine with bitwise OR.
 */
using System;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// access_flags of a class file.
    /// </summary>
    [Flags]
    public enum ClassAccess : ushort
    {
        Public = 0x0001,
        Final = 0x0010,
        Super = 0x0020,
        Interface = 0x0200,
        Abstract = 0x0400,
        Synthetic = 0x1000,
        Annotation = 0x2000,
        Enum = 0x4000
    }
}
