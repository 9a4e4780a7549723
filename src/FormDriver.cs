using System;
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
            // The first window opens once the message loop runs: its open dialog may be cancelled
            // at once, and the loop must be running to end then.
            Application.Idle += OpenFirstForm;
        }

        private void OpenFirstForm(object sender, EventArgs e)
        {
            Application.Idle -= OpenFirstForm;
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
