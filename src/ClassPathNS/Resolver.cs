/*
 * Builds a serializable in-memory summary of the classes held in a jar. Build parses every entry
 * whose file name ends in ".class" and turns it into a JClass. Each JClass copies its name,
 * superclass, access flags and interface names, plus lookup tables of fields and methods keyed by
 * name and descriptor. The summaries hold only strings and flags, keeping no link to the parsed
 * class file.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;

using JavaBytecodeEditor;
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Constants;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Instructions;

namespace JavaBytecodeEditor.ClassPathNS
{
    [Serializable]
    public class ClassPath
    {

    }

    [Serializable]
    public class CachedJarClassPath : ClassPath
    {
        public Dictionary<string, JClass> Classes = new Dictionary<string, JClass>();

        public void Build(ZipArchive jar)
        {
            foreach (var entry in jar.Entries)
            {
                // Only the entry's file name is tested, so directory entries and resources are
                // skipped.
                if (entry.Name.EndsWith(".class"))
                {
                    using (var s = entry.Open())
                    {
                        var file = new ClassFile(s, true);
                        var c = new JClass();

                        c.FromFile(file);
                        // Keyed by the class's internal name, not the jar path; a second class
                        // with the same name makes Dictionary.Add throw.
                        Classes.Add(c.Name, c);
                    }
                }
            }
        }
    }

    [Serializable]
    public class JClass
    {
        public string Name; // Full Name: foo/bar/baz/Dave[/Inner...]
        public string SuperName;
        public Dictionary<string, JField> Fields = new Dictionary<string, JField>();  // Filed;Type
        public Dictionary<string, JMethod> Methods = new Dictionary<string, JMethod>();  // Method+Signature
        public List<string> Interfaces = new List<string>();
        public ClassAccess Access;

        public void FromFile(ClassFile cf)
        {
            Name = cf.ThisClass.Name.Content;
            // A class with no superclass gets null.
            SuperName = cf.SuperClass == null ? null : cf.SuperClass.Name.Content;
            Access = cf.Access;

            foreach (var f in cf.Fields)
            {
                var field = new JField(this);
                field.FromFile(f);

                // Fields with the same name but different types stay apart, e.g. "count;I".
                Fields.Add(field.Name + ";" + field.Type, field);
            }
            foreach (var f in cf.Methods)
            {
                var method = new JMethod(this);
                method.FromFile(f);

                // Name and descriptor are joined directly, so overloads get distinct keys, e.g.
                // "main([Ljava/lang/String;)V"; an exact duplicate throws.
                Methods.Add(method.Name + method.Signature, method);
            }
            foreach (var f in cf.Interfaces)
            {
                Interfaces.Add(f.Name.Content);
            }
        }
    }

    [Serializable]
    public class JField
    {
        public readonly JClass Class;
        public string Name;
        public string Type;
        public FieldAccess Access;

        public JField(JClass parent)
        {
            this.Class = parent;
        }

        public void FromFile(Field f)
        {
            Name = f.Name.Content;
            Type = f.Type.Content;
            Access = f.Access;
        }
    }

    [Serializable]
    public class JMethod
    {
        public readonly JClass Class;
        public string Name;
        public string Signature;
        public MethodAccess Access;

        public JMethod(JClass parent)
        {
            this.Class = parent;
        }

        public void FromFile(Method f)
        {
            Name = f.Name.Content;
            Signature = f.Type.Content;
            Access = f.Access;
        }
    }
}
