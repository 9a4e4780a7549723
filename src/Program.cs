/*
 * Widens the console to 128 columns, logs startup through NLog, then runs FormDriver as the main
 * window until it closes.
 */
using System;
using System.Windows.Forms;

namespace JavaBytecodeEditor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            int CONSOLE_WIDTH = 128;
            // Buffer width is set before window width because the window cannot be wider than its
            // buffer.
            Console.BufferWidth = CONSOLE_WIDTH;
            Console.WindowWidth = CONSOLE_WIDTH;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var logger = NLog.LogManager.GetCurrentClassLogger();
            logger.Info("Starting...");
            Application.Run(new FormDriver());
        }
    }
}
