namespace JavaBytecodeEditor
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("类信息");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("字符串引用");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("类与接口引用");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("方法引用");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("接口方法引用");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("字段引用");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("名称与类型引用");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("字符串");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("整数");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("长整数");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("单精度浮点数");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("双精度浮点数");
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("方法句柄");
            System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("方法类型");
            System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("动态调用点");
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("常量池", new System.Windows.Forms.TreeNode[] {
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode17,
            treeNode18,
            treeNode19});
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("字段");
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("方法");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("属性");
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.tsFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.tsExit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFindNext = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFindStringConstant = new System.Windows.Forms.ToolStripMenuItem();
            this.tsFindUtf8Constant = new System.Windows.Forms.ToolStripMenuItem();
            this.tsOptimize = new System.Windows.Forms.ToolStripMenuItem();
            this.tsCPoolRenumber = new System.Windows.Forms.ToolStripMenuItem();
            this.tsCleanAttr = new System.Windows.Forms.ToolStripMenuItem();
            this.classPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.构建Jar缓存ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            treeNode1.Name = "ClassInfo";
            treeNode1.Text = "类信息";
            treeNode2.Name = "CStringRoot";
            treeNode2.Text = "字符串引用";
            treeNode3.Name = "CClassRoot";
            treeNode3.Text = "类与接口引用";
            treeNode4.Name = "CMethodRoot";
            treeNode4.Text = "方法引用";
            treeNode5.Name = "CIMethodRoot";
            treeNode5.Text = "接口方法引用";
            treeNode6.Name = "CFieldRoot";
            treeNode6.Text = "字段引用";
            treeNode7.Name = "CNameTypeRoot";
            treeNode7.Text = "名称与类型引用";
            treeNode8.Name = "CUtf8Root";
            treeNode8.Text = "字符串";
            treeNode9.Name = "CIntRoot";
            treeNode9.Text = "整数";
            treeNode10.Name = "CLongRoot";
            treeNode10.Text = "长整数";
            treeNode11.Name = "CFloatRoot";
            treeNode11.Text = "单精度浮点数";
            treeNode12.Name = "CDoubleRoot";
            treeNode12.Text = "双精度浮点数";
            treeNode17.Name = "CMethodHandleRoot";
            treeNode17.Text = "方法句柄";
            treeNode18.Name = "CMethodTypeRoot";
            treeNode18.Text = "方法类型";
            treeNode19.Name = "CInvokeDynamicRoot";
            treeNode19.Text = "动态调用点";
            treeNode13.Name = "CPoolRoot";
            treeNode13.Text = "常量池";
            treeNode14.Name = "FieldRoot";
            treeNode14.Text = "字段";
            treeNode15.Name = "MethodRoot";
            treeNode15.Text = "方法";
            treeNode16.Name = "AttributeRoot";
            treeNode16.Text = "属性";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16});
            this.treeView1.PathSeparator = "/";
            this.treeView1.Size = new System.Drawing.Size(301, 477);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            this.splitContainer1.Panel1MinSize = 100;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new System.Drawing.Size(944, 477);
            this.splitContainer1.SplitterDistance = 301;
            this.splitContainer1.TabIndex = 1;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsFile,
            this.tsSearch,
            this.tsOptimize,
            this.classPathToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(944, 25);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // tsFile
            // 
            this.tsFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsFileOpen,
            this.tsFileSave,
            this.tsExit});
            this.tsFile.Name = "tsFile";
            this.tsFile.Size = new System.Drawing.Size(62, 21);
            this.tsFile.Text = "文件 (&F)";
            // 
            // tsFileOpen
            // 
            this.tsFileOpen.Name = "tsFileOpen";
            this.tsFileOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.tsFileOpen.Size = new System.Drawing.Size(169, 22);
            this.tsFileOpen.Text = "打开 (&O)";
            this.tsFileOpen.Click += new System.EventHandler(this.tsFileOpen_Click);
            // 
            // tsFileSave
            // 
            this.tsFileSave.Name = "tsFileSave";
            this.tsFileSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.tsFileSave.Size = new System.Drawing.Size(169, 22);
            this.tsFileSave.Text = "保存 (&S)";
            this.tsFileSave.Click += new System.EventHandler(this.tsFileSave_Click);
            // 
            // tsExit
            // 
            this.tsExit.Name = "tsExit";
            this.tsExit.Size = new System.Drawing.Size(169, 22);
            this.tsExit.Text = "退出 (&X)";
            this.tsExit.Click += new System.EventHandler(this.tsExit_Click);
            // 
            // tsSearch
            // 
            this.tsSearch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsFindNext,
            this.tsFindStringConstant,
            this.tsFindUtf8Constant});
            this.tsSearch.Name = "tsSearch";
            this.tsSearch.Size = new System.Drawing.Size(63, 21);
            this.tsSearch.Text = "搜索 (&S)";
            // 
            // tsFindNext
            // 
            this.tsFindNext.Name = "tsFindNext";
            this.tsFindNext.ShortcutKeys = System.Windows.Forms.Keys.F3;
            this.tsFindNext.Size = new System.Drawing.Size(212, 22);
            this.tsFindNext.Text = "查找下一个 (&N)";
            this.tsFindNext.Click += new System.EventHandler(this.tsFindNext_Click);
            // 
            // tsFindStringConstant
            // 
            this.tsFindStringConstant.Name = "tsFindStringConstant";
            this.tsFindStringConstant.ShortcutKeyDisplayString = "Ctrl+F, S";
            this.tsFindStringConstant.Size = new System.Drawing.Size(212, 22);
            this.tsFindStringConstant.Text = "字符串引用 (&S)";
            this.tsFindStringConstant.Click += new System.EventHandler(this.tsFindStringConstant_Click);
            // 
            // tsFindUtf8Constant
            // 
            this.tsFindUtf8Constant.Name = "tsFindUtf8Constant";
            this.tsFindUtf8Constant.ShortcutKeyDisplayString = "Ctrl+F, U";
            this.tsFindUtf8Constant.Size = new System.Drawing.Size(212, 22);
            this.tsFindUtf8Constant.Text = "字符串 (&U)";
            this.tsFindUtf8Constant.Click += new System.EventHandler(this.tsFindUtf8Constant_Click);
            // 
            // tsOptimize
            // 
            this.tsOptimize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsCPoolRenumber,
            this.tsCleanAttr});
            this.tsOptimize.Name = "tsOptimize";
            this.tsOptimize.Size = new System.Drawing.Size(110, 21);
            this.tsOptimize.Text = "优化(未完成) (&O)";
            // 
            // tsCPoolRenumber
            // 
            this.tsCPoolRenumber.Name = "tsCPoolRenumber";
            this.tsCPoolRenumber.Size = new System.Drawing.Size(148, 22);
            this.tsCPoolRenumber.Text = "常量池重编码";
            this.tsCPoolRenumber.Click += new System.EventHandler(this.tsCPoolRenumber_Click);
            // 
            // tsCleanAttr
            // 
            this.tsCleanAttr.Name = "tsCleanAttr";
            this.tsCleanAttr.Size = new System.Drawing.Size(148, 22);
            this.tsCleanAttr.Text = "清理属性";
            this.tsCleanAttr.Click += new System.EventHandler(this.tsCleanAttr_Click);
            // 
            // classPathToolStripMenuItem
            // 
            this.classPathToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.构建Jar缓存ToolStripMenuItem});
            this.classPathToolStripMenuItem.Name = "classPathToolStripMenuItem";
            this.classPathToolStripMenuItem.Size = new System.Drawing.Size(75, 21);
            this.classPathToolStripMenuItem.Text = "ClassPath";
            // 
            // 构建Jar缓存ToolStripMenuItem
            // 
            this.构建Jar缓存ToolStripMenuItem.Name = "构建Jar缓存ToolStripMenuItem";
            this.构建Jar缓存ToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.构建Jar缓存ToolStripMenuItem.Text = "构建Jar缓存";
            this.构建Jar缓存ToolStripMenuItem.Click += new System.EventHandler(this.构建Jar缓存ToolStripMenuItem_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(944, 502);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FormMain";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsFile;
        private System.Windows.Forms.ToolStripMenuItem tsFileSave;
        private System.Windows.Forms.ToolStripMenuItem tsOptimize;
        private System.Windows.Forms.ToolStripMenuItem tsCPoolRenumber;
        private System.Windows.Forms.ToolStripMenuItem tsCleanAttr;
        private System.Windows.Forms.ToolStripMenuItem tsFileOpen;
        private System.Windows.Forms.ToolStripMenuItem tsSearch;
        private System.Windows.Forms.ToolStripMenuItem tsFindStringConstant;
        private System.Windows.Forms.ToolStripMenuItem tsFindNext;
        private System.Windows.Forms.ToolStripMenuItem tsExit;
        private System.Windows.Forms.ToolStripMenuItem tsFindUtf8Constant;
        private System.Windows.Forms.ToolStripMenuItem classPathToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 构建Jar缓存ToolStripMenuItem;
    }
}
