/*
 * The editor for a class file's header. The constructor copies the version, the access flags, this
 * class, the superclass and the interfaces into the controls. Save writes the flags, the class
 * names and the interface list back into the same ClassFile and then calls SignalUpdate. A class
 * with no superclass keeps none: that box is disabled, and save leaves the superclass alone.
 */
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Constants;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace JavaBytecodeEditor.Panels {
    /// <summary>
    /// 类信息编辑面板
    /// </summary>
    public class ClassInfo : EditPanel {
        /// <summary>
        /// The class file being edited; save changes it in place.
        /// </summary>
        private readonly ClassFile cf;

        public ClassInfo(ClassFile cf) {
            InitializeComponent();
            this.cf = cf;
            // Shown as major.minor, for example "52.0"; it is display only and is never written
            // back.
            lblVersion.Text = string.Format("{0}.{1}", cf.VersionMajor, cf.VersionMinor);
            cbPublic.Checked = cf.Access.HasFlag(ClassAccess.Public);
            cbFinal.Checked = cf.Access.HasFlag(ClassAccess.Final);
            cbSuper.Checked = cf.Access.HasFlag(ClassAccess.Super);
            cbInterface.Checked = cf.Access.HasFlag(ClassAccess.Interface);
            cbAbstract.Checked = cf.Access.HasFlag(ClassAccess.Abstract);
            cbSynthetic.Checked = cf.Access.HasFlag(ClassAccess.Synthetic);
            cbAnnotation.Checked = cf.Access.HasFlag(ClassAccess.Annotation);
            cbEnum.Checked = cf.Access.HasFlag(ClassAccess.Enum);
            tbThisClass.Text = cf.ThisClass.Name.Content;
            // java/lang/Object has no superclass, and the class file keeps none whatever is typed.
            if (cf.SuperClass != null) {
                tbSuperClass.Text = cf.SuperClass.Name.Content;
            } else {
                tbSuperClass.Enabled = false;
            }
            // One interface name per line, in the class file's order.
            tbInterfaces.Lines = cf.Interfaces.Select(i => i.Name.Content).ToArray();
        }

        /// <summary>
        /// Access is rebuilt from the boxes. Classes are pointed at Class constants made from the
        /// names; interfaces missing from the list are removed and new names are added.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e) {
            // Clears every flag and then ORs in each ticked box; for example, Public and Super
            // give 0x0001 | 0x0020 = 0x0021.
            cf.Access = 0;
            if (cbPublic.Checked) { cf.Access |= ClassAccess.Public; }
            if (cbFinal.Checked) { cf.Access |= ClassAccess.Final; }
            if (cbSuper.Checked) { cf.Access |= ClassAccess.Super; }
            if (cbInterface.Checked) { cf.Access |= ClassAccess.Interface; }
            if (cbAbstract.Checked) { cf.Access |= ClassAccess.Abstract; }
            if (cbSynthetic.Checked) { cf.Access |= ClassAccess.Synthetic; }
            if (cbAnnotation.Checked) { cf.Access |= ClassAccess.Annotation; }
            if (cbEnum.Checked) { cf.Access |= ClassAccess.Enum; }
            // Points ThisClass at a Class constant made from the typed name, even when the name is
            // unchanged.
            cf.ThisClass = cf.Constants.CreateClassRef(tbThisClass.Text);
            // Only a class that already had a superclass gets one, matching the disabled box.
            if (cf.SuperClass != null) {
                cf.SuperClass = cf.Constants.CreateClassRef(tbSuperClass.Text);
            }
            // Trimmed, non-blank names; a name typed twice counts once.
            HashSet<string> names = new HashSet<string>(tbInterfaces.Lines.Select(l => l.Trim()).Where(l => l.Length > 0));
            // Loops over a copy, because RemoveInterface changes the collection during the loop.
            // Each kept name is taken out of the set, so only new names remain afterwards. For
            // example, with interfaces A and B and text "B, C", A is removed, B is kept and C is
            // added.
            foreach (Class intf in cf.Interfaces.ToList()) {
                if (!names.Remove(intf.Name.Content)) {
                    cf.RemoveInterface(intf);
                }
            }
            foreach (string name in names) {
                cf.AddInterface(cf.Constants.CreateClassRef(name));
            }
            SignalUpdate();
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the designer's component container along with the control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column 0 (60 px) holds the labels. Rows: version, modifier boxes, this class, super
        /// class, interfaces (one name per line) and save.
        /// </summary>
        private void InitializeComponent() {
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            lblVersion = new Label();
            label2 = new Label();
            flowLayoutPanel1 = new FlowLayoutPanel();
            cbPublic = new CheckBox();
            cbFinal = new CheckBox();
            cbSuper = new CheckBox();
            cbInterface = new CheckBox();
            cbAbstract = new CheckBox();
            cbSynthetic = new CheckBox();
            cbAnnotation = new CheckBox();
            cbEnum = new CheckBox();
            label3 = new Label();
            tbThisClass = new TextBox();
            label4 = new Label();
            tbSuperClass = new TextBox();
            label5 = new Label();
            tbInterfaces = new TextBox();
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
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(lblVersion, 1, 0);
            tableLayoutPanel1.Controls.Add(label2, 0, 1);
            tableLayoutPanel1.Controls.Add(flowLayoutPanel1, 1, 1);
            tableLayoutPanel1.Controls.Add(label3, 0, 2);
            tableLayoutPanel1.Controls.Add(tbThisClass, 1, 2);
            tableLayoutPanel1.Controls.Add(label4, 0, 3);
            tableLayoutPanel1.Controls.Add(tbSuperClass, 1, 3);
            tableLayoutPanel1.Controls.Add(label5, 0, 4);
            tableLayoutPanel1.Controls.Add(tbInterfaces, 1, 4);
            tableLayoutPanel1.Controls.Add(btnSave, 1, 5);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 7;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(400, 300);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Name = "label1";
            label1.Size = new Size(29, 12);
            label1.TabIndex = 0;
            label1.Text = "版本";
            // 
            // lblVersion
            // 
            lblVersion.Anchor = AnchorStyles.Left;
            lblVersion.AutoSize = true;
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new Size(29, 12);
            lblVersion.TabIndex = 1;
            // 
            // label2
            // 
            label2.Anchor = AnchorStyles.Right;
            label2.AutoSize = true;
            label2.Name = "label2";
            label2.Size = new Size(29, 12);
            label2.TabIndex = 2;
            label2.Text = "属性";
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Anchor = AnchorStyles.Left;
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowLayoutPanel1.Controls.Add(cbPublic);
            flowLayoutPanel1.Controls.Add(cbFinal);
            flowLayoutPanel1.Controls.Add(cbSuper);
            flowLayoutPanel1.Controls.Add(cbInterface);
            flowLayoutPanel1.Controls.Add(cbAbstract);
            flowLayoutPanel1.Controls.Add(cbSynthetic);
            flowLayoutPanel1.Controls.Add(cbAnnotation);
            flowLayoutPanel1.Controls.Add(cbEnum);
            flowLayoutPanel1.MaximumSize = new Size(320, 0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.TabIndex = 3;
            // 
            // cbPublic
            // 
            cbPublic.AutoSize = true;
            cbPublic.Name = "cbPublic";
            cbPublic.TabIndex = 0;
            cbPublic.Text = "公共";
            cbPublic.UseVisualStyleBackColor = true;
            // 
            // cbFinal
            // 
            cbFinal.AutoSize = true;
            cbFinal.Name = "cbFinal";
            cbFinal.TabIndex = 1;
            cbFinal.Text = "不可继承";
            cbFinal.UseVisualStyleBackColor = true;
            // 
            // cbSuper
            // 
            cbSuper.AutoSize = true;
            cbSuper.Name = "cbSuper";
            cbSuper.TabIndex = 2;
            cbSuper.Text = "超类调用";
            cbSuper.UseVisualStyleBackColor = true;
            // 
            // cbInterface
            // 
            cbInterface.AutoSize = true;
            cbInterface.Name = "cbInterface";
            cbInterface.TabIndex = 3;
            cbInterface.Text = "接口";
            cbInterface.UseVisualStyleBackColor = true;
            // 
            // cbAbstract
            // 
            cbAbstract.AutoSize = true;
            cbAbstract.Name = "cbAbstract";
            cbAbstract.TabIndex = 4;
            cbAbstract.Text = "抽象";
            cbAbstract.UseVisualStyleBackColor = true;
            // 
            // cbSynthetic
            // 
            cbSynthetic.AutoSize = true;
            cbSynthetic.Name = "cbSynthetic";
            cbSynthetic.TabIndex = 5;
            cbSynthetic.Text = "编译器产生";
            cbSynthetic.UseVisualStyleBackColor = true;
            // 
            // cbAnnotation
            // 
            cbAnnotation.AutoSize = true;
            cbAnnotation.Name = "cbAnnotation";
            cbAnnotation.TabIndex = 6;
            cbAnnotation.Text = "注解";
            cbAnnotation.UseVisualStyleBackColor = true;
            // 
            // cbEnum
            // 
            cbEnum.AutoSize = true;
            cbEnum.Name = "cbEnum";
            cbEnum.TabIndex = 7;
            cbEnum.Text = "枚举";
            cbEnum.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.Anchor = AnchorStyles.Right;
            label3.AutoSize = true;
            label3.Name = "label3";
            label3.Size = new Size(29, 12);
            label3.TabIndex = 4;
            label3.Text = "类名";
            // 
            // tbThisClass
            // 
            tbThisClass.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbThisClass.Name = "tbThisClass";
            tbThisClass.Size = new Size(334, 21);
            tbThisClass.TabIndex = 5;
            // 
            // label4
            // 
            label4.Anchor = AnchorStyles.Right;
            label4.AutoSize = true;
            label4.Name = "label4";
            label4.Size = new Size(29, 12);
            label4.TabIndex = 6;
            label4.Text = "父类";
            // 
            // tbSuperClass
            // 
            tbSuperClass.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbSuperClass.Name = "tbSuperClass";
            tbSuperClass.Size = new Size(334, 21);
            tbSuperClass.TabIndex = 7;
            // 
            // label5
            // 
            label5.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            label5.AutoSize = true;
            label5.Name = "label5";
            label5.Size = new Size(29, 12);
            label5.TabIndex = 8;
            label5.Text = "接口";
            // 
            // tbInterfaces
            // 
            tbInterfaces.Dock = DockStyle.Fill;
            tbInterfaces.Multiline = true;
            tbInterfaces.Name = "tbInterfaces";
            tbInterfaces.ScrollBars = ScrollBars.Vertical;
            tbInterfaces.TabIndex = 9;
            // 
            // btnSave
            // 
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 23);
            btnSave.TabIndex = 10;
            btnSave.Text = "保存";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // ClassInfo
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ClassInfo";
            Size = new Size(400, 300);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label lblVersion;
        private Label label2;
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox cbPublic;
        private CheckBox cbFinal;
        private CheckBox cbSuper;
        private CheckBox cbInterface;
        private CheckBox cbAbstract;
        private CheckBox cbSynthetic;
        private CheckBox cbAnnotation;
        private CheckBox cbEnum;
        private Label label3;
        private TextBox tbThisClass;
        private Label label4;
        private TextBox tbSuperClass;
        private Label label5;
        private TextBox tbInterfaces;
        private Button btnSave;

        #endregion
    }
}
