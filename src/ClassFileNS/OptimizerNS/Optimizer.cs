/*
 * Strips attributes from a parsed class file according to two keep flags. The class-level Run
 * cleans the class, then calls the Method and Field overloads, and the Method overload calls the
 * JCode overload for each code attribute it keeps. Each overload first collects doomed attributes
 * under their keys, then removes them in a second pass.
 */
using System.Collections.Generic;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using Microsoft.Collections.Extensions;

namespace JavaBytecodeEditor.ClassFileNS.OptimizerNS
{
    public static class Optimizer
    {
        public static void Run(ClassFile f, bool keepNonCritical, bool keepDebug)
        {
            // Removals are queued here rather than done in the loop, so f.Attributes is not
            // changed while it is being enumerated.
            var toRemove = new MultiValueDictionary<string, JAttribute>();
            foreach (var key in f.Attributes.Keys)
                foreach (var a in f.Attributes[key])
                {
                    // The else-if chain queues an attribute at most once, even if it matches more
                    // than one test; unknown attributes are queued whatever the flags say.
                    if (a is INonCriticalAttr && !keepNonCritical)
                        toRemove.Add(key, a);
                    else if (a is IDebugInfoAttr && !keepDebug)
                        toRemove.Add(key, a);
                    else if (a is JUnknownAttribute)
                        toRemove.Add(key, a);
                }
            // Each queued key and attribute pair is removed individually, so other attributes
            // under the same key stay.
            foreach (var c in toRemove)
                foreach (var a in c.Value)
                {
                    f.Attributes.Remove(c.Key, a);
                }
            // Methods and fields are cleaned with the same flags after the class's own attributes.
            foreach (var m in f.Methods) Run(m, keepNonCritical, keepDebug);
            foreach (var fl in f.Fields) Run(fl, keepNonCritical, keepDebug);
        }

        public static void Run(Field f, bool keepNonCritical, bool keepDebug)
        {
            var toRemove = new MultiValueDictionary<string, JAttribute>();
            foreach (var key in f.Attributes.Keys)
                foreach (var a in f.Attributes[key])
                {
                    if (a is INonCriticalAttr && !keepNonCritical)
                        toRemove.Add(key, a);
                    else if (a is IDebugInfoAttr && !keepDebug)
                        toRemove.Add(key, a);
                    else if (a is JUnknownAttribute)
                        toRemove.Add(key, a);
                }
            foreach (var c in toRemove)
                foreach (var a in c.Value)
                {
                    f.Attributes.Remove(c.Key, a);
                }
        }

        public static void Run(Method f, bool keepNonCritical, bool keepDebug)
        {
            var toRemove = new MultiValueDictionary<string, JAttribute>();
            foreach (var key in f.Attributes.Keys)
                foreach (var a in f.Attributes[key])
                {
                    if (a is INonCriticalAttr && !keepNonCritical)
                        toRemove.Add(key, a);
                    else if (a is IDebugInfoAttr && !keepDebug)
                        toRemove.Add(key, a);
                    else if (a is JUnknownAttribute)
                        toRemove.Add(key, a);
                    else if (a is JCode)
                        Run((JCode)a, keepNonCritical, keepDebug);
                }
            foreach (var c in toRemove)
                foreach (var a in c.Value)
                {
                    f.Attributes.Remove(c.Key, a);
                }
        }

        public static void Run(JCode f, bool keepNonCritical, bool keepDebug)
        {
            var toRemove = new MultiValueDictionary<string, JAttribute>();
            foreach (var key in f.Attributes.Keys)
                foreach (var a in f.Attributes[key])
                {
                    if (a is INonCriticalAttr && !keepNonCritical)
                        toRemove.Add(key, a);
                    else if (a is IDebugInfoAttr && !keepDebug)
                        toRemove.Add(key, a);
                    else if (a is JUnknownAttribute)
                        toRemove.Add(key, a);
                    else if (f.ClassFile.VersionMajor < 51 && key == "StackMapTable" && !keepNonCritical)
                        toRemove.Add(key, a);
                    else if (a is LocalVariableTable && (f.ClassFile.VersionMajor < 51 && !keepNonCritical || !(f.Attributes.ContainsKey("StackMapTable") || keepDebug)))
                        toRemove.Add(key, a);
                }
            // Nested code attributes are removed only after the scan has finished.
            foreach (var c in toRemove)
                foreach (var a in c.Value)
                {
                    f.Attributes.Remove(c.Key, a);
                }
        }
    }
}
