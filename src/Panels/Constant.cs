/*
 * Shows either the whole constant pool or one constant. The public constructor lists every
 * constant, sorted by number. CreatePanel shows one constant with its users and, for editable
 * kinds, calls Edit with up to three label and value pairs and an apply function. The save button
 * passes all three text boxes to apply: on success it calls SignalUpdate, and on a number that
 * fails to parse it shows an error and changes nothing. Number wraps the TryParse methods so that
 * numeric kinds fail cleanly.
 */
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Constants;
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
namespace JavaBytecodeEditor.Panels {
    /// <summary>
    /// 常量面板：常量池列表，或单个常量及其引用者
    /// </summary>
    public class Constant : EditPanel {
        /// <summary>
        /// Hands the edited values to the matching ConstantPool.Replace* method. Returns false when
        /// a number does not parse, and nothing is changed then.
        /// </summary>
        private Func<string[], bool> apply;

        /// <summary>
        /// Matches the signature of int, long, float and double TryParse with styles and provider,
        /// so those methods can be passed as method groups.
        /// </summary>
        private delegate bool Parser<T>(string s, NumberStyles style, IFormatProvider provider, out T value);

        /// <summary>
        /// Shared by both uses; only the designer layout is set here.
        /// </summary>
        private Constant() {
            InitializeComponent();
        }

        /// <summary>
        /// Lists every constant of the pool by number.
        /// </summary>
        public Constant(ConstantPool pool) : this() {
            lblTitle.Text = "常量池";
            lblList.Text = "常量";
            // The list holds formatted strings rather than the constants, so selecting an item has
            // no effect on the pool.
            lbList.Items.AddRange(pool.OrderBy(c => c.Number).Select(c => (object)c.Format()).ToArray());
        }

        /// <summary>
        /// Shows one constant with its users. Kinds with a Replace method in the pool get their
        /// values as editable fields; MethodHandle, MethodType and InvokeDynamic are only shown.
        /// </summary>
        public static EditPanel CreatePanel(ClassFileNS.Constant c) {
            Constant p = new Constant();
            ConstantPool pool = c.Pool;
            p.lblTitle.Text = c.Format();
            p.lblExplain.Text = c.Explain();
            p.lblList.Text = "引用者";
            // Lists every object that refers to this constant, one line each.
            foreach (IReferencer r in c.GetReferencers()) {
                p.lbList.Items.Add(r.FormatUser());
            }

            if (c is ClassFileNS.Constants.String) {
                var s = (ClassFileNS.Constants.String)c;
                // The string kinds accept any text, so their apply always succeeds.
                p.Edit(v => { pool.ReplaceString(s, v[0]); return true; }, "字符串", s.Content.Content);
            } else if (c is Utf8) {
                var u = (Utf8)c;
                p.Edit(v => { pool.ReplaceUtf8(u, v[0]); return true; }, "字符串", u.Content);
            } else if (c is Integer) {
                var i = (Integer)c;
                // The value is shown and parsed with the invariant culture, so "1,000" fails to
                // parse rather than being read as 1000.
                p.Edit(Number<int>(int.TryParse, NumberStyles.Integer, x => pool.ReplaceInt(i, x)), "整数", i.Content.ToString(CultureInfo.InvariantCulture));
            } else if (c is Long) {
                var l = (Long)c;
                p.Edit(Number<long>(long.TryParse, NumberStyles.Integer, x => pool.ReplaceLong(l, x)), "长整数", l.Content.ToString(CultureInfo.InvariantCulture));
            } else if (c is Float) {
                var f = (Float)c;
                // The "R" format gives text that parses back to the same float, for example 0.1f
                // shows as "0.1".
                p.Edit(Number<float>(float.TryParse, NumberStyles.Float, x => pool.ReplaceFloat(f, x)), "浮点数", f.Content.ToString("R", CultureInfo.InvariantCulture));
            } else if (c is ClassFileNS.Constants.Double) {
                var d = (ClassFileNS.Constants.Double)c;
                p.Edit(Number<double>(double.TryParse, NumberStyles.Float, x => pool.ReplaceDouble(d, x)), "浮点数", d.Content.ToString("R", CultureInfo.InvariantCulture));
            } else if (c is Class) {
                var k = (Class)c;
                p.Edit(v => { pool.ReplaceClassRef(k, v[0]); return true; }, "类名", k.Name.Content);
            } else if (c is NameAndType) {
                var nt = (NameAndType)c;
                // Two fields: only the first two boxes are shown, and only v[0] and v[1] are used.
                p.Edit(v => { pool.ReplaceNameType(nt, v[0], v[1]); return true; }, "名称", nt.Name.Content, "类型", nt.Type.Content);
            } else if (c is MethodRef) {
                var m = (MethodRef)c;
                // Three fields, giving the class name, the member name and the type descriptor,
                // which are passed on in that order.
                p.Edit(v => { pool.ReplaceMethodRef(m, v[0], v[1], v[2]); return true; }, "类名", m.Class.Name.Content, "名称", m.NameType.Name.Content, "类型", m.NameType.Type.Content);
            } else if (c is InterfaceMethodRef) {
                var im = (InterfaceMethodRef)c;
                p.Edit(v => { pool.ReplaceInterfaceMethodRef(im, v[0], v[1], v[2]); return true; }, "类名", im.Class.Name.Content, "名称", im.NameType.Name.Content, "类型", im.NameType.Type.Content);
            } else if (c is FieldRef) {
                var fr = (FieldRef)c;
                p.Edit(v => { pool.ReplaceFieldRef(fr, v[0], v[1], v[2]); return true; }, "类名", fr.Class.Name.Content, "名称", fr.NameType.Name.Content, "类型", fr.NameType.Type.Content);
            }
            // MethodHandle, MethodType and InvokeDynamic match no branch, so their save button
            // stays hidden and apply stays null.
            return p;
        }

        /// <summary>
        /// Parses the first value with the invariant culture and replaces the constant with it.
        /// </summary>
        private static Func<string[], bool> Number<T>(Parser<T> parse, NumberStyles style, Action<T> replace) {
            // Returns false before calling replace, so for example "12a" typed for an Integer
            // leaves the constant as it was.
            return v => {
                T value;
                if (!parse(v[0], style, CultureInfo.InvariantCulture, out value)) {
                    return false;
                }
                replace(value);
                return true;
            };
        }

        /// <summary>
        /// Shows one labelled text box per name and value pair, and the save button.
        /// </summary>
        private void Edit(Func<string[], bool> apply, params string[] fields) {
            this.apply = apply;
            Label[] labels = { lblValue1, lblValue2, lblValue3 };
            TextBox[] boxes = { tbValue1, tbValue2, tbValue3 };
            // Each pair fills one row: six strings fill all three rows, two strings fill one, and
            // a trailing odd string is ignored.
            for (int i = 0; i < fields.Length / 2; i++) {
                labels[i].Text = fields[i * 2];
                boxes[i].Text = fields[i * 2 + 1];
                labels[i].Visible = boxes[i].Visible = true;
            }
            btnSave.Visible = true;
        }

        private void btnSave_Click(object sender, EventArgs e) {
            // All three boxes are always passed, including hidden ones; each apply reads only as
            // many values as it showed.
            if (apply(new string[] { tbValue1.Text, tbValue2.Text, tbValue3.Text })) {
                SignalUpdate();
            } else {
                // The message is shown only when a number fails to parse.
                lblStatus.Text = "数值格式错误，未作修改";
            }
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
        /// The table at the top sizes its rows to their contents, so the hidden value rows take no
        /// room; the list fills the rest.
        /// </summary>
        private void InitializeComponent() {
            tableLayoutPanel1 = new TableLayoutPanel();
            lblTitle = new Label();
            lblExplain = new Label();
            lblValue1 = new Label();
            tbValue1 = new TextBox();
            lblValue2 = new Label();
            tbValue2 = new TextBox();
            lblValue3 = new Label();
            tbValue3 = new TextBox();
            btnSave = new Button();
            lblStatus = new Label();
            lblList = new Label();
            lbList = new ListBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(lblTitle, 0, 0);
            tableLayoutPanel1.SetColumnSpan(lblTitle, 2);
            tableLayoutPanel1.Controls.Add(lblExplain, 0, 1);
            tableLayoutPanel1.SetColumnSpan(lblExplain, 2);
            tableLayoutPanel1.Controls.Add(lblValue1, 0, 2);
            tableLayoutPanel1.Controls.Add(tbValue1, 1, 2);
            tableLayoutPanel1.Controls.Add(lblValue2, 0, 3);
            tableLayoutPanel1.Controls.Add(tbValue2, 1, 3);
            tableLayoutPanel1.Controls.Add(lblValue3, 0, 4);
            tableLayoutPanel1.Controls.Add(tbValue3, 1, 4);
            tableLayoutPanel1.Controls.Add(btnSave, 1, 5);
            tableLayoutPanel1.Controls.Add(lblStatus, 1, 6);
            tableLayoutPanel1.Controls.Add(lblList, 0, 7);
            tableLayoutPanel1.Dock = DockStyle.Top;
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 8;
            for (int i = 0; i < 8; i++) {
                tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            tableLayoutPanel1.TabIndex = 0;
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Margin = new Padding(3, 6, 3, 6);
            lblTitle.Name = "lblTitle";
            lblTitle.TabIndex = 0;
            // 
            // lblExplain
            // 
            lblExplain.AutoSize = true;
            lblExplain.Margin = new Padding(3, 0, 3, 6);
            lblExplain.Name = "lblExplain";
            lblExplain.TabIndex = 1;
            // 
            // lblValue1
            // 
            lblValue1.Anchor = AnchorStyles.Right;
            lblValue1.AutoSize = true;
            lblValue1.Name = "lblValue1";
            lblValue1.TabIndex = 2;
            lblValue1.Visible = false;
            // 
            // tbValue1
            // 
            tbValue1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbValue1.Name = "tbValue1";
            tbValue1.Size = new Size(334, 21);
            tbValue1.TabIndex = 3;
            tbValue1.Visible = false;
            // 
            // lblValue2
            // 
            lblValue2.Anchor = AnchorStyles.Right;
            lblValue2.AutoSize = true;
            lblValue2.Name = "lblValue2";
            lblValue2.TabIndex = 4;
            lblValue2.Visible = false;
            // 
            // tbValue2
            // 
            tbValue2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbValue2.Name = "tbValue2";
            tbValue2.Size = new Size(334, 21);
            tbValue2.TabIndex = 5;
            tbValue2.Visible = false;
            // 
            // lblValue3
            // 
            lblValue3.Anchor = AnchorStyles.Right;
            lblValue3.AutoSize = true;
            lblValue3.Name = "lblValue3";
            lblValue3.TabIndex = 6;
            lblValue3.Visible = false;
            // 
            // tbValue3
            // 
            tbValue3.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbValue3.Name = "tbValue3";
            tbValue3.Size = new Size(334, 21);
            tbValue3.TabIndex = 7;
            tbValue3.Visible = false;
            // 
            // btnSave
            // 
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 23);
            btnSave.TabIndex = 8;
            btnSave.Text = "保存";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Visible = false;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.ForeColor = Color.Red;
            lblStatus.Name = "lblStatus";
            lblStatus.TabIndex = 9;
            // 
            // lblList
            // 
            lblList.AutoSize = true;
            lblList.Margin = new Padding(3, 6, 3, 3);
            lblList.Name = "lblList";
            lblList.TabIndex = 10;
            // 
            // lbList
            // 
            lbList.Dock = DockStyle.Fill;
            lbList.HorizontalScrollbar = true;
            lbList.IntegralHeight = false;
            lbList.Name = "lbList";
            lbList.TabIndex = 1;
            // 
            // Constant
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lbList);
            Controls.Add(tableLayoutPanel1);
            Name = "Constant";
            Size = new Size(400, 300);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private TableLayoutPanel tableLayoutPanel1;
        private Label lblTitle;
        private Label lblExplain;
        private Label lblValue1;
        private TextBox tbValue1;
        private Label lblValue2;
        private TextBox tbValue2;
        private Label lblValue3;
        private TextBox tbValue3;
        private Button btnSave;
        private Label lblStatus;
        private Label lblList;
        private ListBox lbList;

        #endregion
    }
}
