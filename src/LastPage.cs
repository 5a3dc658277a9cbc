/*
 * Final wizard page that reports how the install ended. When it becomes active it shows only the
 * Finish button and reads the "Success" and "Exception" values left on the page named
 * "ProcessingPage". If the status is "false", it swaps the title and body text for a failure
 * message and logs it. Otherwise it keeps the thank-you text and logs success.
 */
#region namespace
using System;
#endregion

namespace NorraDor
{
    /// <summary>
    /// Summary description for LastPage.
    /// </summary>
    internal class LastPage : SMS.Windows.Forms.InteriorWizardPage
    {
        #region attributes
        /// <summary>
        /// Body text; keeps the designer's thank-you message unless activation finds a failure.
        /// </summary>
        private System.Windows.Forms.Label label1;
        #endregion

        #region component designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion 
        #region Constructor
        public LastPage()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
        #endregion

        #region Dispose method

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LastPage));
            label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(base.m_headerPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.Text = "Installation Complete";
            // 
            // m_headerPicture
            // 
            this.m_headerPicture.Image = ((System.Drawing.Image)(resources.GetObject("m_headerPicture.Image")));
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(41, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(412, 171);
            this.label1.TabIndex = 5;
            this.label1.Text = "Thank You for installing VELRANEXHelpDesk.";
            // 
            // LastPage
            // 
            this.Controls.Add(this.label1);
            this.Name = "LastPage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.m_headerPanel, 0);
            this.Controls.SetChildIndex(this.m_headerSeparator, 0);
            this.Controls.SetChildIndex(this.m_titleLabel, 0);
            this.Controls.SetChildIndex(this.m_headerPicture, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        protected internal override bool OnSetActive()
        {
            Utils.LogManager.write("LastPage OnSetActive() function call.");
            // If the base page refuses activation, nothing below runs: no buttons or text change.
            if(!base.OnSetActive()) 
            {
                return false;
            }

            // Only Finish is enabled, so the user cannot step back from this page.
            Wizard.SetWizardButtons(SMS.Windows.Forms.WizardButton.Finish);

            // If no page has this name, the default success text stays and no outcome is logged.
            SMS.Windows.Forms.WizardPage page = Wizard.GetWizardPage("ProcessingPage");
            if(page != null) 
            {
                // get the process status from the prev. page
                string status = (string)page.GetParam("Success");
                // Only the exact string "false" counts as failure; null, "true" or any other value
                // takes the success branch.
                if((status != null) && (status == "false"))
                {
                    Utils.LogManager.write("Installation Failed.");
                    Exception exception = (Exception)page.GetParam("Exception");
                    
                    m_titleLabel.Text = "Installation Failed!";

                    // A failure without a stored exception gets the generic message with no detail
                    // line.
                    if(exception == null)
                    {
                        label1.Text = "An Unexpected error occured while installing VELRANEXHelpDesk.\r\nPlease contact your Administrator";
                    }
                    else 
                    {
                        label1.Text = String.Format("An Unexpected error occured while installing VELRANEXHelpDesk: \r\n{0}\r\nPlease contact your Administrator", exception.Message);
                    }

                    // The final text is logged with an "Error" argument.
                    Utils.LogManager.write("LastPage Message: " + label1.Text, "Error");
                }
                else 
                {
                    Utils.LogManager.write("Installation Successfully Complete.");
                }
            }

            // Returns true on failure as well, so the page still shows the error.
            return true;
        }
    }
}
