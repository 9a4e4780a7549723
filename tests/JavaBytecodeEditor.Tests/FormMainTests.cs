using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using JavaBytecodeEditor.ClassPathNS;
using JavaBytecodeEditor.Panels;
using Xunit;

namespace JavaBytecodeEditor.Tests
{
    /// <summary>
    /// The main window, driven through its dialogs, menus and tree.
    /// </summary>
    public class FormMainTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public FormMainTests()
        {
            Directory.CreateDirectory(temp);
        }

        public void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            Directory.Delete(temp, true);
        }

        [Fact]
        public void CancellingTheFirstOpenDialogEndsTheProgram()
        {
            UI.Answer("Open", d => UI.Click(d, "Cancel"));
            Assert.True(UI.Run());
        }

        [Fact]
        public void EachWindowKeepsItsOwnClassAndTheLastOneClosingEndsTheProgram()
        {
            FormMain[] windows = null;
            UI.ChooseFile("Open", UI.DataPath("Classic"));
            UI.Answer(f => f is FormMain && UI.Tree(f).Nodes["MethodRoot"].Nodes.Count > 0, first =>
            {
                UI.ChooseFile("Open", UI.DataPath("Modern"));
                UI.Menu(first, "tsFileOpen").PerformClick();
                windows = Application.OpenForms.OfType<FormMain>().ToArray();
                foreach (FormMain w in windows) UI.Menu(w, "tsExit").PerformClick();
            });
            Assert.True(UI.Run());
            Assert.Equal(new[] { UI.DataPath("Classic"), UI.DataPath("Modern") }, windows.Select(w => w.Text));
        }

        [Fact]
        public void OpeningFillsTheTreeWithEveryKindOfNode()
        {
            FormMain form = UI.Open(UI.DataPath("Modern"));
            Assert.NotEmpty(UI.Node(form, "CPoolRoot", "CInvokeDynamicRoot").Nodes);
            Assert.NotEmpty(UI.Node(form, "CPoolRoot", "CMethodHandleRoot").Nodes);
            Assert.NotEmpty(UI.Node(form, "CPoolRoot", "CMethodTypeRoot").Nodes);
            Assert.Contains("LineNumberTable", UI.Node(form, "MethodRoot", "main(", "Code").Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Contains("BootstrapMethods", UI.Node(form, "AttributeRoot").Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.NotEmpty(UI.Node(form, "FieldRoot").Nodes);
        }

        [Theory]
        [InlineData("Classic")]
        [InlineData("Modern")]
        public void EveryNodeWithContentShowsAPanel(string name)
        {
            FormMain form = UI.Open(UI.DataPath(name));
            foreach (TreeNode node in UI.Tree(form).Nodes.Cast<TreeNode>().SelectMany(Descendants).ToList())
            {
                if (node.Tag != null || node.Name == "CPoolRoot" || node.Name == "ClassInfo")
                    Assert.NotNull(UI.Select(form, node));
            }
        }

        [Fact]
        public void SaveWritesAnUnchangedClassBackByteForByte()
        {
            FormMain form = UI.Open(UI.DataPath("Modern"));
            string saved = Path.Combine(temp, "Modern.class");
            UI.ChooseFile("Save As", saved);
            UI.Menu(form, "tsFileSave").PerformClick();
            Assert.Equal(File.ReadAllBytes(UI.DataPath("Modern")), File.ReadAllBytes(saved));
        }

        /// <summary>
        /// Saves the window's class and reads it back.
        /// </summary>
        private ClassFileNS.ClassFile SaveAndLoad(FormMain form)
        {
            string saved = Path.Combine(temp, Guid.NewGuid().ToString("N") + ".class");
            UI.ChooseFile("Save As", saved);
            UI.Menu(form, "tsFileSave").PerformClick();
            using (Stream s = File.OpenRead(saved))
            {
                return new ClassFileNS.ClassFile(s, false);
            }
        }

        [Fact]
        public void ClassInfoEditsTheInterfacesAndRebuildsTheTree()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            EditPanel panel = UI.Select(form, UI.Node(form, "ClassInfo"));
            Assert.Equal("Classic", UI.Find<TextBox>(panel, "tbThisClass").Text);
            Assert.Equal("java/lang/Object", UI.Find<TextBox>(panel, "tbSuperClass").Text);
            UI.Find<TextBox>(panel, "tbInterfaces").Lines = new[] { "java/lang/Comparable", "java/io/Serializable" };
            UI.Find<CheckBox>(panel, "cbFinal").Checked = true;
            UI.Find<Button>(panel, "btnSave").PerformClick();

            Assert.Contains(UI.Node(form, "CPoolRoot", "CClassRoot").Nodes.Cast<TreeNode>(), n => n.Text.EndsWith(" java/io/Serializable"));
            ClassFileNS.ClassFile saved = SaveAndLoad(form);
            Assert.Equal(new[] { "java/io/Serializable", "java/lang/Comparable" }, saved.Interfaces.Select(i => i.Name.Content).OrderBy(n => n));
            Assert.True(saved.Access.HasFlag(ClassFileNS.ClassAccess.Final));
        }

        [Fact]
        public void ConstantPoolPanelListsEveryConstantByNumber()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            EditPanel panel = UI.Select(form, UI.Node(form, "CPoolRoot"));
            string[] items = UI.Find<ListBox>(panel, "lbList").Items.Cast<string>().ToArray();
            int groups = UI.Node(form, "CPoolRoot").Nodes.Cast<TreeNode>().Sum(n => n.Nodes.Count);
            Assert.Equal(groups, items.Length);
            int[] numbers = items.Select(i => int.Parse(i.Split('#')[1].Split(' ')[0])).ToArray();
            Assert.Equal(1, numbers[0]);
            Assert.Equal(numbers.OrderBy(n => n), numbers);
        }

        [Fact]
        public void EditingAStringConstantReachesItsUsersAndTheSavedFile()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            EditPanel panel = UI.Select(form, UI.Node(form, "CPoolRoot", "CStringRoot", "String#").Parent.Nodes.Cast<TreeNode>().First(n => n.Text.EndsWith("Hello from Classic")));
            Assert.Contains(UI.Find<ListBox>(panel, "lbList").Items.Cast<string>(), u => u.StartsWith("Ldc \"Hello from Classic\" @ Code @ Method: main("));
            UI.Find<TextBox>(panel, "tbValue1").Text = "Edited text";
            UI.Find<Button>(panel, "btnSave").PerformClick();

            Assert.Contains(UI.Node(form, "CPoolRoot", "CStringRoot").Nodes.Cast<TreeNode>(), n => n.Text.EndsWith(" Edited text"));
            ClassFileNS.ClassFile saved = SaveAndLoad(form);
            var main = (ClassFileNS.Attributes.JCode)saved.Methods.First(m => m.Name.Content == "main").Attributes["Code"].First();
            Assert.Contains(main.Code.OfType<ClassFileNS.Instructions.Ldc>(), l => l.Constant.Explain() == "\"Edited text\"");
        }

        [Fact]
        public void ANumberThatDoesNotParseChangesNothingAndSaysSo()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            TreeNode node = UI.Node(form, "CPoolRoot", "CIntRoot", "Integer#");
            EditPanel panel = UI.Select(form, node);
            UI.Find<TextBox>(panel, "tbValue1").Text = "4x2";
            UI.Find<Button>(panel, "btnSave").PerformClick();
            Assert.NotEmpty(UI.Find<Label>(panel, "lblStatus").Text);
            Assert.Same(node, UI.Node(form, "CPoolRoot", "CIntRoot", "Integer#"));
        }

        [Fact]
        public void AKindWithoutAReplaceMethodIsShownWithoutEditing()
        {
            FormMain form = UI.Open(UI.DataPath("Modern"));
            EditPanel panel = UI.Select(form, UI.Node(form, "CPoolRoot", "CInvokeDynamicRoot", "InvokeDynamic#"));
            Assert.Contains(UI.Find<ListBox>(panel, "lbList").Items.Cast<string>(), u => u.StartsWith("InvokeDynamic "));
            Assert.False(UI.Find<Button>(panel, "btnSave").Visible);
        }

        [Fact]
        public void AttributePanelsListCodeAndEditTheEditableAttributes()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            EditPanel code = UI.Select(form, UI.Node(form, "MethodRoot", "main(", "Code"));
            RichTextBox listing = UI.Find<RichTextBox>(code, "rtbContent");
            Assert.Contains("BC_0000: New Classic", listing.Text);
            Application.DoEvents();
            listing.Select(listing.Text.IndexOf("New Classic"), 3);
            Assert.Equal(Color.Blue, listing.SelectionColor);
            listing.Select(listing.Text.IndexOf(".stack"), 6);
            Assert.Equal(Color.DarkMagenta, listing.SelectionColor);
            Assert.False(UI.Find<Button>(code, "btnSave").Visible);

            EditPanel lines = UI.Select(form, UI.Node(form, "MethodRoot", "main(", "Code", "LineNumberTable"));
            Assert.StartsWith("BC_0000 ", UI.Find<RichTextBox>(lines, "rtbContent").Lines[0]);

            EditPanel source = UI.Select(form, UI.Node(form, "AttributeRoot", "SourceFile"));
            UI.Find<RichTextBox>(source, "rtbContent").Text = "Renamed.java";
            UI.Find<Button>(source, "btnSave").PerformClick();

            EditPanel exceptions = UI.Select(form, UI.Node(form, "MethodRoot", "fail(", "Exceptions"));
            Assert.Equal("java/io/IOException", UI.Find<RichTextBox>(exceptions, "rtbContent").Text);
            UI.Find<RichTextBox>(exceptions, "rtbContent").Text = "java/lang/Exception\njava/lang/Error";
            UI.Find<Button>(exceptions, "btnSave").PerformClick();

            ClassFileNS.ClassFile saved = SaveAndLoad(form);
            Assert.Equal("Renamed.java", ((ClassFileNS.Attributes.SourceFile)saved.Attributes["SourceFile"].First()).Content.Content);
            var thrown = (ClassFileNS.Attributes.JExceptions)saved.Methods.First(m => m.Name.Content == "fail").Attributes["Exceptions"].First();
            Assert.Equal(new[] { "java/lang/Error", "java/lang/Exception" }, thrown.Select(c => c.Name.Content).OrderBy(n => n));
        }

        /// <summary>
        /// Answers the search dialog that the menu item opens, and tells whether the program said
        /// that nothing more was found.
        /// </summary>
        private static bool Search(FormMain form, string menu, string text, bool caseSensitive)
        {
            UI.Answer(f => f is DialogueStringSearch, d =>
            {
                UI.Find<TextBox>(d, "tbContent").Text = text;
                UI.Find<CheckBox>(d, "cbCaseSensitive").Checked = caseSensitive;
                UI.Click(d, "确定");
            });
            return FindNext(form, () => UI.Menu(form, menu).PerformClick());
        }

        private static bool FindNext(FormMain form, Action act = null)
        {
            bool told = false;
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == "查找" && !(f is DialogueStringSearch));
                if (box == null) return;
                told = true;
                UI.Click(box, "OK");
            };
            timer.Start();
            (act ?? (() => UI.Menu(form, "tsFindNext").PerformClick()))();
            timer.Dispose();
            return told;
        }

        [Fact]
        public void StringReferenceSearchFollowsTheCaseChoice()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            TreeNode before = UI.Tree(form).SelectedNode;
            Assert.True(Search(form, "tsFindStringConstant", "hello FROM", true));
            Assert.Same(before, UI.Tree(form).SelectedNode);
            Assert.False(Search(form, "tsFindStringConstant", "hello FROM", false));
            Assert.Equal(UI.Node(form, "CPoolRoot", "CStringRoot"), UI.Tree(form).SelectedNode.Parent);
            Assert.EndsWith(" Hello from Classic", UI.Tree(form).SelectedNode.Text);
        }

        [Fact]
        public void Utf8SearchSelectsAUtf8Constant()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            // A String search with matches left must not carry over into the new search.
            Assert.False(Search(form, "tsFindStringConstant", "O", false));
            Assert.False(Search(form, "tsFindUtf8Constant", "LocalVariableTable", true));
            Assert.Equal(UI.Node(form, "CPoolRoot", "CUtf8Root"), UI.Tree(form).SelectedNode.Parent);
            Assert.EndsWith(" LocalVariableTable", UI.Tree(form).SelectedNode.Text);
        }

        [Fact]
        public void FindNextWalksTheMatchesAndStartsAgainAfterItsMessage()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            var strings = UI.Node(form, "CPoolRoot", "CStringRoot").Nodes.Cast<TreeNode>();
            TreeNode[] matches = strings.Where(n => n.Text.Substring(n.Text.IndexOf(' ')).ToLowerInvariant().Contains("o")).ToArray();
            Assert.True(matches.Length > 2);

            Assert.False(Search(form, "tsFindStringConstant", "O", false));
            var seen = new System.Collections.Generic.List<TreeNode> { UI.Tree(form).SelectedNode };
            while (!FindNext(form)) seen.Add(UI.Tree(form).SelectedNode);
            Assert.Equal(matches, seen);
            Assert.False(FindNext(form));
            Assert.Same(matches[0], UI.Tree(form).SelectedNode);
        }

        [Fact]
        public void RenumberingDropsUnusedConstantsAndPutsLdcLoadedOnesFirst()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            EditPanel panel = UI.Select(form, UI.Node(form, "CPoolRoot", "CStringRoot").Nodes.Cast<TreeNode>().First(n => n.Text.EndsWith(" done")));
            UI.Find<TextBox>(panel, "tbValue1").Text = "finished";
            UI.Find<Button>(panel, "btnSave").PerformClick();
            Assert.Contains(UI.Node(form, "CPoolRoot", "CUtf8Root").Nodes.Cast<TreeNode>(), n => n.Text.EndsWith(" done"));

            UI.Menu(form, "tsCPoolRenumber").PerformClick();

            Assert.DoesNotContain(UI.Node(form, "CPoolRoot", "CUtf8Root").Nodes.Cast<TreeNode>(), n => n.Text.EndsWith(" done"));
            var constants = UI.Node(form, "CPoolRoot").Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).Select(n => (ClassFileNS.Constant)n.Tag).OrderBy(c => c.Number).ToList();
            Assert.Equal(1, constants[0].Number);
            Assert.Contains(constants[0].GetReferencers(), r => r is ClassFileNS.Instructions.Ldc);
            int loaded = constants.Count(c => c.GetReferencers().Any(r => r is ClassFileNS.Instructions.Ldc));
            Assert.All(constants.Take(loaded), c => Assert.Contains(c.GetReferencers(), r => r is ClassFileNS.Instructions.Ldc));
            int slots = constants.Sum(c => c is ClassFileNS.Constants.Long || c is ClassFileNS.Constants.Double ? 2 : 1);
            Assert.Equal(slots, constants.Last().Number + (constants.Last() is ClassFileNS.Constants.Long || constants.Last() is ClassFileNS.Constants.Double ? 1 : 0));
        }

        private static string[] AttributeNames(FormMain form)
        {
            return UI.Tree(form).Nodes.Cast<TreeNode>().SelectMany(Descendants).Where(n => n.Tag is ClassFileNS.JAttribute).Select(n => n.Text).Distinct().OrderBy(n => n).ToArray();
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Descendants(TreeNode node)
        {
            return new[] { node }.Concat(node.Nodes.Cast<TreeNode>().SelectMany(Descendants));
        }

        [Fact]
        public void CleaningAttributesFollowsTheTwoAnswers()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            UI.AnswerMessages("优化", "Yes", "No");
            UI.Menu(form, "tsCleanAttr").PerformClick();
            Assert.Equal(new[] { "Code", "ConstantValue", "Deprecated", "Exceptions", "LocalVariableTable", "Signature" }, AttributeNames(form));

            UI.AnswerMessages("优化", "No");
            UI.Menu(form, "tsCleanAttr").PerformClick();
            Assert.Equal(new[] { "Code", "ConstantValue" }, AttributeNames(form));
        }

        [Fact]
        public void JarCacheIsSavedAsADeflatedBinaryFormatterGraph()
        {
            string jar = Path.Combine(temp, "classes.jar");
            using (ZipArchive zip = ZipFile.Open(jar, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(UI.DataPath("Classic"), "Classic.class");
                zip.CreateEntryFromFile(UI.DataPath("Modern"), "pkg/Modern.class");
                zip.CreateEntry("META-INF/MANIFEST.MF");
            }
            string cache = Path.Combine(temp, "classes.cpiz");
            FormMain form = UI.Open(UI.DataPath("Classic"));
            UI.ChooseFile("Open", jar);
            UI.ChooseFile("Save As", cache);
            UI.Menu(form, "构建Jar缓存ToolStripMenuItem").PerformClick();

            CachedJarClassPath read;
            using (Stream s = File.OpenRead(cache))
            using (var inflated = new DeflateStream(s, CompressionMode.Decompress))
            {
                read = (CachedJarClassPath)new BinaryFormatter().Deserialize(inflated);
            }
            Assert.Equal(new[] { "Classic", "Modern" }, read.Classes.Keys.OrderBy(k => k));
            Assert.Equal("java/lang/Record", read.Classes["Modern"].SuperName);
            Assert.Contains("main([Ljava/lang/String;)V", read.Classes["Classic"].Methods.Keys);
            Assert.Contains("ANSWER;I", read.Classes["Classic"].Fields.Keys);
        }
    }
}
