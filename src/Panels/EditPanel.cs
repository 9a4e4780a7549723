/*
 * Base control for edit panels, exposing an Updated event that derived panels raise through
 * SignalUpdate when their content changes. Disposing the panel clears all subscribers so it no
 * longer holds them.
 */
using System;
using System.Windows.Forms;

using JavaBytecodeEditor;
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Constants;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Instructions;
using JavaBytecodeEditor.ClassFileNS.Assembler;

namespace JavaBytecodeEditor.Panels
{
    /// <summary>
    /// 编辑面板基类
    /// </summary>
    public class EditPanel : UserControl
    {
        /// <summary>
        /// 更新事件触发
        /// </summary>
        public event Action Updated;

        public EditPanel()
        {
            // Dropping the handlers on dispose means a disposed panel can no longer call back into
            // listeners.
            this.Disposed += (a, b) => { Updated = null; };
        }

        /// <summary>
        /// 触发更新，通知当前视图内容发生了修改，需要更新界面
        /// </summary>
        protected void SignalUpdate()
        {
            // Raising with no subscribers is skipped, so calling this before any handler is
            // attached is harmless.
            if (Updated != null)
            {
                Updated();
            }
        }
    }
}
