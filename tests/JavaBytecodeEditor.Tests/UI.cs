using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JavaBytecodeEditor.Panels;

namespace JavaBytecodeEditor.Tests
{
    /// <summary>
    /// Drives the program's windows the way a user does: dialogs are answered from inside their
    /// modal loops, menus and buttons are clicked, tree nodes are selected.
    /// </summary>
    static class UI
    {
        /// <summary>
        /// Runs answer on the next visible window that matches, once it is shown.
        /// </summary>
        public static void Answer(Func<Form, bool> match, Action<Form> answer)
        {
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && match(x));
                if (f == null) return;
                timer.Dispose();
                answer(f);
            };
            timer.Start();
        }

        public static void Answer(string caption, Action<Form> answer)
        {
            Answer(f => f.Text == caption, answer);
        }

        /// <summary>
        /// Answers the next message boxes with the given caption, one button each, in turn.
        /// </summary>
        public static void AnswerMessages(string caption, params string[] buttons)
        {
            var answers = new System.Collections.Generic.Queue<string>(buttons);
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == caption && !(f is DialogueStringSearch));
                if (box == null) return;
                Click(box, answers.Dequeue());
                if (answers.Count == 0) timer.Dispose();
            };
            timer.Start();
        }

        public static void Click(Control parent, string buttonText)
        {
            parent.Controls.OfType<Button>().First(b => b.Text == buttonText).PerformClick();
        }

        /// <summary>
        /// Answers the next file dialog with a path.
        /// </summary>
        public static void ChooseFile(string caption, string path)
        {
            Answer(caption, d =>
            {
                d.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(*.")).Text = path;
                Click(d, caption == "Open" ? "Open" : "Save");
            });
        }

        /// <summary>
        /// Runs the program's message loop as Program.Main does; false when it had not ended by
        /// itself after ten seconds.
        /// </summary>
        public static bool Run()
        {
            var driver = new FormDriver();
            bool timedOut = false;
            var guard = new Timer { Interval = 10000 };
            guard.Tick += (s, e) =>
            {
                timedOut = true;
                driver.ExitThread();
            };
            guard.Start();
            Application.Run(driver);
            guard.Dispose();
            return !timedOut;
        }

        /// <summary>
        /// A window of the program with a class picked in its open dialog.
        /// </summary>
        public static FormMain Open(string path)
        {
            var form = new FormMain(null);
            ChooseFile("Open", path);
            form.Show();
            return form;
        }

        public static string DataPath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".class");
        }

        public static ToolStripMenuItem Menu(Form form, string name)
        {
            return form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(m => m.Name == name);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        public static TreeView Tree(Form form)
        {
            return Find<TreeView>(form, "treeView1");
        }

        /// <summary>
        /// Selects a tree node and returns the panel shown for it.
        /// </summary>
        public static EditPanel Select(Form form, TreeNode node)
        {
            Tree(form).SelectedNode = node;
            return Find<SplitContainer>(form, "splitContainer1").Panel2.Controls.OfType<EditPanel>().SingleOrDefault();
        }

        /// <summary>
        /// Follows a path of node names, or of the starts of node texts, down the tree.
        /// </summary>
        public static TreeNode Node(Form form, params string[] path)
        {
            TreeNodeCollection nodes = Tree(form).Nodes;
            TreeNode node = null;
            foreach (string step in path)
            {
                node = nodes.Cast<TreeNode>().First(n => n.Name == step || n.Text.StartsWith(step));
                nodes = node.Nodes;
            }
            return node;
        }
    }
}
