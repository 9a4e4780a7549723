/*
 * Builds the panel for one attribute, choosing its content by the attribute's runtime type. A Code
 * attribute shows its disassembly, which is coloured after the control is created. Single-Utf8 and
 * Exceptions attributes become editable: Edit stores an apply delegate, and the save button hands
 * it the edited lines and then calls SignalUpdate. Every other kind is turned into read-only text
 * by Describe, and its save button stays hidden.
 */
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Assembler;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Disassembler;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
namespace JavaBytecodeEditor.Panels {
    /// <summary>
    /// 属性面板：Code 显示反汇编列表，其他属性显示内容，可修改的属性可以保存
    /// </summary>
    public class Attribute : EditPanel {
        /// <summary>
        /// Writes the edited lines back into the attribute; null for attributes shown read-only.
        /// </summary>
        private Action<string[]> apply;

        /// <summary>
        /// Private, so panels come only from CreatePanelForAttribute, which fills the content for
        /// each kind.
        /// </summary>
        private Attribute(JAttribute attr) {
            InitializeComponent();
            lblTitle.Text = attr.FormatUser();
        }

        public static EditPanel CreatePanelForAttribute(JAttribute attr) {
            Attribute p = new Attribute(attr);
            ClassFile cf = attr.ClassFile;
            // The listing stays read-only and apply stays null; the save button is never shown, so
            // apply is never called.
            if (attr is JCode) {
                p.rtbContent.Text = ((JCode)attr).Disassemble();
                // Colours are set once the box has its handle and its text: colours set earlier are
                // not kept by every WinForms.
                p.rtbContent.HandleCreated += (s, e) => p.rtbContent.BeginInvoke(new Action(p.ColourListing));
            } else if (attr is SingleUtf8Attribute) {
                var single = (SingleUtf8Attribute)attr;
                // The lines are joined with "\n" and a new Utf8 constant is created from the
                // result; for example, the lines "a" and "b" become "a\nb".
                p.Edit(single.Content.Content, lines => single.Content = cf.Constants.CreateUtf8(string.Join("\n", lines)));
            } else if (attr is JExceptions) {
                var exceptions = (JExceptions)attr;
                // Save empties the list and then adds one class for each trimmed, non-blank line,
                // in text order. A name written on two lines is added twice.
                p.Edit(string.Join(Environment.NewLine, exceptions.Select(c => c.Name.Content)), lines => {
                    exceptions.Clear();
                    foreach (string line in lines.Select(l => l.Trim()).Where(l => l.Length > 0)) {
                        exceptions.Add(cf.Constants.CreateClassRef(line));
                    }
                });
            } else {
                // Any other kind is shown read-only.
                p.rtbContent.Text = string.Join(Environment.NewLine, Describe(attr));
            }
            return p;
        }

        /// <summary>
        /// The content of a read-only attribute, one entry a line.
        /// </summary>
        private static IEnumerable<string> Describe(JAttribute attr) {
            if (attr is JConstantValue) {
                return new[] { ((JConstantValue)attr).Value.Format() };
            } else if (attr is InnerClasses) {
                // Each inner class gives one line; a missing outer class or name is printed as
                // "-".
                return ((InnerClasses)attr).Classes.Select(i => string.Format("{0} {1} {2} {3}", i.ThisClass.Explain(), i.OuterClass == null ? "-" : i.OuterClass.Explain(), i.ThisName == null ? "-" : i.ThisName.Content, i.Access));
            } else if (attr is EnclosingMethod) {
                var em = (EnclosingMethod)attr;
                return new[] { em.Class.Explain(), em.NameType == null ? "-" : em.NameType.Explain() };
            } else if (attr is LineNumberTable) {
                return ((LineNumberTable)attr).Table.Select(i => string.Format("{0} {1}", i.PC, i.Line));
            } else if (attr is LocalVariableTable) {
                return ((LocalVariableTable)attr).Table.Select(i => string.Format("{0} {1} {2} {3} {4}", i.StartPC, i.EndPC, i.VariableIndex, i.Name.Content, i.Descriptor.Content));
            } else if (attr is BootstrapMethods) {
                // Each entry is prefixed with its zero-based position in the table, for example
                // "0: ...".
                return ((BootstrapMethods)attr).Table.Select((i, n) => string.Format("{0}: {1}", n, i.Explain()));
            } else if (attr is JUnknownAttribute) {
                // BitConverter gives bytes such as "0A-1B"; the hyphens become spaces, giving "0A
                // 1B".
                return new[] { BitConverter.ToString(((JUnknownAttribute)attr).Data).Replace('-', ' ') };
            }
            // Synthetic and Deprecated have no content.
            return new string[0];
        }

        /// <summary>
        /// Makes the text editable and shows the save button.
        /// </summary>
        private void Edit(string text, Action<string[]> apply) {
            // The delegate is stored before the save button is made visible, so a click always
            // finds it set.
            this.apply = apply;
            rtbContent.Text = text;
            rtbContent.ReadOnly = false;
            btnSave.Visible = true;
        }

        /// <summary>
        /// Colours the mnemonics of ASM.Instructions and the pseudo-instructions of
        /// ASM.PseudoInstructions in the listing.
        /// </summary>
        private void ColourListing() {
            HashSet<string> mnemonics = new HashSet<string>(ASM.Instructions);
            HashSet<string> pseudo = new HashSet<string>(ASM.PseudoInstructions);
            // The optional leading dot lets pseudo-instructions match as one token, and \w
            // includes digits and underscores, so "aload_0" is one word. A word found in both sets
            // is coloured as a pseudo-instruction.
            foreach (Match m in Regex.Matches(rtbContent.Text, @"\.?\w+")) {
                if (mnemonics.Contains(m.Value) || pseudo.Contains(m.Value)) {
                    rtbContent.Select(m.Index, m.Length);
                    rtbContent.SelectionColor = pseudo.Contains(m.Value) ? Color.DarkMagenta : Color.Blue;
                }
            }
            // Collapses the selection to the start, so the last coloured match is not left
            // selected.
            rtbContent.Select(0, 0);
        }

        private void btnSave_Click(object sender, EventArgs e) {
            // SignalUpdate runs only if apply returns without throwing.
            apply(rtbContent.Lines);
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

        /// <summary>
        /// The owner line at the top, the save button at the bottom, the content fills the rest.
        /// </summary>
        private void InitializeComponent() {
            lblTitle = new Label();
            rtbContent = new RichTextBox();
            btnSave = new Button();
            SuspendLayout();
            // 
            // lblTitle
            // 
            lblTitle.AutoEllipsis = true;
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Name = "lblTitle";
            lblTitle.Padding = new Padding(3, 6, 3, 0);
            lblTitle.Size = new Size(400, 24);
            lblTitle.TabIndex = 0;
            // 
            // rtbContent
            // 
            rtbContent.DetectUrls = false;
            rtbContent.Dock = DockStyle.Fill;
            rtbContent.Font = new Font(FontFamily.GenericMonospace, 9F);
            rtbContent.Name = "rtbContent";
            rtbContent.ReadOnly = true;
            rtbContent.TabIndex = 1;
            rtbContent.WordWrap = false;
            // 
            // btnSave
            // 
            btnSave.Dock = DockStyle.Bottom;
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 23);
            btnSave.TabIndex = 2;
            btnSave.Text = "保存";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Visible = false;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // Attribute
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(rtbContent);
            Controls.Add(btnSave);
            Controls.Add(lblTitle);
            Name = "Attribute";
            Size = new Size(400, 300);
            ResumeLayout(false);
        }

        private Label lblTitle;
        private RichTextBox rtbContent;
        private Button btnSave;

        #endregion
    }
}
