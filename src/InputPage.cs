/*
 * Builds the install-options page: a drop-down of every Outlook folder, two path boxes and a check
 * box, all in one 412-pixel column. Each control's change event copies its current value into the
 * page's parameters. Activating the page opens Outlook, stores the application object as a
 * parameter too, and refills the drop-down by walking every store's folder tree.
 */
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace NorraDor
{
    /// <summary>
    /// Asks where to install: the Outlook folder for the help desk folders, the client install
    /// folder, the network shared folder and whether to add the toolbar button. ProcessingPage
    /// reads the answers from this page's parameters.
    /// </summary>
    internal class InputPage : SMS.Windows.Forms.InteriorWizardPage
    {
        private ComboBox folderComboBox = new ComboBox();
        private TextBox folderPathTextBox = new TextBox();
        private TextBox networkFolderPathTextBox = new TextBox();
        private CheckBox addInCheckBox = new CheckBox();

        public InputPage()
        {
            this.Name = "InputPage";
            this.m_titleLabel.Text = "Installation Options";
            AddLabel("Outlook folder for the help desk folders:", 73);
            // DropDownList allows only listed folders, and DisplayMember shows each item as its
            // \\Store\Folder path while the item itself stays the folder object.
            this.folderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.folderComboBox.DisplayMember = "FullFolderPath";
            this.folderComboBox.Bounds = new Rectangle(41, 91, 412, 21);
            // The parameter holds the folder object, not its path. The text and check box handlers
            // work the same way, so a box the user never changes, or a check box left unticked,
            // leaves its parameter unset and GetParam returns null for it.
            this.folderComboBox.SelectedIndexChanged += delegate { AddParam("SelectedFolder", folderComboBox.SelectedItem); };
            AddLabel("Client install folder:", 121);
            this.folderPathTextBox.Bounds = new Rectangle(41, 139, 412, 20);
            this.folderPathTextBox.TextChanged += delegate { AddParam("FolderPath", folderPathTextBox.Text); };
            AddLabel("Network shared folder:", 169);
            this.networkFolderPathTextBox.Bounds = new Rectangle(41, 187, 412, 20);
            this.networkFolderPathTextBox.TextChanged += delegate { AddParam("NetworkFolderPath", networkFolderPathTextBox.Text); };
            this.addInCheckBox.Text = "Add the \"New Help Desk Ticket\" button to Outlook";
            this.addInCheckBox.Bounds = new Rectangle(41, 221, 412, 24);
            this.addInCheckBox.CheckedChanged += delegate { AddParam("AddInFlag", addInCheckBox.Checked); };
            this.Controls.AddRange(new Control[] { folderComboBox, folderPathTextBox, networkFolderPathTextBox, addInCheckBox });
        }

        /// <summary>
        /// Places a 16-pixel-high caption at y. Each input sits 18 pixels below its caption, for
        /// example caption at 73 and drop-down at 91.
        /// </summary>
        private void AddLabel(string text, int y)
        {
            Label label = new Label();
            label.Text = text;
            label.Bounds = new Rectangle(41, y, 412, 16);
            this.Controls.Add(label);
        }

        /// <summary>
        /// Opens Outlook and lists every folder of every store.
        /// </summary>
        protected internal override bool OnSetActive()
        {
            Utils.LogManager.write("InputPage OnSetActive() function call.");
            if (!base.OnSetActive())
            {
                return false;
            }
            Outlook.Application app = new Outlook.ApplicationClass();
            AddParam("OutlookApplication", app);
            // Clearing first keeps a second activation, after Back, from listing each folder
            // twice.
            this.folderComboBox.Items.Clear();
            AddFolders(app.GetNamespace("MAPI").Folders);
            return true;
        }

        /// <summary>
        /// Adds each folder and then recurses into its subfolders, so the list is depth-first with
        /// every parent just before its children.
        /// </summary>
        private void AddFolders(Outlook.Folders folders)
        {
            foreach (Outlook.MAPIFolder folder in folders)
            {
                this.folderComboBox.Items.Add(folder);
                AddFolders(folder.Folders);
            }
        }
    }
}
