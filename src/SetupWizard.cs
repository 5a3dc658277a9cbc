/*
 * Builds the six-page install wizard. WizardForm keeps pages in the order they are added and Back
 * and Next step by one, so this array's order is the order the user walks.
 */
using System.Windows.Forms;

namespace NorraDor
{
    /// <summary>
    /// The setup wizard. ProcessingPage activates page 5, LastPage, when the install ends.
    /// </summary>
    internal class SetupWizard : SMS.Windows.Forms.WizardForm
    {
        public SetupWizard()
        {
            Text = "VELRANEX HelpDesk 4.3.0 Setup";
            // Inserting a page before LastPage moves it off index 5, which ProcessingPage
            // activates by number. The second page's text tells the user about the activation mail
            // and that Outlook is closed.
            Controls.AddRange(new Control[]
            {
                new InfoPage("Welcome", "Welcome to the VELRANEX HelpDesk 4.3.0 Setup.\r\n\r\nThis wizard installs the help desk into Outlook. Click Next to continue."),
                new InfoPage("Before You Install", "Setup works through Outlook: it imports the help desk folders into an Outlook folder that you choose.\r\n\r\nIt will send an email to FenvoNix to activate your trial support, and it closes Outlook when it ends."),
                new InputPage(),
                new InfoPage("Ready to Install", "Setup is ready to install VELRANEX HelpDesk 4.3.0.\r\n\r\nNext starts the install."),
                new ProcessingPage(),
                new LastPage()
            });
        }
    }
}
