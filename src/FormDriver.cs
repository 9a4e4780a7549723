using System.Windows.Forms;

namespace JavaBytecodeEditor
{
    /// <summary>
    /// Keeps the program running while any editor window is open. Each window holds its own
    /// class file; the program ends when the last one closes.
    /// </summary>
    public class FormDriver : ApplicationContext
    {
        private int openForms = 0;

        public FormDriver()
        {
            SpawnNewForm();
        }

        /// <summary>
        /// Opens a new editor window, which asks for its own class file.
        /// </summary>
        public void SpawnNewForm()
        {
            FormMain form = new FormMain(this);
            openForms++;
            form.FormClosed += (s, e) =>
            {
                if (--openForms == 0)
                    ExitThread();
            };
            form.Show();
        }
    }
}
