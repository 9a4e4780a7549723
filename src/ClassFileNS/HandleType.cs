/*
 * The kind of a MethodHandle constant, stored in one byte; these are plain values from 1 to 9, so
 * exactly one applies.
 */
namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// reference_kind of a MethodHandle constant.
    /// </summary>
    public enum HandleType : byte
    {
        GetField = 1,
        GetStatic = 2,
        PutField = 3,
        PutStatic = 4,
        InvokeVirtual = 5,
        InvokeStatic = 6,
        InvokeSpecial = 7,
        NewInvokeSpecial = 8,
        InvokeInterface = 9
    }
}
