using System.Collections.Generic;

namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// Anything that refers to constant pool entries: constants, attributes, instructions, class
    /// members and table entries. The pool finds its users through this interface.
    /// </summary>
    public interface IReferencer
    {
        /// <summary>
        /// Enumerates the constants this object refers to.
        /// </summary>
        IEnumerable<Constant> GetReferences();

        /// <summary>
        /// Moves every reference to <paramref name="orig"/> over to <paramref name="current"/>.
        /// </summary>
        void RedirectReference(Constant orig, Constant current);

        /// <summary>
        /// Describes this user for display.
        /// </summary>
        string FormatUser();
    }
}
