/*
 * Bit flags for a method's access_flags; the enum is ushort to match the 16-bit field, and any mix
 * of these values can be ORed together.
 */
using System;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// access_flags of a method.
    /// </summary>
    [Flags]
    public enum MethodAccess : ushort
    {
        Public = 0x0001,
        Private = 0x0002,
        Protected = 0x0004,
        Static = 0x0008,
        Final = 0x0010,
        Synchronized = 0x0020,
        Bridge = 0x0040,
        VarArgs = 0x0080,
        Native = 0x0100,
        Abstract = 0x0400,
        Strict = 0x0800,
        Synthetic = 0x1000
    }
}
