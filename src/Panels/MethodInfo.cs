/*
 * Edits one class-file method's access flags, name and descriptor, keeping the checkboxes within
 * the combinations the handlers allow. The constructor records whether the class is an interface
 * of version 52 or later, fills the boxes and text from the Method, then locks boxes that
 * interfaces may not use. Exclusion is spread across handlers: the access boxes exclude one
 * another, Abstract is kept apart from Private, Static, Final, Synchronized, Native and Strict
 * through cbAbstract_CheckedChanged and cbAbstract_Conflict, and tbName_TextChanged applies the
 * locks for "<init>" and for "<clinit>" with "()V". Save rebuilds Access, name and signature, then
 * calls SignalUpdate.
 */
using JavaBytecodeEditor.ClassFileNS;
using System;
using System.Linq;
using System.Windows.Forms;
using static JavaBytecodeEditor.ClassFileNS.MethodAccess;

namespace JavaBytecodeEditor.Panels
{
    /// <summary>
    /// 方法编辑面板
    /// Edits one method's access flags, name and signature. Every checkbox handler is wired in
    /// InitializeComponent, so each change to Checked below also runs those handlers.
    /// </summary>
    public class MethodInfo : EditPanel
    {
        /// <summary>
        /// The Method being edited; the handlers read its ClassFile to know whether interface rules
        /// apply.
        /// </summary>
        private Method method;
        /// <summary>
        /// True for interfaces with VersionMajor 52 or higher; it lets Public, Private and Abstract
        /// unlock where older interfaces keep them locked.
        /// </summary>
        bool isJava8Interface = false;
        /// <summary>
        /// While set, the unlock paths below leave Static, Final, Synchronized, Native and Abstract
        /// disabled. A regular name clears it again.
        /// </summary>
        bool isInit = false; // <init> has special restrictions

        public MethodInfo(Method m)
        {
            InitializeComponent();
            method = m;
            // Set before the boxes are filled, because their handlers read it.
            if (m.ClassFile.IsInterface && m.ClassFile.VersionMajor >= 52) // Java 8
            {
                isJava8Interface = true; // interface methods may be anything except protected or native
            }

            // Fill in visual elements from Method instance
            cbPublic.Checked = m.Access.HasFlag(Public);
            cbPrivate.Checked = m.Access.HasFlag(Private);
            cbProtected.Checked = m.Access.HasFlag(Protected);
            cbStatic.Checked = m.Access.HasFlag(Static);
            cbFinal.Checked = m.Access.HasFlag(Final);
            cbSynchronized.Checked = m.Access.HasFlag(Synchronized);
            cbBridge.Checked = m.Access.HasFlag(Bridge);
            cbVarArgs.Checked = m.Access.HasFlag(VarArgs);
            cbNative.Checked = m.Access.HasFlag(Native);
            cbAbstract.Checked = m.Access.HasFlag(Abstract);
            cbStrict.Checked = m.Access.HasFlag(Strict);
            cbSynthetic.Checked = m.Access.HasFlag(Synthetic);

            // Setting the name runs tbName_TextChanged while the signature box is still empty, so
            // a "<clinit>" method first takes the regular-name path; setting the signature on the
            // next line runs the handler again with both texts, and only then are the
            // static-initializer locks applied.
            tbName.Text = m.Name.Content;
            tbSignature.Text = m.Type.Content;

            // Turn off buttons that don't apply to current state
            if (m.ClassFile.IsInterface) // deal with interfaces
            {
                // Interface methods lose Protected, Final, Synchronized and Native whatever their
                // stored flags were.
                cbProtected.Enabled = cbFinal.Enabled = cbSynchronized.Enabled = cbNative.Enabled = false;
                cbProtected.Checked = cbFinal.Checked = cbSynchronized.Checked = cbNative.Checked = false;
                // The static initializer keeps the locks its name set above.
                if (m.ClassFile.VersionMajor < 52 && !(tbName.Text == "<clinit>" && tbSignature.Text == "()V")) // before Java 8
                {
                    // Right to left: checking Abstract runs its handler, which clears and locks
                    // Private, Static, Final, Synchronized, Native and Strict; then Public is
                    // checked.
                    cbPublic.Enabled = cbAbstract.Enabled = false;
                    cbPublic.Checked = cbAbstract.Checked = true; // force interface methods to be public and abstract
                }
            }
        }

        // Keep Public, Private and Protected mutually exclusive
        private void cbPublic_CheckedChanged(object sender, EventArgs e)
        {
            if (cbPublic.Checked)
            {
                if (cbPrivate.Checked) cbPrivate.Checked = false;
                if (cbProtected.Checked) cbProtected.Checked = false;
                cbPrivate.Enabled = cbProtected.Enabled = false; // lock these buttons if Public is checked
            }
            else
            {
                // Private may come back in classes and in version-52+ interfaces; Protected only
                // outside interfaces.
                cbPrivate.Enabled = !cbProtected.Checked && (!method.ClassFile.IsInterface || isJava8Interface);
                cbProtected.Enabled = !cbPrivate.Checked && !method.ClassFile.IsInterface;
            }
        }
        private void cbProtected_CheckedChanged(object sender, EventArgs e)
        {
            if (cbProtected.Checked)
            {
                if (cbPublic.Checked) cbPublic.Checked = false;
                if (cbPrivate.Checked) cbPrivate.Checked = false;
                cbPublic.Enabled = cbPrivate.Enabled = false;
            }
            else
            {
                cbPrivate.Enabled = !cbPublic.Checked && (!method.ClassFile.IsInterface || isJava8Interface);
                cbPublic.Enabled = !cbPrivate.Checked && (!method.ClassFile.IsInterface || isJava8Interface);
            }
        }
        private void cbPrivate_CheckedChanged(object sender, EventArgs e)
        {
            if (cbPrivate.Checked)
            {
                if (cbPublic.Checked) cbPublic.Checked = false;
                if (cbProtected.Checked) cbProtected.Checked = false;
                if (cbAbstract.Checked) cbAbstract.Checked = false; // ACC_PRIVATE & ACC_ABSTRACT is not legal
                cbPublic.Enabled = cbProtected.Enabled = cbAbstract.Enabled = false;
            }
            else
            {
                // Abstract is unlocked only when Protected is also clear, the interface rule
                // permits it and the name is not "<init>".
                cbAbstract.Enabled = !cbProtected.Checked && (!method.ClassFile.IsInterface || isJava8Interface) && !isInit;
                cbPublic.Enabled = !cbProtected.Checked && (!method.ClassFile.IsInterface || isJava8Interface);
                cbProtected.Enabled = !cbPublic.Checked && !method.ClassFile.IsInterface;
            }
        }
        // Keep Abstract mutually exclusive with other stuff
        private void cbAbstract_CheckedChanged(object sender, EventArgs e)
        {
            if (cbAbstract.Checked)
            {
                if (cbPrivate.Checked) cbPrivate.Checked = false;
                if (cbStatic.Checked) cbStatic.Checked = false;
                if (cbFinal.Checked) cbFinal.Checked = false;
                if (cbSynchronized.Checked) cbSynchronized.Checked = false;
                if (cbNative.Checked) cbNative.Checked = false;
                if (cbStrict.Checked) cbStrict.Checked = false;
                cbPrivate.Enabled = cbStatic.Enabled = cbFinal.Enabled = cbSynchronized.Enabled = cbNative.Enabled = cbStrict.Enabled = false;
            }
            else
            {
                // Private comes back only when neither of the other access boxes is checked.
                cbPrivate.Enabled = !cbProtected.Checked && !cbPublic.Checked && (!method.ClassFile.IsInterface || isJava8Interface);
                // These four stay locked for "<init>", and Final, Synchronized and Native for
                // every interface method. Strict has no such lock.
                cbStatic.Enabled = !isInit;
                cbFinal.Enabled = !isInit && !method.ClassFile.IsInterface;
                cbSynchronized.Enabled = !isInit && !method.ClassFile.IsInterface;
                cbNative.Enabled = !isInit && !method.ClassFile.IsInterface;
                cbStrict.Enabled = true;
            }
        }
        /// <summary>
        /// Wired to CheckedChanged of Static, Native, Final, Synchronized and Strict, and also
        /// called from tbName_TextChanged. Abstract is unchecked and locked while any of those or
        /// Private is checked, or while isInit is set; otherwise it is re-enabled, with no
        /// interface check. For example, checking Static disables Abstract, and unchecking it with
        /// nothing else set enables Abstract again.
        /// </summary>
        private void cbAbstract_Conflict(object sender, EventArgs e)
        {
            if (cbStatic.Checked || cbPrivate.Checked || cbFinal.Checked || cbSynchronized.Checked || cbNative.Checked || cbStrict.Checked || isInit)
            {
                if (cbAbstract.Checked) cbAbstract.Checked = false;
                cbAbstract.Enabled = false;
            }
            else
                cbAbstract.Enabled = true;
        }

        /// <summary>
        /// Runs on changes to either the name or the signature box, so the "&lt;clinit&gt;" branch
        /// is re-evaluated when only the signature changes.
        /// </summary>
        private void tbName_TextChanged(object sender, EventArgs e)
        {
            if (tbName.Text == "<init>") // constructors never have any access modifiers except private
            {
                // Constructors: six flags are cleared and locked, and isInit keeps the other
                // handlers from unlocking them; the access boxes, VarArgs, Strict and Synthetic
                // stay editable.
                cbAbstract.Checked = cbBridge.Checked = cbFinal.Checked = cbNative.Checked = cbStatic.Checked = cbSynchronized.Checked = false;
                cbAbstract.Enabled = cbBridge.Enabled = cbFinal.Enabled = cbNative.Enabled = cbStatic.Enabled = cbSynchronized.Enabled = false;
                isInit = true; // set flag so that other changed events don't unlock the buttons
            }
            else if (tbName.Text == "<clinit>" && tbSignature.Text == "()V") // static constructor, only the static button is active
            {
                // Every flag except Strict is cleared, then Static alone is checked, which runs
                // cbAbstract_Conflict; afterwards every box except Strict is locked. isInit is
                // left as it was.
                cbAbstract.Checked = cbBridge.Checked = cbFinal.Checked = cbNative.Checked = cbStatic.Checked = cbVarArgs.Checked
                    = cbSynchronized.Checked = cbPrivate.Checked = cbProtected.Checked = cbPublic.Checked = cbAbstract.Checked = cbVarArgs.Checked = cbSynthetic.Checked = false;
                cbStatic.Checked = true;
                cbAbstract.Enabled = cbBridge.Enabled = cbFinal.Enabled = cbStatic.Enabled = cbNative.Enabled = cbStatic.Enabled =
                    cbSynchronized.Enabled = cbPrivate.Enabled = cbProtected.Enabled = cbPublic.Enabled = cbAbstract.Enabled = cbVarArgs.Enabled = cbSynthetic.Enabled = false;
            }
            else
            {
                // Cleared before the handlers below run, because they consult it.
                isInit = false;
                // Unlock restoring regular methods
                cbAbstract.Enabled = cbBridge.Enabled = cbFinal.Enabled = cbVarArgs.Enabled = cbNative.Enabled = cbStatic.Enabled = cbSynchronized.Enabled
                    = cbSynthetic.Enabled = true;
                // The blanket unlock above ignores interfaces and current checks, so these four
                // handlers re-derive the locks: Abstract's state from its conflicts, then the
                // boxes Abstract excludes, then the access boxes. After the "<clinit>" branch, for
                // example, nothing is checked, so in a class the Public and Private handlers
                // re-enable Private, Protected and Public.
                cbAbstract_Conflict(sender, e);
                cbAbstract_CheckedChanged(sender, e);
                cbPublic_CheckedChanged(sender, e);
                cbPrivate_CheckedChanged(sender, e);
            }
        }

        // Save new name, signature, and access method
        private void btnSave_Click(object sender, EventArgs e)
        {
        // Access is rebuilt from zero, so only the twelve boxes' checked flags survive and any
        // other bit is cleared.
        method.Access = 0;
            if (cbPublic.Checked) method.Access |= MethodAccess.Public;
            if (cbPrivate.Checked) method.Access |= MethodAccess.Private;
            if (cbProtected.Checked) method.Access |= MethodAccess.Protected;
            if (cbStatic.Checked) method.Access |= MethodAccess.Static;
            if (cbFinal.Checked) method.Access |= MethodAccess.Final;
            if (cbSynchronized.Checked) method.Access |= MethodAccess.Synchronized;
            if (cbBridge.Checked) method.Access |= MethodAccess.Bridge;
            if (cbVarArgs.Checked) method.Access |= MethodAccess.VarArgs;
            if (cbNative.Checked) method.Access |= MethodAccess.Native;
            if (cbAbstract.Checked) method.Access |= MethodAccess.Abstract;
            if (cbStrict.Checked) method.Access |= MethodAccess.Strict;
            if (cbSynthetic.Checked) method.Access |= MethodAccess.Synthetic;
            // Name and signature are pointed at whatever entries CreateUtf8 returns for the
            // current text.
            method.Name = method.ClassFile.Constants.CreateUtf8(tbName.Text);
            method.Type = method.ClassFile.Constants.CreateUtf8(tbSignature.Text);

            SignalUpdate();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.cbPublic = new System.Windows.Forms.CheckBox();
            this.cbProtected = new System.Windows.Forms.CheckBox();
            this.cbPrivate = new System.Windows.Forms.CheckBox();
            this.cbStatic = new System.Windows.Forms.CheckBox();
            this.cbNative = new System.Windows.Forms.CheckBox();
            this.cbAbstract = new System.Windows.Forms.CheckBox();
            this.cbFinal = new System.Windows.Forms.CheckBox();
            this.cbSynchronized = new System.Windows.Forms.CheckBox();
            this.cbVarArgs = new System.Windows.Forms.CheckBox();
            this.cbStrict = new System.Windows.Forms.CheckBox();
            this.cbSynthetic = new System.Windows.Forms.CheckBox();
            this.cbBridge = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbSignature = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tbName, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.tbSignature, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnSave, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 75F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(400, 300);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 31);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "属性";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.cbPublic);
            this.flowLayoutPanel1.Controls.Add(this.cbProtected);
            this.flowLayoutPanel1.Controls.Add(this.cbPrivate);
            this.flowLayoutPanel1.Controls.Add(this.cbStatic);
            this.flowLayoutPanel1.Controls.Add(this.cbNative);
            this.flowLayoutPanel1.Controls.Add(this.cbAbstract);
            this.flowLayoutPanel1.Controls.Add(this.cbFinal);
            this.flowLayoutPanel1.Controls.Add(this.cbSynchronized);
            this.flowLayoutPanel1.Controls.Add(this.cbVarArgs);
            this.flowLayoutPanel1.Controls.Add(this.cbStrict);
            this.flowLayoutPanel1.Controls.Add(this.cbSynthetic);
            this.flowLayoutPanel1.Controls.Add(this.cbBridge);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(63, 4);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(282, 66);
            this.flowLayoutPanel1.TabIndex = 4;
            // 
            // cbPublic
            // 
            this.cbPublic.AutoSize = true;
            this.cbPublic.Location = new System.Drawing.Point(3, 3);
            this.cbPublic.Name = "cbPublic";
            this.cbPublic.Size = new System.Drawing.Size(48, 16);
            this.cbPublic.TabIndex = 0;
            this.cbPublic.Text = "公共";
            this.cbPublic.UseVisualStyleBackColor = true;
            this.cbPublic.CheckedChanged += new System.EventHandler(this.cbPublic_CheckedChanged);
            // 
            // cbProtected
            // 
            this.cbProtected.AutoSize = true;
            this.cbProtected.Location = new System.Drawing.Point(57, 3);
            this.cbProtected.Name = "cbProtected";
            this.cbProtected.Size = new System.Drawing.Size(60, 16);
            this.cbProtected.TabIndex = 3;
            this.cbProtected.Text = "受保护";
            this.cbProtected.UseVisualStyleBackColor = true;
            this.cbProtected.CheckedChanged += new System.EventHandler(this.cbProtected_CheckedChanged);
            // 
            // cbPrivate
            // 
            this.cbPrivate.AutoSize = true;
            this.cbPrivate.Location = new System.Drawing.Point(123, 3);
            this.cbPrivate.Name = "cbPrivate";
            this.cbPrivate.Size = new System.Drawing.Size(48, 16);
            this.cbPrivate.TabIndex = 6;
            this.cbPrivate.Text = "私有";
            this.cbPrivate.UseVisualStyleBackColor = true;
            this.cbPrivate.CheckedChanged += new System.EventHandler(this.cbPrivate_CheckedChanged);
            // 
            // cbStatic
            // 
            this.cbStatic.AutoSize = true;
            this.cbStatic.Location = new System.Drawing.Point(177, 3);
            this.cbStatic.Name = "cbStatic";
            this.cbStatic.Size = new System.Drawing.Size(48, 16);
            this.cbStatic.TabIndex = 4;
            this.cbStatic.Text = "静态";
            this.cbStatic.UseVisualStyleBackColor = true;
            this.cbStatic.CheckedChanged += new System.EventHandler(this.cbAbstract_Conflict);
            // 
            // cbNative
            // 
            this.cbNative.AutoSize = true;
            this.cbNative.Location = new System.Drawing.Point(231, 3);
            this.cbNative.Name = "cbNative";
            this.cbNative.Size = new System.Drawing.Size(48, 16);
            this.cbNative.TabIndex = 8;
            this.cbNative.Text = "原生";
            this.cbNative.UseVisualStyleBackColor = true;
            this.cbNative.CheckedChanged += new System.EventHandler(this.cbAbstract_Conflict);
            // 
            // cbAbstract
            // 
            this.cbAbstract.AutoSize = true;
            this.cbAbstract.Location = new System.Drawing.Point(3, 25);
            this.cbAbstract.Name = "cbAbstract";
            this.cbAbstract.Size = new System.Drawing.Size(48, 16);
            this.cbAbstract.TabIndex = 9;
            this.cbAbstract.Text = "抽象";
            this.cbAbstract.UseVisualStyleBackColor = true;
            this.cbAbstract.CheckedChanged += new System.EventHandler(this.cbAbstract_CheckedChanged);
            // 
            // cbFinal
            // 
            this.cbFinal.AutoSize = true;
            this.cbFinal.Location = new System.Drawing.Point(57, 25);
            this.cbFinal.Name = "cbFinal";
            this.cbFinal.Size = new System.Drawing.Size(72, 16);
            this.cbFinal.TabIndex = 1;
            this.cbFinal.Text = "不可重写";
            this.cbFinal.UseVisualStyleBackColor = true;
            this.cbFinal.CheckedChanged += new System.EventHandler(this.cbAbstract_Conflict);
            // 
            // cbSynchronized
            // 
            this.cbSynchronized.AutoSize = true;
            this.cbSynchronized.Location = new System.Drawing.Point(135, 25);
            this.cbSynchronized.Name = "cbSynchronized";
            this.cbSynchronized.Size = new System.Drawing.Size(48, 16);
            this.cbSynchronized.TabIndex = 7;
            this.cbSynchronized.Text = "同步";
            this.cbSynchronized.UseVisualStyleBackColor = true;
            this.cbSynchronized.CheckedChanged += new System.EventHandler(this.cbAbstract_Conflict);
            // 
            // cbVarArgs
            // 
            this.cbVarArgs.AutoSize = true;
            this.cbVarArgs.Location = new System.Drawing.Point(189, 25);
            this.cbVarArgs.Name = "cbVarArgs";
            this.cbVarArgs.Size = new System.Drawing.Size(72, 16);
            this.cbVarArgs.TabIndex = 2;
            this.cbVarArgs.Text = "可变参数";
            this.cbVarArgs.UseVisualStyleBackColor = true;
            // 
            // cbStrict
            // 
            this.cbStrict.AutoSize = true;
            this.cbStrict.Location = new System.Drawing.Point(3, 47);
            this.cbStrict.Name = "cbStrict";
            this.cbStrict.Size = new System.Drawing.Size(72, 16);
            this.cbStrict.TabIndex = 10;
            this.cbStrict.Text = "严格浮点";
            this.cbStrict.UseVisualStyleBackColor = true;
            this.cbStrict.CheckedChanged += new System.EventHandler(this.cbAbstract_Conflict);
            // 
            // cbSynthetic
            // 
            this.cbSynthetic.AutoSize = true;
            this.cbSynthetic.Location = new System.Drawing.Point(81, 47);
            this.cbSynthetic.Name = "cbSynthetic";
            this.cbSynthetic.Size = new System.Drawing.Size(84, 16);
            this.cbSynthetic.TabIndex = 11;
            this.cbSynthetic.Text = "编译器产生";
            this.cbSynthetic.UseVisualStyleBackColor = true;
            // 
            // cbBridge
            // 
            this.cbBridge.AutoSize = true;
            this.cbBridge.Location = new System.Drawing.Point(171, 47);
            this.cbBridge.Name = "cbBridge";
            this.cbBridge.Size = new System.Drawing.Size(48, 16);
            this.cbBridge.TabIndex = 5;
            this.cbBridge.Text = "桥接";
            this.cbBridge.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 84);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "方法名";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(4, 114);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(53, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "方法签名";
            // 
            // tbName
            // 
            this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbName.Location = new System.Drawing.Point(63, 79);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(334, 21);
            this.tbName.TabIndex = 6;
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // tbSignature
            // 
            this.tbSignature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSignature.Location = new System.Drawing.Point(63, 109);
            this.tbSignature.Name = "tbSignature";
            this.tbSignature.Size = new System.Drawing.Size(334, 21);
            this.tbSignature.TabIndex = 8;
            this.tbSignature.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(63, 138);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 13;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // MethodInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MethodInfo";
            this.Size = new System.Drawing.Size(400, 300);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.CheckBox cbPublic;
        private System.Windows.Forms.CheckBox cbProtected;
        private System.Windows.Forms.CheckBox cbPrivate;
        private System.Windows.Forms.CheckBox cbStatic;
        private System.Windows.Forms.CheckBox cbNative;
        private System.Windows.Forms.CheckBox cbAbstract;
        private System.Windows.Forms.CheckBox cbFinal;
        private System.Windows.Forms.CheckBox cbSynchronized;
        private System.Windows.Forms.CheckBox cbVarArgs;
        private System.Windows.Forms.CheckBox cbStrict;
        private System.Windows.Forms.CheckBox cbSynthetic;
        private System.Windows.Forms.CheckBox cbBridge;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.TextBox tbSignature;
        private System.Windows.Forms.Button btnSave;
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;
    }
}
