namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// Marks an attribute that only carries debugging information.
    /// </summary>
    public interface IDebugInfoAttr
    {
    }
}
