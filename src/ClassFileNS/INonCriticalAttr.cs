namespace JavaBytecodeEditor.ClassFileNS
{
    /// <summary>
    /// Marks an attribute the JVM does not need to run the class; the optimizer may remove it.
    /// </summary>
    public interface INonCriticalAttr
    {
    }
}
