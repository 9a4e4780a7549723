/*
 * Reads a named .class file from the test assembly's base directory and parses it into a
 * ClassFile; the assembly attribute runs all tests one at a time.
 */
using System.IO;
using JavaBytecodeEditor.ClassFileNS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JavaBytecodeEditor.Tests
{
    /// <summary>
    /// The class files under tests/data, copied beside the test assembly.
    /// </summary>
    static class TestData
    {
        public static byte[] Bytes(string name)
        {
            return File.ReadAllBytes(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name + ".class"));
        }

        public static ClassFile Load(string name)
        {
            // Each call reads the file again and builds a new ClassFile, so tests can change it
            // freely.
            using (var s = new MemoryStream(Bytes(name)))
            {
                return new ClassFile(s, false);
            }
        }
    }
}
