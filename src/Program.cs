/*
 * Starts the setup wizard on an STA thread, as WinForms and COM need.
 */
using System;
using System.Windows.Forms;

namespace NorraDor
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new SetupWizard());
        }
    }
}
