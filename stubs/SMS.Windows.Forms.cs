// Stand-in for the SMS.Windows.Forms wizard library, which no registry serves: a small working
// wizard with only the members that the setup's pages and form use.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SMS.Windows.Forms
{
    /// <summary>
    /// The wizard buttons that SetWizardButtons enables.
    /// </summary>
    [Flags]
    public enum WizardButton
    {
        None = 0,
        Back = 1,
        Next = 2,
        Finish = 4
    }

    /// <summary>
    /// A page of a WizardForm, with named parameters that other pages read.
    /// </summary>
    public class WizardPage : UserControl
    {
        private readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        public WizardPage()
        {
            Size = new Size(497, 313);
        }

        /// <summary>
        /// The wizard this page sits on.
        /// </summary>
        public WizardForm Wizard
        {
            get { return Parent as WizardForm; }
        }

        protected internal virtual bool OnSetActive()
        {
            return true;
        }

        protected internal virtual string OnWizardCancel()
        {
            return "Cancel";
        }

        public object GetParam(string name)
        {
            object value;
            return m_params.TryGetValue(name, out value) ? value : null;
        }

        public void AddParam(string name, object value)
        {
            m_params[name] = value;
        }
    }

    /// <summary>
    /// A wizard page with a white header holding a title and a picture, and a line under it.
    /// </summary>
    public class InteriorWizardPage : WizardPage
    {
        protected Panel m_headerPanel;
        protected PictureBox m_headerPicture;
        protected Label m_titleLabel;
        protected Label m_headerSeparator;

        public InteriorWizardPage()
        {
            m_headerPanel = new Panel();
            m_headerPanel.BackColor = Color.White;
            m_headerPanel.Bounds = new Rectangle(0, 0, Width, 62);
            m_titleLabel = new Label();
            m_titleLabel.BackColor = Color.White;
            m_titleLabel.Font = new Font(Font, FontStyle.Bold);
            m_titleLabel.Bounds = new Rectangle(20, 20, Width - 100, 20);
            m_headerPicture = new PictureBox();
            m_headerPicture.BackColor = Color.White;
            m_headerPicture.Bounds = new Rectangle(Width - 60, 4, 54, 54);
            m_headerSeparator = new Label();
            m_headerSeparator.BorderStyle = BorderStyle.Fixed3D;
            m_headerSeparator.Bounds = new Rectangle(0, 62, Width, 2);
            Controls.AddRange(new Control[] { m_headerPicture, m_titleLabel, m_headerSeparator, m_headerPanel });
        }
    }

    /// <summary>
    /// A form that shows its WizardPage controls one at a time, with Back, Next, Finish and Cancel.
    /// </summary>
    public class WizardForm : Form
    {
        private readonly List<WizardPage> m_pages = new List<WizardPage>();
        private int m_selectedIndex = -1;
        private readonly Button m_backButton = new Button();
        private readonly Button m_nextButton = new Button();
        private readonly Button m_finishButton = new Button();
        private readonly Button m_cancelButton = new Button();

        public WizardForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            ClientSize = new Size(497, 360);
            Label separator = new Label();
            separator.BorderStyle = BorderStyle.Fixed3D;
            separator.Bounds = new Rectangle(0, 313, 497, 2);
            Controls.Add(separator);
            AddButton(m_backButton, "< &Back", 178, delegate { ActivatePage(m_selectedIndex - 1); });
            AddButton(m_nextButton, "&Next >", 253, delegate { ActivatePage(m_selectedIndex + 1); });
            AddButton(m_finishButton, "&Finish", 331, delegate { Close(); });
            AddButton(m_cancelButton, "Cancel", 409, delegate
            {
                if (m_pages[m_selectedIndex].OnWizardCancel() == "Cancel")
                {
                    Close();
                }
            });
        }

        private void AddButton(Button button, string text, int x, EventHandler click)
        {
            button.Text = text;
            button.Bounds = new Rectangle(x, 325, 75, 23);
            button.Click += click;
            Controls.Add(button);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            WizardPage page = e.Control as WizardPage;
            if (page != null)
            {
                page.Visible = false;
                page.Location = Point.Empty;
                m_pages.Add(page);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (m_pages.Count > 0)
            {
                ActivatePage(0);
            }
        }

        /// <summary>
        /// Shows the page at the index, with Back and Next (Finish on the last page) enabled
        /// until the page's OnSetActive sets its own.
        /// </summary>
        public void ActivatePage(int index)
        {
            if (m_selectedIndex >= 0)
            {
                m_pages[m_selectedIndex].Visible = false;
            }
            m_selectedIndex = index;
            WizardPage page = m_pages[index];
            page.Visible = true;
            SetWizardButtons((index > 0 ? WizardButton.Back : WizardButton.None)
                | (index < m_pages.Count - 1 ? WizardButton.Next : WizardButton.Finish));
            page.OnSetActive();
        }

        public void SetWizardButtons(WizardButton buttons)
        {
            m_backButton.Enabled = (buttons & WizardButton.Back) != 0;
            m_nextButton.Enabled = (buttons & WizardButton.Next) != 0;
            m_finishButton.Enabled = (buttons & WizardButton.Finish) != 0;
        }

        public WizardPage GetWizardPage(string name)
        {
            return m_pages.Find(delegate(WizardPage page) { return page.Name == name; });
        }
    }
}
