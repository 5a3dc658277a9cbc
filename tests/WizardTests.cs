/*
 * Drives the setup wizard through its buttons and checks what a run leaves behind: folders in the
 * Outlook profile, files, registry values, the install XML on the share and sent mail. The
 * constructor points the profile, program and system folders into a fresh root, starts from the
 * assembly's folder, where the client files are, and clears both registry keys. Fill walks to
 * InputPage and answers it. Install then starts ProcessingPage, answers its mail prompt and waits
 * for LastPage. WaitFor runs the wizard's messages except while the worker thread's prompt is up.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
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
        /// <summary>
        /// The registry is not under root, so the constructor deletes these keys before each test.
        /// </summary>
        private const string ClientKey = @"SOFTWARE\Wow6432Node\FenvoNix Systems\Help Desk\Version(4.3.0)\Client";
        private const string AddInKey = @"Software\Wow6432Node\Microsoft\Office\Outlook\Addins\CCSHDBTN.Addin";
        /// <summary>
        /// All four are expected on the share. The client folder gets all but IsLicense40.dll,
        /// which the full install test looks for under Program Files (x86) instead.
        /// </summary>
        private static readonly string[] ClientFiles = { "IsLicense40.dll", "CCSHD430.dll", "ccssafe.dll", "CCSHDBTN.dll" };
        /// <summary>
        /// A new GUID per test class instance keeps each test's files apart from every other run.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "NorraDor.Tests", Guid.NewGuid().ToString("N"));
        private readonly SetupWizard wizard = new SetupWizard();
        /// <summary>
        /// Snapshot taken before the test opens anything, so PromptUp and MessageBox count only
        /// forms this test adds.
        /// </summary>
        private readonly Form[] formsBefore = Application.OpenForms.Cast<Form>().ToArray();

        public WizardTests()
        {
            // Mono derives LocalApplicationData from XDG_DATA_HOME, so the Outlook profile lands
            // at Profile.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
            Environment.SetEnvironmentVariable("programfiles", Path.Combine(root, "Program Files"));
            Environment.SetEnvironmentVariable("SystemRoot", Path.Combine(root, "Windows"));
            // Install reads the client files from the current directory. The theory test switches
            // it to a folder of altered copies.
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(SetupWizard).Assembly.Location);
            // With false, a missing key is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(ClientKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(AddInKey, false);
        }

        public void Dispose()
        {
            wizard.Dispose();
        }

        private string Profile
        {
            get { return Path.Combine(root, "data", "Outlook"); }
        }

        /// <summary>
        /// Waits, running the wizard's messages unless the worker thread's prompt is up: Mono's
        /// drawing is not safe on two threads at once.
        /// </summary>
        private static void WaitFor(Func<bool> done, bool runWizard = true)
        {
            // 3000 rounds of 10 ms cap the wait at about 30 seconds, after which the assertion
            // fails.
            for (int i = 0; i < 3000 && !done(); i++)
            {
                if (runWizard)
                {
                    Application.DoEvents();
                }
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        private void Click(string text)
        {
            // Buttons are found by their text, mnemonic ampersand included. Single throws unless
            // exactly one matches.
            wizard.Controls.OfType<Button>().Single(button => button.Text == text).PerformClick();
        }

        /// <summary>
        /// Walks to InputPage and answers it.
        /// </summary>
        private WizardPage Fill(string folder, bool addIn)
        {
            // Show raises OnLoad, which activates the first page.
            wizard.Show();
            Click("&Next >");
            // The second Next activates InputPage, whose OnSetActive opens Outlook and fills the
            // drop-down from the profile.
            Click("&Next >");
            WizardPage input = wizard.GetWizardPage("InputPage");
            ComboBox folders = input.Controls.OfType<ComboBox>().Single();
            // Setting SelectedItem raises SelectedIndexChanged, which stores SelectedFolder.
            // Single throws if the folder is not listed.
            folders.SelectedItem = folders.Items.Cast<Outlook.MAPIFolder>().Single(item => item.FullFolderPath == folder);
            // The text boxes come back in the order InputPage added them: client folder first,
            // network folder last.
            input.Controls.OfType<TextBox>().First().Text = Path.Combine(root, "client");
            input.Controls.OfType<TextBox>().Last().Text = Directory.CreateDirectory(Path.Combine(root, "share")).FullName;
            // Setting Checked to false when it is already false raises no event, so AddInFlag
            // stays unset.
            input.Controls.OfType<CheckBox>().Single().Checked = addIn;
            return input;
        }

        /// <summary>
        /// Whether a form beside those open before the test and the wizard is open.
        /// </summary>
        private bool PromptUp
        {
            // Plus one for the wizard, so any further form counts as the prompt. For example, 0
            // forms before, then the wizard makes 1 and the prompt makes 2.
            get { return Application.OpenForms.Count > formsBefore.Length + 1; }
        }

        /// <summary>
        /// Waits for the worker thread's prompt and gives it time to paint, as Mono's drawing
        /// also breaks when a thread is aborted while it paints.
        /// </summary>
        private Form MessageBox()
        {
            WaitFor(() => PromptUp, false);
            Thread.Sleep(500);
            // The one form that is neither the wizard nor open before the test.
            return Application.OpenForms.Cast<Form>().Single(form => form != wizard && !formsBefore.Contains(form));
        }

        /// <summary>
        /// Runs the install to LastPage, answering the activation mail's prompt, and gives
        /// LastPage's title.
        /// </summary>
        private string Install(bool addIn, DialogResult answer)
        {
            // When the profile folder is missing, the first ApplicationClass creates the Personal
            // Folders store with its Inbox, so this folder exists.
            Fill(@"\\Personal Folders\Inbox", addIn);
            Click("&Next >");
            // The first Next reaches the ready page; the second activates ProcessingPage, which
            // starts the install.
            Click("&Next >");
            // None means the test expects the install to end before the mail prompt.
            if (answer != DialogResult.None)
            {
                Form box = MessageBox();
                // The box belongs to the worker thread, so its DialogResult is set on that thread,
                // which closes the modal prompt.
                box.BeginInvoke(new MethodInvoker(delegate { box.DialogResult = answer; }));
                WaitFor(() => !PromptUp, false);
            }
            WizardPage last = wizard.GetWizardPage("LastPage");
            WaitFor(() => last.Visible);
            // The title label reads either "Installation Complete" or "Installation Failed!".
            return last.Controls.OfType<Label>().Select(label => label.Text).First(text => text.StartsWith("Installation"));
        }

        private string Installed(string name)
        {
            // The string cast gives null when the element is missing.
            return (string)XElement.Load(Path.Combine(root, "share", "CCSHDInstallPath.xml")).Element(name);
        }

        [Fact]
        public void StartOpensOnTheFirstPageAndNextWalksToInputPage()
        {
            wizard.Show();
            WizardPage[] pages = wizard.Controls.OfType<WizardPage>().ToArray();
            Assert.Equal(6, pages.Length);
            // After Show, only the first page is visible.
            Assert.Same(pages[0], pages.Single(page => page.Visible));
            Click("&Next >");
            Click("&Next >");
            Assert.Same(wizard.GetWizardPage("InputPage"), pages.Single(page => page.Visible));
        }

        [Fact]
        public void InputPageListsEveryFolderAndKeepsTheAnswers()
        {
            // With the profile already present, ApplicationClass adds no default store, so only
            // these two stores exist.
            Directory.CreateDirectory(Path.Combine(Profile, "Mailbox", "Inbox", "Tickets"));
            Directory.CreateDirectory(Path.Combine(Profile, "Archive", "2025"));
            WizardPage input = Fill(@"\\Mailbox\Inbox", true);

            // Stores and folders come back sorted by ordinal name, each parent before its
            // subfolders.
            Assert.Equal(new[] { @"\\Archive", @"\\Archive\2025", @"\\Mailbox", @"\\Mailbox\Inbox", @"\\Mailbox\Inbox\Tickets" },
                input.Controls.OfType<ComboBox>().Single().Items.Cast<Outlook.MAPIFolder>().Select(folder => folder.FullFolderPath));
            Assert.Equal(@"\\Mailbox\Inbox", ((Outlook.MAPIFolder)input.GetParam("SelectedFolder")).FullFolderPath);
            Assert.Equal(Path.Combine(root, "client"), input.GetParam("FolderPath"));
            Assert.Equal(Path.Combine(root, "share"), input.GetParam("NetworkFolderPath"));
            Assert.Equal(true, input.GetParam("AddInFlag"));
            Assert.NotNull(input.GetParam("OutlookApplication"));
        }

        [Fact]
        public void InstallImportsCopiesRegistersAndSendsTheMail()
        {
            Assert.Equal("Installation Complete", Install(true, DialogResult.OK));

            string share = Path.Combine(root, "share");
            Outlook.NameSpace outlook = new Outlook.ApplicationClass().GetNamespace("MAPI");
            // Only the original store remains, so the imported store has been removed again.
            Assert.Equal(new[] { "Personal Folders" }, outlook.Folders.Cast<Outlook.MAPIFolder>().Select(store => store.Name));
            Outlook.MAPIFolder helpDesk = outlook.Folders["Personal Folders"].Folders["Inbox"].Folders["Help Desk"];
            Outlook.MAPIFolder[] subfolders = helpDesk.Folders.Cast<Outlook.MAPIFolder>().ToArray();
            // Ordinal order puts Closed before Open.
            Assert.Equal(new[] { "Closed Tickets", "Open Tickets" }, subfolders.Select(folder => folder.Name));
            // Help Desk and both of its subfolders have their web view set to the share path.
            Assert.All(subfolders.Concat(new[] { helpDesk }), folder => Assert.Equal(share, folder.WebViewURL));

            foreach (string file in ClientFiles)
            {
                Assert.True(File.Exists(Path.Combine(share, file)), file);
                Assert.Equal(file != "IsLicense40.dll", File.Exists(Path.Combine(root, "client", file)));
            }
            // The folder name ends with a space, so this path must match exactly.
            Assert.True(File.Exists(Path.Combine(root, "Program Files (x86)", "FenvoNix ", "IsLicense40.dll")));

            Assert.Equal(@"\\Personal Folders\Inbox\Help Desk", Installed("PSTIstallPath"));
            Assert.Equal(Path.Combine(root, "client"), Installed("ClientInstallPath"));
            Assert.Equal("4.3.0", Installed("CCSHDVersion"));
            Assert.Equal("True", Installed("CCSHDBtnAddin"));

            RegistryKey key = Registry.LocalMachine.OpenSubKey(ClientKey);
            Assert.Equal(@"\\Personal Folders\Inbox\Help Desk", key.GetValue("HelpDeskPath"));
            Assert.Equal("true", key.GetValue("IsInstallSetup"));
            Assert.Equal("4.3.0", key.GetValue("CCSHDVersion"));
            Assert.Equal(3, Registry.LocalMachine.OpenSubKey(AddInKey).GetValue("LoadBehavior"));

            // Single also checks that exactly one mail was written.
            string mail = File.ReadAllText(Directory.GetFiles(Profile, "Sent *.txt").Single());
            Assert.Contains("To: sales@vendor.example", mail);
            Assert.Contains("Subject: Installation of VELRANEX HelpDesk 4.3.0", mail);
        }

        [Fact]
        public void InstallWithoutTheAddInKeepsTheButtonOnTheShareAndMailCancelSendsNone()
        {
            // Answering Cancel to the prompt still completes the install, but no mail is sent.
            Assert.Equal("Installation Complete", Install(false, DialogResult.Cancel));

            Assert.True(File.Exists(Path.Combine(root, "share", "CCSHDBTN.dll")));
            Assert.False(File.Exists(Path.Combine(root, "client", "CCSHDBTN.dll")));
            Assert.True(File.Exists(Path.Combine(root, "client", "CCSHD430.dll")));
            Assert.Null(Registry.LocalMachine.OpenSubKey(AddInKey));
            Assert.Equal("False", Installed("CCSHDBtnAddin"));
            Assert.Empty(Directory.GetFiles(Profile, "Sent *.txt"));
        }

        [Fact]
        public void InstallFailsWhenTheStoreIsAlreadyMounted()
        {
            Directory.CreateDirectory(Path.Combine(Profile, "Personal Folders", "Inbox"));
            // A store with the same name as the one the install mounts.
            Directory.CreateDirectory(Path.Combine(Profile, "VELRANEX HelpDesk-4.3.0", "Help Desk"));

            Assert.Equal("Installation Failed!", Install(true, DialogResult.None));
            Assert.Contains(wizard.GetWizardPage("LastPage").Controls.OfType<Label>(),
                label => label.Text.Contains(": \r\nVELRANEX HelpDesk-4.3.0 Store already exists.\r\n"));
            // The failure comes before anything is moved into the chosen Inbox.
            Assert.False(Directory.Exists(Path.Combine(Profile, "Personal Folders", "Inbox", "Help Desk")));
        }

        /// <summary>
        /// Installs from a folder of the client files where regsvr32 refuses an empty ccssafe.dll,
        /// or, without the add-in, CCSHDBTN.dll, which then goes to the share alone, is missing.
        /// </summary>
        [Theory]
        [InlineData("ccssafe.dll", true)]
        [InlineData("CCSHDBTN.dll", false)]
        public void InstallFailsWhenAClientFileCannotBeRegisteredOrCopied(string file, bool addIn)
        {
            string source = Directory.CreateDirectory(Path.Combine(root, "source")).FullName;
            foreach (string client in ClientFiles)
            {
                // The relative path resolves against the assembly folder set in the constructor.
                File.Copy(client, Path.Combine(source, client));
            }
            if (addIn)
            {
                File.WriteAllText(Path.Combine(source, file), "");
            }
            else
            {
                File.Delete(Path.Combine(source, file));
            }
            // Install now reads the client files from the altered copy.
            Environment.CurrentDirectory = source;

            Assert.Equal("Installation Failed!", Install(addIn, DialogResult.None));
            Assert.Contains(wizard.GetWizardPage("LastPage").Controls.OfType<Label>(), label => label.Text.Contains(file));
            // The install XML is absent, so the failure comes before it is written.
            Assert.False(File.Exists(Path.Combine(root, "share", "CCSHDInstallPath.xml")));
        }

        /// <summary>
        /// Mono keeps a registry key as a folder: a file in its place fails CreateSubKey, as a
        /// missing right does on Windows.
        /// </summary>
        [Theory]
        [InlineData("fenvonix systems/help desk/version(4.3.0)/client", DialogResult.None)]
        [InlineData("microsoft/office/outlook/addins/ccshdbtn.addin", DialogResult.Cancel)]
        public void InstallFailsWhenARegistryKeyCannotBeCreated(string key, DialogResult answer)
        {
            // MONO_REGISTRY_PATH points at Mono's registry folder, where key names are stored in
            // lower case.
            string blocked = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), "LocalMachine", "software", "wow6432node", key);
            Directory.CreateDirectory(Path.GetDirectoryName(blocked));
            // A file where the key's folder should be makes CreateSubKey fail.
            File.WriteAllText(blocked, "");
            try
            {
                // The client key case expects the failure before the mail prompt; the add-in key
                // case expects it after the prompt, answered with Cancel.
                Assert.Equal("Installation Failed!", Install(true, answer));
            }
            finally
            {
                // Removing the file lets later tests create the key.
                File.Delete(blocked);
            }
        }

        [Fact]
        public void CancelDuringTheMailPromptEndsTheInstallAndClosesTheWizard()
        {
            Fill(@"\\Personal Folders\Inbox", true);
            Click("&Next >");
            Click("&Next >");
            MessageBox();
            // Mono disables every form while a message box is up; on Windows the worker thread's
            // prompt leaves the wizard, and so its Cancel, enabled.
            wizard.Enabled = true;
            // Cancel asks ProcessingPage's OnWizardCancel whether to close.
            Click("Cancel");

            // The worker thread is read through reflection from ProcessingPage's private
            // MainThread field.
            Thread worker = (Thread)typeof(ProcessingPage).GetField("MainThread", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(wizard.GetWizardPage("ProcessingPage"));
            // Join fails the test if the worker has not ended within 10 seconds.
            Assert.True(worker.Join(10000));
            // Closing a form shown with Show disposes it.
            Assert.True(wizard.IsDisposed);
            Assert.Empty(Directory.GetFiles(Profile, "Sent *.txt"));
        }
    }
}
