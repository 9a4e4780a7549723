using JavaBytecodeEditor.ClassFileNS;
using System;
using System.Windows.Forms;

namespace JavaBytecodeEditor.Panels {
    /// <summary>
    /// 方法编辑面板
    /// </summary>
    public partial class MethodInfo : EditPanel {
        private readonly Method method;
        /// <summary>
        /// Fills the controls from the method's name, type and access flags. For a method of an
        /// interface class, the access boxes and several modifier boxes are disabled.
        /// </summary>
        public MethodInfo(Method method) {
            InitializeComponent();
            this.method = method;
            tbName.Text = method.Name.Content;
            tbSignature.Text = method.Type.Content;
            cbPublic.Checked = method.Access.HasFlag(MethodAccess.Public);
            cbProtected.Checked = method.Access.HasFlag(MethodAccess.Protected);
            cbPrivate.Checked = method.Access.HasFlag(MethodAccess.Private);
            if (method.ClassFile.AccessFlags.HasFlag(ClassFileAccess.Interface)) {
                cbPublic.Checked = cbStatic.Checked = cbFinal.Checked = cbSynchronized.Checked = cbStrict.Checked = cbVarArgs.Checked = true;
                cbBridge.Checked = cbProtected.Checked = cbPrivate.Checked = false;
                // Disabled boxes are still saved as shown, because saving reads Checked whether or
                // not a box is enabled.
                cbPublic.Enabled = cbStatic.Enabled = cbFinal.Enabled = cbSynchronized.Enabled = cbStrict.Enabled = cbVarArgs.Enabled = cbBridge.Enabled = cbProtected.Enabled = cbPrivate.Enabled = false;
            }
            // These run after the interface block, so Static, Final, Synchronized, Bridge, Strict
            // and VarArgs always show the stored flags.
            cbStatic.Checked = method.Access.HasFlag(MethodAccess.Static);
            cbFinal.Checked = method.Access.HasFlag(MethodAccess.Final);
            cbSynchronized.Checked = method.Access.HasFlag(MethodAccess.Synchronized);
            cbBridge.Checked = method.Access.HasFlag(MethodAccess.Bridge);
            cbStrict.Checked = method.Access.HasFlag(MethodAccess.Strict);
            cbNative.Checked = method.Access.HasFlag(MethodAccess.Native);
            cbSynthetic.Checked = method.Access.HasFlag(MethodAccess.Synthetic);
            cbVarArgs.Checked = method.Access.HasFlag(MethodAccess.VarArgs);
        }
        #region AbstractCheck

        /// <summary>
        /// Public, Protected and Private exclude each other. Checking one clears and disables the
        /// other two. Clearing it re-enables each other box only when the remaining one is clear
        /// and the class is not an interface.
        /// </summary>
        private void cbPublic_CheckedChanged(object sender, EventArgs e) {
            if (cbPublic.Checked) {
                if (cbPrivate.Checked) { cbPrivate.Checked = false; }
                if (cbProtected.Checked) { cbProtected.Checked = false; }
                cbPrivate.Enabled = false;
                cbProtected.Enabled = false;
            } else {
                cbPrivate.Enabled = !cbProtected.Checked && !method.ClassFile.IsInterface;
                cbProtected.Enabled = !cbPrivate.Checked && !method.ClassFile.IsInterface;
            }
        }

        private void cbProtected_CheckedChanged(object sender, EventArgs e) {
            if (cbProtected.Checked) {
                if (cbPublic.Checked) { cbPublic.Checked = false; }
                if (cbPrivate.Checked) { cbPrivate.Checked = false; }
                cbPublic.Enabled = false;
                cbPrivate.Enabled = false;
            } else {
                cbPrivate.Enabled = !cbPublic.Checked && !method.ClassFile.IsInterface;
                cbPublic.Enabled = !cbPrivate.Checked && !method.ClassFile.IsInterface;
            }
        }

        private void cbPrivate_CheckedChanged(object sender, EventArgs e) {
            if (cbPrivate.Checked) {
                if (cbPublic.Checked) { cbPublic.Checked = false; }
                if (cbProtected.Checked) { cbPrivate.Checked = false; }
                cbPublic.Enabled = false;
                cbProtected.Enabled = false;
            } else {
                cbPublic.Enabled = !cbProtected.Checked && !method.ClassFile.IsInterface;
                cbProtected.Enabled = !cbPublic.Checked && !method.ClassFile.IsInterface;
            }
        }
        #endregion
        /// <summary>
        /// Access is rebuilt from zero, so an unchecked box removes its flag and any bit without a
        /// box here is dropped.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e) {
            method.Access = 0;
            if (cbPublic.Checked) { method.Access |= MethodAccess.Public; }
            if (cbProtected.Checked) { method.Access |= MethodAccess.Protected; }
            if (cbPrivate.Checked) { method.Access |= MethodAccess.Private; }
            if (cbFinal.Checked) { method.Access |= MethodAccess.Final; }
            if (cbSynchronized.Checked) { method.Access |= MethodAccess.Synchronized; }
            if (cbBridge.Checked) { method.Access |= MethodAccess.Bridge; }
            if (cbStrict.Checked) { method.Access |= MethodAccess.Strict; }
            if (cbNative.Checked) { method.Access |= MethodAccess.Native; }
            if (cbStatic.Checked) { method.Access |= MethodAccess.Static; }
            if (cbSynthetic.Checked) { method.Access |= MethodAccess.Synthetic; }
            if (cbVarArgs.Checked) { method.Access |= MethodAccess.VarArgs; }
            // Name and type are pointed at UTF-8 constants made from the text boxes rather than
            // editing the old constants' content.
            method.Name = method.ClassFile.Constants.CreateUtf8(tbName.Text);
            method.Type = method.ClassFile.Constants.CreateUtf8(tbSignature.Text);
            // Raised last so listeners refresh from the fully written method.
            SignalUpdate();
        }
    }
}
