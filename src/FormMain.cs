/*
 * Loads one class file when the form opens, shows it as a tree and shows an edit panel for the
 * selected node. Every constant, field, method and attribute node keeps its model object in Tag,
 * and selecting a node builds a panel from that object. A panel's Updated event rebuilds the whole
 * tree from cf, the parsed class file shared by every handler. Searches are lazy enumerators over
 * the current tree nodes, kept between F3 presses and discarded whenever the tree is cleared. Menu
 * commands save, renumber the constant pool, strip attributes, or build and serialize a jar cache.
 */
using JavaBytecodeEditor.ClassPathNS;
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.ClassFileNS.Attributes;
using JavaBytecodeEditor.ClassFileNS.Constants;
using JavaBytecodeEditor.ClassFileNS.OptimizerNS;
using JavaBytecodeEditor.Panels;
using Microsoft.Collections.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace JavaBytecodeEditor
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Maps each constant's runtime type to the Name of its sub-node under CPoolRoot. These
        /// strings must match the node names set in InitializeComponent, or the node lookups in
        /// PopulateConstantPool fail.
        /// </summary>
        private static Dictionary<Type, string> ConstantMap = new Dictionary<Type, string>();

        /// <summary>
        /// Filled once per process, before any form is created. The lookup uses the exact runtime
        /// type, so a constant of a type not listed here makes the dictionary indexer throw a
        /// KeyNotFoundException while the tree is being built.
        /// </summary>
        static FormMain()
        {
            ConstantMap.Add(typeof(JavaBytecodeEditor.ClassFileNS.Constants.String), "CStringRoot");
            ConstantMap.Add(typeof(Class), "CClassRoot");
            ConstantMap.Add(typeof(MethodRef), "CMethodRoot");
            ConstantMap.Add(typeof(InterfaceMethodRef), "CIMethodRoot");
            ConstantMap.Add(typeof(FieldRef), "CFieldRoot");
            ConstantMap.Add(typeof(NameAndType), "CNameTypeRoot");
            ConstantMap.Add(typeof(JavaBytecodeEditor.ClassFileNS.Constants.Double), "CDoubleRoot");
            ConstantMap.Add(typeof(Float), "CFloatRoot");
            ConstantMap.Add(typeof(Integer), "CIntRoot");
            ConstantMap.Add(typeof(Long), "CLongRoot");
            ConstantMap.Add(typeof(Utf8), "CUtf8Root");
            ConstantMap.Add(typeof(MethodHandle), "CMethodHandleRoot");
            ConstantMap.Add(typeof(MethodType), "CMethodTypeRoot");
            ConstantMap.Add(typeof(InvokeDynamic), "CInvokeDynamicRoot");
        }

        /// <summary>
        /// Opening another file asks the driver to spawn a new form instead of replacing cf in this
        /// one.
        /// </summary>
        private FormDriver driver;

        /// <summary>
        /// Set only in Form1_Load. All later handlers read it and assume it is non-null.
        /// </summary>
        private ClassFile cf;

        public FormMain(FormDriver driver)
        {
            InitializeComponent();
            this.driver = driver;
        }

        /// <summary>
        /// If the user cancels the dialog, the form closes itself at once, so no other handler runs
        /// with cf unset.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckFileExists = true;
                dlg.Filter = "Class File(*.class)|*.class";
                dlg.Multiselect = false;

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    Close();
                    return;
                }

                // The stream is disposed right after parsing, so ClassFile must not read from it
                // later.
                using (Stream s = dlg.OpenFile())
                {
                    cf = new ClassFile(s, false);
                }

                this.Text = dlg.FileName;
                BuildTreeView();
            }
        }

        private void PopulateConstantPool()
        {
            TreeNode n;
            // Constants are added in pool order and grouped under the sub-node for their type; the
            // node text comes from Format.
            foreach (ClassFileNS.Constant constant in cf.Constants)
            {
                n = new TreeNode(constant.Format());
                n.Tag = constant;
                treeView1.Nodes["CPoolRoot"].Nodes[ConstantMap[constant.GetType()]].Nodes.Add(n);
            }
        }

        private void PopulateFields()
        {
            TreeNode n;
            foreach (Field field in cf.Fields)
            {
                n = new TreeNode(field.Name.Content);
                n.Tag = field;
                treeView1.Nodes["FieldRoot"].Nodes.Add(n);

                PopulateAttributes(n, field.Attributes);
            }
        }

        private void PopulateMethods()
        {
            TreeNode n;
            foreach (Method method in cf.Methods)
            {
                // The label is the name followed by the descriptor, for example "main" and
                // "([Ljava/lang/String;)V" give "main([Ljava/lang/String;)V".
                n = new TreeNode(method.Name.Content + method.Type.Content);
                n.Tag = method;
                treeView1.Nodes["MethodRoot"].Nodes.Add(n);

                PopulateAttributes(n, method.Attributes);
            }
        }

        /// <summary>
        /// Attributes are stored per name with possibly several values each. Flatten turns them
        /// into one sequence and adds one child node per attribute under holder.
        /// </summary>
        private void PopulateAttributes(TreeNode holder, MultiValueDictionary<string, JAttribute> attrs)
        {
            TreeNode child;
            JCode code;
            foreach (JAttribute attr in JavaBytecodeEditor.ClassFileNS.Helpers.Flatten(attrs.Values))
            {
                child = new TreeNode(attr.DisplayName);
                child.Tag = attr;
                holder.Nodes.Add(child);

                // A Code attribute holds its own attributes, so the method recurses and those
                // attributes appear as children of the Code node.
                if (attr is JCode)
                {
                    code = (JCode)attr;
                    PopulateAttributes(child, code.Attributes);
                }
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The previous panel is disposed and removed before a new one is shown, so only one
            // panel is ever docked in Panel2.
            foreach (object c in splitContainer1.Panel2.Controls)
                (c as Control).Dispose();

            splitContainer1.Panel2.Controls.Clear();

            EditPanel ep = null;
            // A non-null Tag means a model node. The panel type depends on the Tag's class, tested
            // in order: Constant, JAttribute, Method, Field.
            if (e.Node.Tag != null)
            {
                if (e.Node.Tag is ClassFileNS.Constant)
                    ep = Panels.Constant.CreatePanel((ClassFileNS.Constant)e.Node.Tag);
                else if (e.Node.Tag is JAttribute)
                    ep = Panels.Attribute.CreatePanelForAttribute(e.Node.Tag as JAttribute);
                else if (e.Node.Tag is Method)
                    ep = new Panels.MethodInfo(e.Node.Tag as Method);
                else if (e.Node.Tag is Field)
                    ep = new FieldInfo(e.Node.Tag as Field);

            }
            else
            {
                // Category nodes have no Tag. Only the pool root and the class info node have
                // panels; every other category leaves the right pane empty.
                switch (e.Node.Name)
                {
                    case "CPoolRoot":
                        {
                            ep = new Panels.Constant(cf.Constants);
                            break;
                        }
                    case "ClassInfo":
                        {
                            ep = new Panels.ClassInfo(cf);
                            break;
                        }
                    default:
                        break;
                }
            }

            if (ep != null)
            {
                // Any edit made in the panel rebuilds the tree, which also disposes this same
                // panel through ClearTreeView.
                ep.Updated += RebuildTreeView;
                ep.Dock = DockStyle.Fill;
                splitContainer1.Panel2.Controls.Add(ep);
            }
        }

        private void RebuildTreeView()
        {
            ClearTreeView();
            BuildTreeView();
        }

        /// <summary>
        /// Expects the category nodes to be empty. Calling it without ClearTreeView first would add
        /// every entry a second time.
        /// </summary>
        private void BuildTreeView()
        {
            PopulateConstantPool();
            PopulateFields();
            PopulateMethods();
            PopulateAttributes(treeView1.Nodes["AttributeRoot"], cf.Attributes);
        }

        /// <summary>
        /// Every sub-node named in ConstantMap is emptied here. A new constant type needs both a
        /// map entry and a line here.
        /// </summary>
        private void ClearTreeView()
        {
            foreach (object c in splitContainer1.Panel2.Controls)
                (c as Control).Dispose();

            splitContainer1.Panel2.Controls.Clear();

            treeView1.Nodes["CPoolRoot"].Nodes["CStringRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CClassRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CMethodRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CIMethodRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CFieldRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CNameTypeRoot"].Nodes.Clear();

            treeView1.Nodes["CPoolRoot"].Nodes["CDoubleRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CFloatRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CIntRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CLongRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CUtf8Root"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CMethodHandleRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CMethodTypeRoot"].Nodes.Clear();
            treeView1.Nodes["CPoolRoot"].Nodes["CInvokeDynamicRoot"].Nodes.Clear();

            treeView1.Nodes["FieldRoot"].Nodes.Clear();
            treeView1.Nodes["MethodRoot"].Nodes.Clear();
            treeView1.Nodes["AttributeRoot"].Nodes.Clear();

            // A pending search enumerates the old node collections, so it is dropped. The next F3
            // then starts a fresh search from the factory over the rebuilt nodes.
            if (searchEnumerator != null) searchEnumerator.Dispose(); searchEnumerator = null;
        }

        private void tsFileSave_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.Filter = "Class File(*.class)|*.class";

                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                // The bytes are produced before the file is opened, so an exception in Emit leaves
                // the chosen file untouched.
                byte[] bs = cf.Emit();
                using (Stream s = dlg.OpenFile())
                {
                    s.Write(bs, 0, bs.Length);
                }
            }
        }

        /// <summary>
        /// The tree is cleared before renumbering and rebuilt afterwards, so node texts from Format
        /// and the CStringRoot/CUtf8Root nodes that searches walk match the renumbered pool.
        /// </summary>
        private void tsCPoolRenumber_Click(object sender, EventArgs e)
        {
            ClearTreeView();
            cf.Constants.Renumber();
            BuildTreeView();
        }

        private void tsFileOpen_Click(object sender, EventArgs e)
        {
            driver.SpawnNewForm();
        }

        private void tsFindStringConstant_Click(object sender, EventArgs e)
        {
            using (DialogueStringSearch dlg = new DialogueStringSearch())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string str = dlg.SearchContent;

                    bool caseSensitive = dlg.CaseSensitive;

                    // The factory captures the text and the case flag, so F3 can restart the same
                    // search after it reaches the end. The old enumerator is dropped so the first
                    // match is shown at once by the simulated F3.
                    searchEnumeratorFactory = () => SearchStringRef(str, caseSensitive).GetEnumerator();
                    if (searchEnumerator != null) searchEnumerator.Dispose(); searchEnumerator = null;
                    tsFindNext.PerformClick();
                }
            }
        }

        /// <summary>
        /// Walks one match per call. When the search runs out it shows a message and clears the
        /// enumerator, so the next call starts over from the first match. With no search defined it
        /// does nothing.
        /// </summary>
        private void tsFindNext_Click(object sender, EventArgs e)
        {
            if (searchEnumerator == null)
            {
                if (searchEnumeratorFactory == null)
                    return;

                searchEnumerator = searchEnumeratorFactory();
                if (searchEnumerator == null) return;
            }


            if (searchEnumerator.MoveNext())
            {
                this.treeView1.SelectedNode = searchEnumerator.Current;
            }
            else
            {
                MessageBox.Show("找不到相应的项目，继续查找将回到第一项", "查找", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                searchEnumerator.Dispose();
                searchEnumerator = null;
            }
        }

        private void tsExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+F opens the Search menu, and the item mnemonics S and U then pick a search,
            // matching the "Ctrl+F, S" and "Ctrl+F, U" hints shown beside the items.
            if (keyData == (Keys.F | Keys.Control))
            {
                tsSearch.ShowDropDown();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void tsFindUtf8Constant_Click(object sender, EventArgs e)
        {
            using (DialogueStringSearch dlg = new DialogueStringSearch())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string str = dlg.SearchContent;

                    bool caseSensitive = dlg.CaseSensitive;

                    searchEnumeratorFactory = () => SearchUtf8(str, caseSensitive).GetEnumerator();
                    if (searchEnumerator != null) searchEnumerator.Dispose(); searchEnumerator = null;
                    tsFindNext.PerformClick();
                }
            }
        }

        /// <summary>
        /// Lazy iterator over the tree, not over cf: a matching node is yielded only when
        /// tsFindNext calls MoveNext. It matches when the text of the Utf8 referenced by the String
        /// constant contains content.
        /// </summary>
        private IEnumerable<TreeNode> SearchStringRef(string content, Boolean caseSensitive)
        {
            if (caseSensitive)
            {
                foreach (TreeNode node in treeView1.Nodes["CPoolRoot"].Nodes["CStringRoot"].Nodes)
                {
                    if (((JavaBytecodeEditor.ClassFileNS.Constants.String)node.Tag).Content.Content.Contains(content))
                        yield return node;
                }
            }
            else
            {
                // Both sides are lowered with the invariant culture, so searching "ell" matches
                // "HELLO" because "hello" contains "ell".
                content = content.ToLowerInvariant();
                foreach (TreeNode node in treeView1.Nodes["CPoolRoot"].Nodes["CStringRoot"].Nodes)
                {
                    if (((JavaBytecodeEditor.ClassFileNS.Constants.String)node.Tag).Content.Content.ToLowerInvariant().Contains(content))
                        yield return node;
                }
            }
        }

        /// <summary>
        /// Same as SearchStringRef, but tests each Utf8 constant's own text under CUtf8Root.
        /// </summary>
        private IEnumerable<TreeNode> SearchUtf8(string content, Boolean caseSensitive)
        {
            if (caseSensitive)
            {
                foreach (TreeNode node in treeView1.Nodes["CPoolRoot"].Nodes["CUtf8Root"].Nodes)
                {
                    if (((JavaBytecodeEditor.ClassFileNS.Constants.Utf8)node.Tag).Content.Contains(content))
                        yield return node;
                }
            }
            else
            {
                content = content.ToLowerInvariant();
                foreach (TreeNode node in treeView1.Nodes["CPoolRoot"].Nodes["CUtf8Root"].Nodes)
                {
                    if (((JavaBytecodeEditor.ClassFileNS.Constants.Utf8)node.Tag).Content.ToLowerInvariant().Contains(content))
                        yield return node;
                }
            }
        }

        private void tsCleanAttr_Click(object sender, EventArgs e)
        {
            // The second question is asked only after a Yes to the first. Run therefore gets one
            // of three combinations: false/false, true/false or true/true.
            bool save = false, debug = false;
            if (MessageBox.Show("是否保留非关键属性？", "优化", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                save = true;
                if (MessageBox.Show("是否保留调试信息属性？", "优化", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    debug = true;
                }
            }
            Optimizer.Run(cf, save, debug);
            RebuildTreeView();
        }

        /// <summary>
        /// The live search position. It is null when no search is in progress or after the last
        /// match has passed.
        /// </summary>
        private System.Collections.Generic.IEnumerator<TreeNode> searchEnumerator = null;
        /// <summary>
        /// Rebuilds the current search from its start. It is null until a search dialog has been
        /// confirmed.
        /// </summary>
        private Func<IEnumerator<TreeNode>> searchEnumeratorFactory = null;

        /// <summary>
        /// Reads a chosen jar as a zip archive, builds a CachedJarClassPath from it, then asks
        /// where to write it. Cancelling the second dialog discards the built cache.
        /// </summary>
        private void 构建Jar缓存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CachedJarClassPath cpp;

            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckFileExists = true;
                dlg.Filter = "Jar File(*.jar)|*.jar";
                dlg.Multiselect = false;

                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                cpp = new CachedJarClassPath();
                using (Stream s = dlg.OpenFile())
                using (ZipArchive zip = new ZipArchive(s))
                {
                    cpp.Build(zip);
                }
            }

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.Filter = "Cached ClassPath Info(*.cpiz)|*.cpiz";

                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                // The DeflateStream is disposed before the file stream, which writes its remaining
                // compressed data first. The file holds raw deflate data with no gzip header, so
                // it must be read back through a DeflateStream.
                using (Stream s = dlg.OpenFile())
                using (DeflateStream ds = new DeflateStream(s, CompressionLevel.Optimal))
                {
                    System.Runtime.Serialization.IFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(ds, cpp);
                }
            }
        }
    }
}
