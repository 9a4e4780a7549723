using System;

namespace JavaBytecodeEditor.Panels {
    /// <summary>
    /// 编辑面板基类
    /// </summary>
    public class EditPanel : System.Windows.Forms.UserControl {
        /// <summary>
        /// 更新事件触发
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// 触发更新，通知当前视图内容发生了修改，需要更新界面
        /// </summary>
        public void SignalUpdate() => Updated?.Invoke(null, null);
    }
}
