using FastColoredTextBoxNS;

using System;
using System.Windows.Forms;


using Be.Windows.Forms;

using JavaBytecodeEditor;
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Constants;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Instructions;
using JavaBytecodeEditor.ClassFileNS.Assembler;

namespace JavaBytecodeEditor.Panels
{
    public class EditPanel : UserControl
    {
        // Events
        public event Action Updated;

        public EditPanel()
        {
            // Clears subscribers on disposal so the event does not keep handlers alive after the
            // control is gone.
            this.Disposed += (a, b) => { Updated = null; };
        }

        protected void SignalUpdate()
        {
            // Nothing is raised when no handler is attached.
            if (Updated != null)
            {
                Updated();
            }
        }
    }
}
