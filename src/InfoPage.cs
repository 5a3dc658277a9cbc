using System.Drawing;
using System.Windows.Forms;

namespace NorraDor
{
    /// <summary>
    /// A wizard page that shows a title and one text.
    /// </summary>
    internal class InfoPage : SMS.Windows.Forms.InteriorWizardPage
    {
        public InfoPage(string title, string text)
        {
            m_titleLabel.Text = title;
            Label label = new Label();
            label.Bounds = new Rectangle(41, 73, 412, 171);
            label.Text = text;
            Controls.Add(label);
        }
    }
}
