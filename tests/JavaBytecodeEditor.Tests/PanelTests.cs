/*
 * Tests the field and method edit panels in two ways: through a main window opened on the Classic
 * data class, and by building FieldInfo or MethodInfo directly on a freshly loaded ClassFile. The
 * window tests select a tree node, edit check boxes and text boxes, and click save. They then look
 * the node up again under its new name and read the saved access flags from its Tag. The direct
 * tests toggle check boxes and assert which other boxes are checked, unchecked or disabled as a
 * result.
 */
using System.Linq;
using System.Windows.Forms;
using JavaBytecodeEditor.ClassFileNS;
using JavaBytecodeEditor.Panels;
using Xunit;

namespace JavaBytecodeEditor.Tests
{
    /// <summary>
    /// The field and method panels: their save through the main window, and the rules that keep
    /// the access flags consistent.
    /// </summary>
    public class PanelTests
    {
        /// <summary>
        /// Searches the whole control tree under the panel by control name; UI.Find indexes the
        /// first match, so a missing name throws.
        /// </summary>
        private static CheckBox Box(Control panel, string name)
        {
            return UI.Find<CheckBox>(panel, name);
        }

        [Fact]
        public void FieldPanelSavesFlagsNameAndType()
        {
            // UI.Open queues the answer to the open dialog before showing the window, so the
            // Classic file is loaded on show.
            FormMain form = UI.Open(UI.DataPath("Classic"));
            EditPanel panel = UI.Select(form, UI.Node(form, "FieldRoot", "ratio"));
            // Precondition: in the data file, ratio starts protected and volatile.
            Assert.True(Box(panel, "cbProtected").Checked && Box(panel, "cbVolatile").Checked);
            Box(panel, "cbPublic").Checked = true;
            // Volatile is cleared before final is checked, because a checked volatile box disables
            // final (see the next test).
            Box(panel, "cbVolatile").Checked = false;
            Box(panel, "cbFinal").Checked = true;
            UI.Find<TextBox>(panel, "tbName").Text = "scale";
            UI.Find<TextBox>(panel, "tbSignature").Text = "D";
            UI.Find<Button>(panel, "btnSave").PerformClick();

            // The node is found under the new name scale, which shows that saving renamed the tree
            // node; its Tag holds the edited Field.
            Field field = (Field)UI.Node(form, "FieldRoot", "scale").Tag;
            // Protected is gone only because checking public cleared it; the result is Public |
            // Final, with no Volatile.
            Assert.Equal(FieldAccess.Public | FieldAccess.Final, field.Access);
            Assert.Equal("D", field.Type.Content);
            form.Dispose();
        }

        [Fact]
        public void FieldAccessBoxesExcludeEachOther()
        {
            ClassFile cf = TestData.Load("Classic");
            Field field = cf.Fields.First(f => f.Name.Content == "ratio");
            // Conflicting flags are set on the model directly; the panel resolves them to private
            // and clears and disables protected and public.
            field.Access = FieldAccess.Protected | FieldAccess.Private;
            var panel = new FieldInfo(field);
            Assert.True(Box(panel, "cbPrivate").Checked);
            Assert.False(Box(panel, "cbProtected").Checked || Box(panel, "cbPublic").Checked);
            Assert.False(Box(panel, "cbProtected").Enabled || Box(panel, "cbPublic").Enabled);

            Box(panel, "cbPrivate").Checked = false;
            Assert.True(Box(panel, "cbProtected").Enabled && Box(panel, "cbPublic").Enabled);
            // Volatile and final exclude each other in both directions, checked here one after the
            // other.
            Box(panel, "cbVolatile").Checked = true;
            Assert.False(Box(panel, "cbFinal").Enabled);
            Box(panel, "cbVolatile").Checked = false;
            Box(panel, "cbFinal").Checked = true;
            Assert.False(Box(panel, "cbVolatile").Enabled);
        }

        [Fact]
        public void InterfaceFieldsArePublicStaticFinalAndLocked()
        {
            ClassFile cf = TestData.Load("Classic");
            // The panel is built after the class becomes an interface, so its constructor sees the
            // interface flag.
            cf.Access |= ClassAccess.Interface;
            var panel = new FieldInfo(cf.Fields.First(f => f.Name.Content == "ratio"));
            foreach (string name in new[] { "cbPublic", "cbStatic", "cbFinal" })
                Assert.True(Box(panel, name).Checked && !Box(panel, name).Enabled, name);
            foreach (string name in new[] { "cbProtected", "cbPrivate", "cbVolatile", "cbTransient", "cbEnum" })
                Assert.False(Box(panel, name).Checked || Box(panel, name).Enabled, name);
            // Unchecking final from code does not release volatile; it stays disabled for an
            // interface field.
            Box(panel, "cbFinal").Checked = false;
            Assert.False(Box(panel, "cbVolatile").Enabled);
        }

        [Fact]
        public void MethodPanelSavesFlagsNameAndSignature()
        {
            FormMain form = UI.Open(UI.DataPath("Classic"));
            // Matches by text prefix, since method node texts start with the name followed by the
            // descriptor.
            EditPanel panel = UI.Select(form, UI.Node(form, "MethodRoot", "run("));
            Box(panel, "cbSynchronized").Checked = true;
            UI.Find<TextBox>(panel, "tbName").Text = "start";
            UI.Find<Button>(panel, "btnSave").PerformClick();

            // After saving, the node text is the new name plus the unchanged descriptor ()V.
            Method method = (Method)UI.Node(form, "MethodRoot", "start()V").Tag;
            Assert.Equal(MethodAccess.Public | MethodAccess.Synchronized, method.Access);
            form.Dispose();
        }

        private static MethodInfo MethodPanel(ClassFile cf, string name)
        {
            return new MethodInfo(cf.Methods.First(m => m.Name.Content == name));
        }

        [Fact]
        public void AbstractExcludesTheModifiersOfABody()
        {
            // Static and abstract exclude each other; abstract then disables every modifier that
            // needs a method body.
            MethodInfo panel = MethodPanel(TestData.Load("Classic"), "pick");
            Box(panel, "cbStatic").Checked = true;
            Assert.False(Box(panel, "cbAbstract").Enabled);
            Box(panel, "cbStatic").Checked = false;
            Box(panel, "cbAbstract").Checked = true;
            foreach (string name in new[] { "cbPrivate", "cbStatic", "cbFinal", "cbSynchronized", "cbNative", "cbStrict" })
                Assert.False(Box(panel, name).Enabled, name);
            Box(panel, "cbAbstract").Checked = false;
            Assert.True(Box(panel, "cbStatic").Enabled && Box(panel, "cbPrivate").Enabled);
            // Checking private clears an already checked protected rather than disabling the box.
            Box(panel, "cbProtected").Checked = true;
            Box(panel, "cbPrivate").Checked = true;
            Assert.False(Box(panel, "cbProtected").Checked);
        }

        [Fact]
        public void ConstructorsAndStaticInitialisersLockTheirFlags()
        {
            MethodInfo init = MethodPanel(TestData.Load("Classic"), "<init>");
            foreach (string name in new[] { "cbAbstract", "cbBridge", "cbFinal", "cbNative", "cbStatic", "cbSynchronized" })
                Assert.False(Box(init, name).Checked || Box(init, name).Enabled, name);
            // Toggling private on a constructor leaves abstract locked.
            Box(init, "cbPrivate").Checked = true;
            Box(init, "cbPrivate").Checked = false;
            Assert.False(Box(init, "cbAbstract").Enabled);

            MethodInfo clinit = MethodPanel(TestData.Load("Classic"), "run");
            // Typing in the name and signature boxes, with no save, is enough to switch the panel
            // into static initialiser mode: static is forced on and public is cleared.
            UI.Find<TextBox>(clinit, "tbSignature").Text = "()V";
            UI.Find<TextBox>(clinit, "tbName").Text = "<clinit>";
            Assert.True(Box(clinit, "cbStatic").Checked);
            Assert.False(Box(clinit, "cbPublic").Checked);
            foreach (string name in new[] { "cbStatic", "cbPublic", "cbPrivate", "cbProtected", "cbAbstract", "cbSynthetic" })
                Assert.False(Box(clinit, name).Enabled, name);
        }

        [Fact]
        public void InterfaceMethodsFollowTheClassVersion()
        {
            ClassFile cf = TestData.Load("Classic");
            cf.Access |= ClassAccess.Interface;
            // Major version 51 is below Java 8 (52), so interface methods are forced public and
            // abstract and the listed boxes are locked.
            cf.VersionMajor = 51;
            MethodInfo before8 = MethodPanel(cf, "pick");
            Assert.True(Box(before8, "cbPublic").Checked && Box(before8, "cbAbstract").Checked);
            foreach (string name in new[] { "cbPublic", "cbAbstract", "cbProtected", "cbFinal", "cbSynchronized", "cbNative", "cbPrivate" })
                Assert.False(Box(before8, name).Enabled, name);
            Method fail = cf.Methods.First(m => m.Name.Content == "fail");
            // The new name needs a Utf8 entry in the constant pool; the static initialiser in an
            // interface stays static and is neither abstract nor public.
            fail.Name = cf.Constants.CreateUtf8("<clinit>");
            fail.Access = MethodAccess.Static;
            MethodInfo clinit = new MethodInfo(fail);
            Assert.True(Box(clinit, "cbStatic").Checked);
            Assert.False(Box(clinit, "cbAbstract").Checked || Box(clinit, "cbPublic").Checked);

            // From version 52, public is checked but editable; unchecking it unlocks private but
            // not protected, and private then locks public and abstract.
            cf.VersionMajor = 52;
            MethodInfo java8 = MethodPanel(cf, "run");
            Assert.True(Box(java8, "cbPublic").Checked && Box(java8, "cbPublic").Enabled);
            Assert.False(Box(java8, "cbProtected").Enabled || Box(java8, "cbNative").Enabled);
            Box(java8, "cbPublic").Checked = false;
            Assert.True(Box(java8, "cbPrivate").Enabled);
            Assert.False(Box(java8, "cbProtected").Enabled);
            Box(java8, "cbPrivate").Checked = true;
            Assert.False(Box(java8, "cbPublic").Enabled || Box(java8, "cbAbstract").Enabled);
        }
    }
}
