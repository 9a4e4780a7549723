/*
 * A small modal search dialog. The caller shows it and checks for DialogResult.OK, which the OK
 * button or Enter sets, before reading the two properties. The properties read the controls
 * directly, so they give whatever is in them at the time of reading.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JavaBytecodeEditor {
    /// <summary>
    /// 查找对话框：输入要查找的文本，并选择是否区分大小写
    /// </summary>
    public class DialogueStringSearch : Form {
        public DialogueStringSearch() {
            InitializeComponent();
        }

        /// <summary>
        /// 要查找的文本
        /// </summary>
        public string SearchContent {
            // The text exactly as typed: it is not trimmed, and it may be empty.
            get { return tbContent.Text; }
        }

        /// <summary>
        /// 是否区分大小写
        /// </summary>
        public bool CaseSensitive {
            // True when the case-sensitive box is ticked; the box starts unticked.
            get { return cbCaseSensitive.Checked; }
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel are the form's accept and cancel buttons, so Enter and Esc close the
        /// dialog with their results.
        /// </summary>
        private void InitializeComponent() {
            label1 = new Label();
            tbContent = new TextBox();
            cbCaseSensitive = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 15);
            label1.Name = "label1";
            label1.Size = new Size(53, 12);
            label1.TabIndex = 0;
            label1.Text = "查找内容";
            // 
            // tbContent
            // 
            tbContent.Location = new Point(71, 12);
            tbContent.Name = "tbContent";
            tbContent.Size = new Size(241, 21);
            tbContent.TabIndex = 1;
            // 
            // cbCaseSensitive
            // 
            cbCaseSensitive.AutoSize = true;
            cbCaseSensitive.Location = new Point(71, 41);
            cbCaseSensitive.Name = "cbCaseSensitive";
            cbCaseSensitive.Size = new Size(72, 16);
            cbCaseSensitive.TabIndex = 2;
            cbCaseSensitive.Text = "区分大小写";
            cbCaseSensitive.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(156, 67);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 3;
            btnOK.Text = "确定";
            btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(237, 67);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "取消";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // DialogueStringSearch
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(324, 102);
            Controls.Add(label1);
            Controls.Add(tbContent);
            Controls.Add(cbCaseSensitive);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DialogueStringSearch";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "查找";
            ResumeLayout(false);
            PerformLayout();
        }

        private Label label1;
        private TextBox tbContent;
        private CheckBox cbCaseSensitive;
        private Button btnOK;
        private Button btnCancel;

        #endregion
    }
}
