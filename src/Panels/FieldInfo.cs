/*
 * Edits one class-file field: the constructor copies the field's access flags, name and type
 * descriptor into checkboxes and text boxes, the CheckedChanged handlers keep the boxes consistent
 * as the user clicks, and the save button writes everything back. Because the handlers are wired
 * in InitializeComponent, which the constructor calls first, each Checked assignment in the
 * constructor already runs them. Public, Protected and Private exclude one another, as do Final
 * and Volatile. Fields of an interface get fixed public, static and final flags with those boxes
 * locked. Nothing reaches the Field until Save is clicked, after which SignalUpdate is called.
 */
using JavaBytecodeEditor.ClassFileNS;
using System;
using System.Drawing;
using System.Windows.Forms;
namespace JavaBytecodeEditor.Panels {
    /// <summary>
    /// 字段编辑面板
    /// </summary>
    public class FieldInfo : EditPanel {
        /// <summary>
        /// The Field being edited; the handlers read its ClassFile.IsInterface to decide whether a
        /// box may be re-enabled.
        /// </summary>
        private readonly Field field;
        public FieldInfo(Field field) {
            InitializeComponent();
            this.field = field;
            tbName.Text = field.Name.Content;
            tbSignature.Text = field.Type.Content;
            // Each box is filled from its own flag, and the handlers on Public, Protected,
            // Private, Final and Volatile fire as soon as a box turns checked, so their locks are
            // already in place by the end of this list.
            cbPublic.Checked = field.Access.HasFlag(FieldAccess.Public);
            cbProtected.Checked = field.Access.HasFlag(FieldAccess.Protected);
            cbPrivate.Checked = field.Access.HasFlag(FieldAccess.Private);
            cbFinal.Checked = field.Access.HasFlag(FieldAccess.Final);
            cbEnum.Checked = field.Access.HasFlag(FieldAccess.Enum);
            cbStatic.Checked = field.Access.HasFlag(FieldAccess.Static);
            cbTransient.Checked = field.Access.HasFlag(FieldAccess.Transient);
            cbVolatile.Checked = field.Access.HasFlag(FieldAccess.Volatile);
            cbSynthetic.Checked = field.Access.HasFlag(FieldAccess.Synthetic);
            // Interface fields are forced to public, static and final. The chained assignment runs
            // right to left, so Final is checked first and its handler locks Volatile; then Public
            // is checked and its handler locks Private and Protected. Among the flags only
            // Synthetic stays editable.
            if (field.ClassFile.IsInterface) {
                cbPublic.Checked = cbStatic.Checked = cbFinal.Checked = true;
                cbEnum.Checked = cbPrivate.Checked = cbProtected.Checked = cbTransient.Checked = cbVolatile.Checked = false;
                cbPublic.Enabled = cbStatic.Enabled = cbFinal.Enabled = cbEnum.Enabled = cbPrivate.Enabled = cbProtected.Enabled = cbTransient.Enabled = cbVolatile.Enabled = false;
            }
        }

        #region AbstractCheck
        private void cbPublic_CheckedChanged(object sender, EventArgs e) {
            if (cbPublic.Checked) {
                if (cbPrivate.Checked) { cbPrivate.Checked = false; }
                if (cbProtected.Checked) { cbProtected.Checked = false; }
                cbPrivate.Enabled = false;
                cbProtected.Enabled = false;
            } else {
                // Unchecking Public frees Private and Protected unless the other of the two is
                // checked or the class is an interface, where both stay locked.
                cbPrivate.Enabled = !cbProtected.Checked && !field.ClassFile.IsInterface;
                cbProtected.Enabled = !cbPrivate.Checked && !field.ClassFile.IsInterface;
            }
        }

        private void cbProtected_CheckedChanged(object sender, EventArgs e) {
            if (cbProtected.Checked) {
                if (cbPublic.Checked) { cbPublic.Checked = false; }
                if (cbPrivate.Checked) { cbPrivate.Checked = false; }
                cbPublic.Enabled = false;
                cbPrivate.Enabled = false;
            } else {
                cbPrivate.Enabled = !cbPublic.Checked && !field.ClassFile.IsInterface;
                cbPublic.Enabled = !cbPrivate.Checked && !field.ClassFile.IsInterface;
            }
        }

        private void cbPrivate_CheckedChanged(object sender, EventArgs e) {
            if (cbPrivate.Checked) {
                if (cbPublic.Checked) { cbPublic.Checked = false; }
                if (cbProtected.Checked) { cbProtected.Checked = false; }
                cbPublic.Enabled = false;
                cbProtected.Enabled = false;
            } else {
                cbPublic.Enabled = !cbProtected.Checked && !field.ClassFile.IsInterface;
                cbProtected.Enabled = !cbPublic.Checked && !field.ClassFile.IsInterface;
            }
        }

        /// <summary>
        /// Final and Volatile exclude each other, and Volatile is only re-enabled outside
        /// interfaces.
        /// </summary>
        private void cbFinal_CheckedChanged(object sender, EventArgs e) {
            if (cbFinal.Checked) {
                if (cbVolatile.Checked) { cbVolatile.Checked = false; }
                cbVolatile.Enabled = false;
            } else {
                cbVolatile.Enabled = !field.ClassFile.IsInterface;
            }
        }

        private void cbVolatile_CheckedChanged(object sender, EventArgs e) {
            if (cbVolatile.Checked) {
                if (cbFinal.Checked) { cbFinal.Checked = false; }
                cbFinal.Enabled = false;
            } else {
                cbFinal.Enabled = !field.ClassFile.IsInterface;
            }
        }

        #endregion

        private void btnSave_Click(object sender, EventArgs e) {
            // Access is rebuilt from zero, so only checked flags are saved and any bit with no box
            // on this panel is cleared.
            field.Access = 0;
            if (cbPublic.Checked) { field.Access |= FieldAccess.Public; }
            if (cbProtected.Checked) { field.Access |= FieldAccess.Protected; }
            if (cbPrivate.Checked) { field.Access |= FieldAccess.Private; }
            if (cbFinal.Checked) { field.Access |= FieldAccess.Final; }
            if (cbEnum.Checked) { field.Access |= FieldAccess.Enum; }
            if (cbStatic.Checked) { field.Access |= FieldAccess.Static; }
            if (cbTransient.Checked) { field.Access |= FieldAccess.Transient; }
            if (cbVolatile.Checked) { field.Access |= FieldAccess.Volatile; }
            if (cbSynthetic.Checked) { field.Access |= FieldAccess.Synthetic; }
            // Name and type are pointed at the constant-pool entries that CreateUtf8 returns for
            // the current text.
            field.Name = field.ClassFile.Constants.CreateUtf8(tbName.Text);
            field.Type = field.ClassFile.Constants.CreateUtf8(tbSignature.Text);
            SignalUpdate();
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            tableLayoutPanel1 = new TableLayoutPanel();
            label2 = new Label();
            flowLayoutPanel1 = new FlowLayoutPanel();
            cbPublic = new CheckBox();
            cbProtected = new CheckBox();
            cbPrivate = new CheckBox();
            cbStatic = new CheckBox();
            cbFinal = new CheckBox();
            cbVolatile = new CheckBox();
            cbTransient = new CheckBox();
            cbSynthetic = new CheckBox();
            cbEnum = new CheckBox();
            label3 = new Label();
            label4 = new Label();
            tbName = new TextBox();
            tbSignature = new TextBox();
            btnSave = new Button();
            tableLayoutPanel1.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(label2, 0, 0);
            tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 1, 0);
            tableLayoutPanel1.Controls.Add(label3, 0, 1);
            tableLayoutPanel1.Controls.Add(label4, 0, 2);
            tableLayoutPanel1.Controls.Add(tbName, 1, 1);
            tableLayoutPanel1.Controls.Add(tbSignature, 1, 2);
            tableLayoutPanel1.Controls.Add(btnSave, 1, 3);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 5;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(400, 300);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // label2
            // 
            label2.Anchor = AnchorStyles.Right;
            label2.AutoSize = true;
            label2.Location = new Point(28, 24);
            label2.Name = "label2";
            label2.Size = new Size(29, 12);
            label2.TabIndex = 3;
            label2.Text = "属性";
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Anchor = AnchorStyles.Left;
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowLayoutPanel1.Controls.Add(cbPublic);
            flowLayoutPanel1.Controls.Add(cbProtected);
            flowLayoutPanel1.Controls.Add(cbPrivate);
            flowLayoutPanel1.Controls.Add(cbStatic);
            flowLayoutPanel1.Controls.Add(cbFinal);
            flowLayoutPanel1.Controls.Add(cbVolatile);
            flowLayoutPanel1.Controls.Add(cbTransient);
            flowLayoutPanel1.Controls.Add(cbSynthetic);
            flowLayoutPanel1.Controls.Add(cbEnum);
            flowLayoutPanel1.Location = new Point(63, 8);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(300, 44);
            flowLayoutPanel1.TabIndex = 4;
            // 
            // cbPublic
            // 
            cbPublic.AutoSize = true;
            cbPublic.Location = new Point(3, 3);
            cbPublic.Name = "cbPublic";
            cbPublic.Size = new Size(48, 16);
            cbPublic.TabIndex = 0;
            cbPublic.Text = "公共";
            cbPublic.UseVisualStyleBackColor = true;
            cbPublic.CheckedChanged += new EventHandler(cbPublic_CheckedChanged);
            // 
            // cbProtected
            // 
            cbProtected.AutoSize = true;
            cbProtected.Location = new Point(57, 3);
            cbProtected.Name = "cbProtected";
            cbProtected.Size = new Size(60, 16);
            cbProtected.TabIndex = 3;
            cbProtected.Text = "受保护";
            cbProtected.UseVisualStyleBackColor = true;
            cbProtected.CheckedChanged += new EventHandler(cbProtected_CheckedChanged);
            // 
            // cbPrivate
            // 
            cbPrivate.AutoSize = true;
            cbPrivate.Location = new Point(123, 3);
            cbPrivate.Name = "cbPrivate";
            cbPrivate.Size = new Size(48, 16);
            cbPrivate.TabIndex = 6;
            cbPrivate.Text = "私有";
            cbPrivate.UseVisualStyleBackColor = true;
            cbPrivate.CheckedChanged += new EventHandler(cbPrivate_CheckedChanged);
            // 
            // cbStatic
            // 
            cbStatic.AutoSize = true;
            cbStatic.Location = new Point(177, 3);
            cbStatic.Name = "cbStatic";
            cbStatic.Size = new Size(48, 16);
            cbStatic.TabIndex = 4;
            cbStatic.Text = "静态";
            cbStatic.UseVisualStyleBackColor = true;
            // 
            // cbFinal
            // 
            cbFinal.AutoSize = true;
            cbFinal.Location = new Point(231, 3);
            cbFinal.Name = "cbFinal";
            cbFinal.Size = new Size(48, 16);
            cbFinal.TabIndex = 1;
            cbFinal.Text = "只读";
            cbFinal.UseVisualStyleBackColor = true;
            cbFinal.CheckedChanged += new EventHandler(cbFinal_CheckedChanged);
            // 
            // cbVolatile
            // 
            cbVolatile.AutoSize = true;
            cbVolatile.Location = new Point(3, 25);
            cbVolatile.Name = "cbVolatile";
            cbVolatile.Size = new Size(60, 16);
            cbVolatile.TabIndex = 7;
            cbVolatile.Text = "不缓存";
            cbVolatile.UseVisualStyleBackColor = true;
            cbVolatile.CheckedChanged += new EventHandler(cbVolatile_CheckedChanged);
            // 
            // cbTransient
            // 
            cbTransient.AutoSize = true;
            cbTransient.Location = new Point(69, 25);
            cbTransient.Name = "cbTransient";
            cbTransient.Size = new Size(72, 16);
            cbTransient.TabIndex = 2;
            cbTransient.Text = "不序列化";
            cbTransient.UseVisualStyleBackColor = true;
            // 
            // cbSynthetic
            // 
            cbSynthetic.AutoSize = true;
            cbSynthetic.Location = new Point(147, 25);
            cbSynthetic.Name = "cbSynthetic";
            cbSynthetic.Size = new Size(84, 16);
            cbSynthetic.TabIndex = 5;
            cbSynthetic.Text = "编译器产生";
            cbSynthetic.UseVisualStyleBackColor = true;
            // 
            // cbEnum
            // 
            cbEnum.AutoSize = true;
            cbEnum.Location = new Point(237, 25);
            cbEnum.Name = "cbEnum";
            cbEnum.Size = new Size(60, 16);
            cbEnum.TabIndex = 8;
            cbEnum.Text = "枚举项";
            cbEnum.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Right;
            label3.AutoSize = true;
            label3.Location = new Point(16, 69);
            label3.Name = "label3";
            label3.Size = new Size(41, 12);
            label3.TabIndex = 5;
            label3.Text = "字段名";
            // 
            // label4
            // 
            label4.Anchor = AnchorStyles.Right;
            label4.AutoSize = true;
            label4.Location = new Point(4, 99);
            label4.Name = "label4";
            label4.Size = new Size(53, 12);
            label4.TabIndex = 7;
            label4.Text = "类型签名";
            // 
            // tbName
            // 
            tbName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbName.Location = new Point(63, 64);
            tbName.Name = "tbName";
            tbName.Size = new Size(334, 21);
            tbName.TabIndex = 6;
            // 
            // tbSignature
            // 
            tbSignature.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbSignature.Location = new Point(63, 94);
            tbSignature.Name = "tbSignature";
            tbSignature.Size = new Size(334, 21);
            tbSignature.TabIndex = 8;
            // 
            // btnSave
            // 
            btnSave.Location = new Point(63, 123);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 23);
            btnSave.TabIndex = 13;
            btnSave.Text = "保存";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // FieldInfo
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "FieldInfo";
            Size = new Size(400, 300);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        private TableLayoutPanel tableLayoutPanel1;
        private Label label2;
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox cbPublic;
        private CheckBox cbPrivate;
        private CheckBox cbProtected;
        private CheckBox cbStatic;
        private CheckBox cbFinal;
        private CheckBox cbVolatile;
        private CheckBox cbSynthetic;
        private CheckBox cbTransient;
        private CheckBox cbEnum;
        private Label label3;
        private Label label4;
        private TextBox tbName;
        private TextBox tbSignature;
        private Button btnSave;

        #endregion
    }
}
