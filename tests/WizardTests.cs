using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SMS.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace NorraDor.Tests
{
    /// <summary>
    /// Drives the wizard as Program builds it, each test with its own Outlook profile and folders.
    /// </summary>
    public class WizardTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "NorraDor.Tests", Guid.NewGuid().ToString("N"));
        private readonly SetupWizard wizard = new SetupWizard();

        public WizardTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
        }

        public void Dispose()
        {
            wizard.Dispose();
        }

        private string Profile
        {
            get { return Path.Combine(root, "data", "Outlook"); }
        }

        private static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 3000 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        private void Click(string text)
        {
            wizard.Controls.OfType<Button>().Single(button => button.Text == text).PerformClick();
        }

        /// <summary>
        /// Walks to InputPage and answers it.
        /// </summary>
        private WizardPage Fill(string folder, bool addIn)
        {
            wizard.Show();
            Click("&Next >");
            Click("&Next >");
            WizardPage input = wizard.GetWizardPage("InputPage");
            ComboBox folders = input.Controls.OfType<ComboBox>().Single();
            folders.SelectedItem = folders.Items.Cast<Outlook.MAPIFolder>().Single(item => item.FullFolderPath == folder);
            input.Controls.OfType<TextBox>().First().Text = Path.Combine(root, "client");
            input.Controls.OfType<TextBox>().Last().Text = Directory.CreateDirectory(Path.Combine(root, "share")).FullName;
            input.Controls.OfType<CheckBox>().Single().Checked = addIn;
            return input;
        }

        [Fact]
        public void StartOpensOnTheFirstPageAndNextWalksToInputPage()
        {
            wizard.Show();
            WizardPage[] pages = wizard.Controls.OfType<WizardPage>().ToArray();
            Assert.Equal(6, pages.Length);
            Assert.Same(pages[0], pages.Single(page => page.Visible));
            Click("&Next >");
            Click("&Next >");
            Assert.Same(wizard.GetWizardPage("InputPage"), pages.Single(page => page.Visible));
        }

        [Fact]
        public void InputPageListsEveryFolderAndKeepsTheAnswers()
        {
            Directory.CreateDirectory(Path.Combine(Profile, "Mailbox", "Inbox", "Tickets"));
            Directory.CreateDirectory(Path.Combine(Profile, "Archive", "2025"));
            WizardPage input = Fill(@"\\Mailbox\Inbox", true);

            Assert.Equal(new[] { @"\\Archive", @"\\Archive\2025", @"\\Mailbox", @"\\Mailbox\Inbox", @"\\Mailbox\Inbox\Tickets" },
                input.Controls.OfType<ComboBox>().Single().Items.Cast<Outlook.MAPIFolder>().Select(folder => folder.FullFolderPath));
            Assert.Equal(@"\\Mailbox\Inbox", ((Outlook.MAPIFolder)input.GetParam("SelectedFolder")).FullFolderPath);
            Assert.Equal(Path.Combine(root, "client"), input.GetParam("FolderPath"));
            Assert.Equal(Path.Combine(root, "share"), input.GetParam("NetworkFolderPath"));
            Assert.Equal(true, input.GetParam("AddInFlag"));
            Assert.NotNull(input.GetParam("OutlookApplication"));
        }
    }
}
