/*
 * Runs the install step of a wizard on a background thread and then hands control to a later
 * wizard page. When the page becomes active it disables the wizard buttons and starts an STA
 * worker. The worker imports a help desk folder tree into the Outlook folder picked on
 * "InputPage", using a PST shipped beside the executable. It then copies and registers client
 * DLLs, copies them to a network folder, and records the install in an XML file and the registry.
 * All inputs come from "InputPage" params, and failures are stored as params on this page; success
 * or failure, the worker then marshals to the UI thread and activates page index 5.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Xml;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;                   

namespace NorraDor
{
    /// <summary>
    /// Processing page
    /// </summary>
    internal class ProcessingPage : SMS.Windows.Forms.InteriorWizardPage
    {
        private Label label1;
        private Label label2;
        private ProgressBar progressBar2;
        /// <summary>
        /// Designer container; Dispose releases it only when it was created and disposal comes from
        /// managed code.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        

        /// <summary>
        /// Lazy main/worker thread
        /// </summary>
        private Thread MainThread = null;

        /// <summary>
        /// Creates a new instance of this wizard page
        /// </summary>
        public ProcessingPage()
        {
            // Builds this page's own controls; the header controls it configures (title, picture,
            // panel, separator) come from the base wizard page.
            InitializeComponent();
            
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
     

        //This Component is OS dependent
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        public static extern int GetSystemWow64Directory(
    [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out,
     System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]
     StringBuilder lpBuffer, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)] uint size);

        /// <summary>
        /// The progress bar uses Marquee style, so it animates without a value because the worker
        /// never reports progress. Each SetChildIndex(x, 0) moves x to the front, so the controls
        /// handled last (the header ones, ending with m_headerPicture) sit on top of the labels and
        /// bar.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessingPage));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.Text = "Installing Setup";
            // 
            // m_headerPicture
            // 
            
            this.m_headerPicture.Image = ((System.Drawing.Image)(resources.GetObject("m_headerPicture.Image")));
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(41, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(412, 45);
            this.label1.TabIndex = 5;
            this.label1.Text = "Please wait while setup installs the required components......";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(41, 141);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(82, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Setup Progress:";
            // 
            // progressBar2
            // 
            this.progressBar2.BackColor = System.Drawing.SystemColors.Window;
            this.progressBar2.ForeColor = System.Drawing.Color.Lime;
            this.progressBar2.Location = new System.Drawing.Point(44, 166);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(419, 23);
            this.progressBar2.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar2.TabIndex = 9;
            // 
            // ProcessingPage
            // 
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar2);
            this.Name = "ProcessingPage";
            this.Controls.SetChildIndex(this.progressBar2, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.m_headerPanel, 0);
            this.Controls.SetChildIndex(this.m_headerSeparator, 0);
            this.Controls.SetChildIndex(this.m_titleLabel, 0);
            this.Controls.SetChildIndex(this.m_headerPicture, 0);
            ((System.ComponentModel.ISupportInitialize)(this.m_headerPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region ----- Overriden Members ----------------------

        /// <summary>
        /// Called when the wizard is cancelled.
        /// We have to kill the worker/main thread.
        /// </summary>
        /// <returns></returns>
        protected internal override String OnWizardCancel()
        {
            // The finished worker stays referenced in MainThread, so IsAlive is what separates a
            // running install from a completed one.
            if ((MainThread != null) && (MainThread.IsAlive))
            {
                try
                {
                    // Any exception thrown by Abort itself is swallowed, so cancelling always
                    // reports "Cancel" to the wizard.
                    MainThread.Abort();
                }
                catch (Exception)
                {
                }
            }
            return "Cancel";
        }

        /// <summary>
        /// Called when the wizard page becomes active. We use this event
        /// to make sure our worker thread is created and started
        /// </summary>
        protected internal override Boolean OnSetActive()
        {
            Utils.LogManager.write("Processing Page OnSetActive() function call.");
            // If the base page refuses activation, no worker is started.
            if (base.OnSetActive() == false)
            {
                return false;
            }
            // With no buttons enabled, the user cannot move on by hand; the worker's
            // ActivatePage(5) call is the only way forward.
            Wizard.SetWizardButtons(
                SMS.Windows.Forms.WizardButton.None);


            // A new worker is created on every activation, so showing this page again starts a new
            // install run.
            MainThread = new Thread(this.MainThreadProc);

            // The apartment must be chosen before Start; the worker talks to Outlook COM objects
            // and shows a MessageBox, so it runs as single-threaded apartment.
            MainThread.SetApartmentState(ApartmentState.STA);
            Utils.LogManager.write("Processing Page OnSetActive(): MainThreadProc function called.");
            MainThread.Start();

            return true;
        }

        #endregion

        #region ----- Threading routines ----------------------

        /// <summary>
        /// The STAThread attribute only has effect on a program's entry point; this thread's
        /// apartment comes from the SetApartmentState call in OnSetActive.
        /// </summary>
        [STAThread]
        private void MainThreadProc()
        {
            try
            {
                // Every exception from the install, including its deliberate throws for an
                // existing store or a failed registration, ends up in the catch below.
                this.DoActualProcessing();
            }
            catch (Exception ex)
            {
                Utils.LogManager.write("Processing Page MainThreadProc()Error occured. ErrorMessage: " + ex.Message + " Err Source: " + ex.Source, "error");
                // The failure is published as page params so a later page can read "Exception" and
                // "Success".
                AddParam("Exception", ex);
                AddParam("Success", "false");
            }


            // Invoke blocks the worker until MainThreadCommon has run on the UI thread, because
            // wizard controls belong to that thread; it runs after both success and failure.
            this.Invoke(new CommonControlDelegate(MainThreadCommon));
        }

        public void MainThreadCommon()
        {
            try
            {
                // Errors while switching pages are ignored, leaving the user on this page with the
                // buttons disabled.
                Wizard.ActivatePage(5);
            }
            catch (Exception)
            {
            }
        }



        #endregion ----- Threading routines ----------------------

        #region ----- Wizard Routines -------------------------

        /// <summary>
        /// Imports the help desk folders into the selected folder,
        /// copies and registers the client files, and writes the
        /// install information to the network folder and the registry.
        /// </summary>
        private void DoActualProcessing()
        {
            Utils.LogManager.write("Processing Page: DoActualProcessing() function call.");
            // All install choices are read from the earlier page's params: SelectedFolder,
            // AddInFlag, OutlookApplication, NetworkFolderPath and FolderPath.
            SMS.Windows.Forms.WizardPage page = Wizard.GetWizardPage("InputPage");
            
            // A missing destination folder makes the FullFolderPath access on the next line throw,
            // which MainThreadProc records as a failure.
            Microsoft.Office.Interop.Outlook.MAPIFolder selectedFolder = (Microsoft.Office.Interop.Outlook.MAPIFolder)page.GetParam("SelectedFolder");
            Utils.LogManager.write("Processing Page: DoActualProcessing() PST Destination Folder: " + selectedFolder.FullFolderPath);
            bool addInFlag = false;
            // AddInFlag stays false when the earlier page never set it.
            if (page.GetParam("AddInFlag") != null)
            {
                addInFlag = (bool)page.GetParam("AddInFlag");
            }

            Outlook.Application app = (Microsoft.Office.Interop.Outlook.Application)page.GetParam("OutlookApplication");
            // Without an Outlook instance from the earlier page, a new one is started through COM.
            if (app == null)
            {
                app = new Microsoft.Office.Interop.Outlook.ApplicationClass();
            }
            string setupFolder = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // Strips the file name from the executable path, e.g. "C:\Setup\inst.exe" has its last
            // separator at index 8, and Substring(0, 8) gives "C:\Setup".
            if (setupFolder.Contains(Path.DirectorySeparatorChar.ToString()))
            {

                setupFolder = setupFolder.Substring(0, setupFolder.LastIndexOf(Path.DirectorySeparatorChar));
            }
            // The PST is expected in the same folder as the running executable.
            string pstFile = setupFolder + "\\VELRANEX HelpDesk-4.3.0.pst";
            
            Utils.LogManager.write("Processing Page: DoActualProcessing() PSTFile Path: " + pstFile);

            // Get the MAPI NameSpace.
            Outlook.NameSpace outlookNameSpace = app.GetNamespace("MAPI");
            Utils.LogManager.write("Processing Page: DoActualProcessing() Outlook NameSpace Object Created.");

            System.Collections.IEnumerator enumStores = outlookNameSpace.Folders.GetEnumerator();
            Utils.LogManager.write("Processing Page: DoActualProcessing() Got all the folders.");

            Outlook.MAPIFolder RootFolder;
            // The first pass refuses to go on when any top-level store name already contains the
            // help desk name, so a second copy is never mounted.
            while (enumStores.MoveNext())
            {
                RootFolder = (Outlook.MAPIFolder)enumStores.Current;
                if (RootFolder.Name.Contains("VELRANEX HelpDesk-4.3.0"))
                {
                    Utils.LogManager.write("Processing Page: DoActualProcessing() VELRANEX HelpDesk-4.3.0 Store already exists.", "error");
                    throw new Exception("VELRANEX HelpDesk-4.3.0 Store already exists.");
                }

            }
            Utils.LogManager.write("Processing Page: DoActualProcessing() HelpDesk PST store not exist.");

            // Mounts the PST file as a new store in the profile.
            outlookNameSpace.AddStoreEx(pstFile, Microsoft.Office.Interop.Outlook.OlStoreType.olStoreDefault);
            Utils.LogManager.write("Processing Page: DoActualProcessing() PST added into Personal folder store.");

            // Enumerates the stores again, since the earlier enumerator was taken before the new
            // store existed.
            enumStores = outlookNameSpace.Folders.GetEnumerator();

            Outlook.MAPIFolder hdStore = null;
            while (enumStores.MoveNext())
            {
                RootFolder = (Outlook.MAPIFolder)enumStores.Current;
                Utils.LogManager.write("Processing Page: DoActualProcessing() Enumrate Current Folder Name: " + RootFolder.Name);

                // Matches by substring, and the first matching store wins.
                if (RootFolder.Name.Contains("VELRANEX HelpDesk-4.3.0"))
                {
                    hdStore = RootFolder;
                    break;
                }
            }
            if (hdStore == null)
            {
                Utils.LogManager.write("Processing Page: DoActualProcessing() Failed to add VELRANEX HelpDesk Store.", "error");
                throw new Exception("Failed to add VELRANEX HelpDesk Store. Please contact administrator.");
            }

            // Searches only the direct children of the new store for a folder whose name contains
            // "Help Desk".
            System.Collections.IEnumerator enumHelpDeskFolder = hdStore.Folders.GetEnumerator();

            Outlook.MAPIFolder helpDeskFolder = null;
            Outlook.MAPIFolder folder;
            while (enumHelpDeskFolder.MoveNext())
            {
                folder = (Outlook.MAPIFolder)enumHelpDeskFolder.Current;
                Utils.LogManager.write("Processing Page: DoActualProcessing() Under HDStrore Current Folder Name: " + folder.Name);

                if (folder.Name.Contains("Help Desk"))
                {
                    helpDeskFolder = folder;
                    break;
                }
            }
            if (helpDeskFolder == null)
            {
                // The mounted store is removed before failing, so the profile does not keep it.
                outlookNameSpace.RemoveStore(hdStore);
                Utils.LogManager.write("Processing Page: DoActualProcessing() Failed to locate VELRANEX HelpDesk folder.", "error");
                throw new Exception("Failed to locate VELRANEX HelpDesk folder. Please contact administrator.");
            }
            try
            {
                // A failed move is only logged; the lookup under the destination folder below is
                // what decides whether the import worked.
                helpDeskFolder.MoveTo(selectedFolder);
                Utils.LogManager.write("Processing Page: DoActualProcessing() HelpDesk Folder moved to Public folder.");

            }
            catch (Exception ex)
            {
                Utils.LogManager.write("Processing Page: DoActualProcessing() Error occured in HelpdeskFolder move to Destination Folder. and Err Message: " + ex.Message, "error");
            }
            // The temporary store is removed after the move whether or not the move succeeded.
            outlookNameSpace.RemoveStore(hdStore);
            Utils.LogManager.write("Processing Page: DoActualProcessing() HDStore Remove from personal folder.");
            // Unlike the substring search above, this looks up the exact name "Help Desk" under
            // the chosen destination.
            Outlook.MAPIFolder installedHdFolder = selectedFolder.Folders["Help Desk"];
            if (installedHdFolder == null)
            {
                Utils.LogManager.write("Processing Page: DoActualProcessing() Failed to locate VELRANEX HelpDesk folder.", "error");
                throw new Exception("Failed to locate VELRANEX HelpDesk folder. Please contact administrator.");
            }
            Utils.LogManager.write("Processing Page: DoActualProcessing() Final HelpDesk Folder Path: " + installedHdFolder.FullFolderPath);

            // These names have no folder, so File.Copy reads them relative to the process's
            // current directory.
            string[] fileNames = {"IsLicense40.dll","CCSHD430.dll","ccssafe.dll","CCSHDBTN.dll" };
            string xmlFileName = "CCSHDInstallPath.xml";
            string clientFolder = string.Empty;
            string networkFolder = (string)page.GetParam("NetworkFolderPath");
            Utils.LogManager.write("Processing Page: DoActualProcessing() Network Shared path: "+networkFolder);
            foreach (string file in fileNames)
            {
                // FolderPath is reread for each file because the license DLL branch below
                // overwrites clientFolder.
                clientFolder = (string)page.GetParam("FolderPath");
                Utils.LogManager.write("Processing Page: DoActualProcessing() Client Setup path: " + clientFolder);
                // The license DLL goes to a system location instead of FolderPath, e.g. with
                // SystemRoot "C:\Windows" a 32-bit system gives "C:\Windows\system32".
                if (file.Equals("IsLicense40.dll"))
                {
                    if (Is64BitOs())
                    {
                        clientFolder = Environment.GetEnvironmentVariable("programfiles");
                        clientFolder = clientFolder + " (x86)\\FenvoNix ";
                    }
                    else
                    {
                        clientFolder = Environment.GetEnvironmentVariable("SystemRoot");
                        clientFolder = clientFolder + "\\system32";
                    }
                }
                // A folder that cannot be created becomes an error naming that folder, which ends
                // the install.
                if (!Directory.Exists(clientFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(clientFolder);
                    }
                    catch (Exception)
                    {
                        throw new Exception("Failed to Create InstallFolder: " + clientFolder + ". Please contact administrator.");
                    }
                }
                string clientFile = clientFolder + "\\" + file;
                string networkFile = networkFolder + "\\" + file;
                try
                {
                    // The button DLL is copied and registered locally only when the add-in was
                    // chosen; the other three always are.
                    if (addInFlag || !file.Equals("CCSHDBTN.dll"))
                    {
                        // Overwrite is true, so existing copies from an earlier install are
                        // replaced.
                        File.Copy(file, clientFile,
                                 true);

                        Utils.LogManager.write("Client: Copy File : " + file + "; Path: " + clientFile);

                        using (Process process = new Process())
                        {
                            // Configure the process using the StartInfo properties.
                            process.StartInfo.FileName = "regsvr32.exe";
                            // regsvr32 is given the bare file name and resolves it through
                            // WorkingDirectory, which is the folder the file was just copied to;
                            // /s suppresses its dialogs.
                            process.StartInfo.Arguments = file + " /s";
                            process.StartInfo.WorkingDirectory = clientFolder;
                            // Make sure we don't create a window
                            process.StartInfo.CreateNoWindow = true;

                            process.Start();
                            // Each registration finishes before the next file is handled; a
                            // nonzero exit code fails the install.
                            process.WaitForExit();
                            if (process.ExitCode != 0)
                            {
                                throw new Exception("Failed to register " + file + ". Please contact administrator.");
                            }
                        }
                        Utils.LogManager.write("file registered successfully.");
                       
                    }
                }
                catch (Exception ex)
                {
                    Utils.LogManager.write("Exception caught while copy file and registered and Message is: " + ex.Message, "Error");
                    // Rethrowing stops the loop, so any later files are neither copied nor
                    // registered.
                    throw;
                }
                try
                {
                    // All four files, the button DLL included, go to the network folder whatever
                    // AddInFlag says; a failure here also ends the install.
                    File.Copy(file, networkFile,
                                   true);

                    Utils.LogManager.write("Network shared: Copy File : " + file + "; Path: " + networkFile);
                }
                catch (Exception ex)
                {
                    Utils.LogManager.write("Processing page: DoActualProcessing(): Error Occured in copy File in Network Folder.: Err Msg: " + ex.Message, "Error");
                    throw;
                }
            }

            #region Copy ViewFile in Network folder
            try
            {
                // Every imported folder gets the network folder path as its web view path; a
                // failure is logged and the install continues.
                SetViewPagetoAllFolder(installedHdFolder, networkFolder);
            }
            catch (Exception ex)
            {
                Utils.LogManager.write("Processing page: DoActualProcessing(): Error Occured in copy folderView File in Network Folder.: Err Msg: " + ex.Message, "Error");
            }
            #endregion

            #region Creating XML FIle

            try
            {
                // Builds an InstallInfo root with four child elements and saves it to the network
                // folder, overwriting any older file.
                XmlDocument xmlDoc = new XmlDocument();
                // CreateNode with type "element" and an empty namespace URI yields a plain
                // unqualified element.
                XmlNode xmlDocMasterNode = xmlDoc.CreateNode("element", "InstallInfo", "");

                XmlNode xmlPSTPath = xmlDoc.CreateNode("element", "PSTIstallPath", "");

                XmlNode xmlClientSetupPath = xmlDoc.CreateNode("element", "ClientInstallPath", "");
                XmlNode xmlVersion = xmlDoc.CreateNode("element", "CCSHDVersion", "");

                XmlNode xmlAddinFlag = xmlDoc.CreateNode("element", "CCSHDBtnAddin", "");

                xmlPSTPath.InnerText = installedHdFolder.FullFolderPath;

                Utils.LogManager.write("XML File:  <PSTIstallPath> node value: " + installedHdFolder.FullFolderPath);

                // clientFolder holds its value from the last loop pass; the last array entry is
                // not the license DLL, so this is the FolderPath value.
                xmlClientSetupPath.InnerText = clientFolder;
                Utils.LogManager.write("XML File:  <ClientInstallPath> node value: " + clientFolder);
                xmlVersion.InnerText = "4.3.0";
                Utils.LogManager.write("XML File:  <CCSHDVersion> node value: 4.3.0");


                xmlAddinFlag.InnerText = addInFlag.ToString();
                Utils.LogManager.write("XML File:  <CCSHDBtnAddin> node value: " + addInFlag.ToString());



                xmlDocMasterNode.AppendChild(xmlPSTPath);
                xmlDocMasterNode.AppendChild(xmlClientSetupPath);
                xmlDocMasterNode.AppendChild(xmlVersion);
                xmlDocMasterNode.AppendChild(xmlAddinFlag);
                xmlDoc.AppendChild(xmlDocMasterNode);

                xmlDoc.Save(networkFolder + "\\" + xmlFileName);
                Utils.LogManager.write("XML File created and Name: " + xmlFileName);
            }
            catch (Exception ex)
            {
                // A failure to write the XML is only logged, and the install goes on to the
                // registry step.
                Utils.LogManager.write("Processing page: DoActualProcessing(): Error Occured in Creating XML File: Err Msg: " + ex.Message, "Error");
            }
            #endregion
            try
            {
                RegistryKey key;
                // On 64-bit Windows the key is written under Wow6432Node; CreateSubKey opens the
                // key if it exists and creates it if not.
                if (Is64BitOs())
                {
                    key =
                    Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\FenvoNix Systems\Help Desk\Version(4.3.0)\Client");
                }
                else
                {
                    key =
                    Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FenvoNix Systems\Help Desk\Version(4.3.0)\Client");
                }

                // The three values overwrite any left by an earlier install of the same version.
                key.SetValue("HelpDeskPath", installedHdFolder.FullFolderPath);
                key.SetValue("IsInstallSetup", "true");
                key.SetValue("CCSHDVersion", "4.3.0");
                Utils.LogManager.write("all value are stored in Registry Entry (SOFTWARE\\FenvoNix Systems\\Help Desk\\Setup)");
                key.Close();
            }
            catch (Exception ex)
            {
                Utils.LogManager.write("Processing page: DoActualProcessing(): Error Occured in Registry Entry: Err Msg: " + ex.Message, "Error");
                // A registry failure is rethrown, which skips the mail, the add-in registration
                // and the Outlook shutdown.
                throw;
            }

            // The dialog is shown from the worker thread and blocks it until answered; only OK
            // sends the mail.
            DialogResult dr = MessageBox.Show("The install will now send an email to FenvoNix to activate your trial support.", "FenvoNix", MessageBoxButtons.OKCancel);
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                try
                {

                    Outlook._MailItem mailItem = (Outlook._MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
                    mailItem.To = "sales@vendor.example";
                    mailItem.Subject = "Installation of VELRANEX HelpDesk 4.3.0";
                    mailItem.Importance = Outlook.OlImportance.olImportanceNormal;
                    mailItem.Body = "The Automated Installation for VELRANEX HelpDesk 4.3.0 was run: please activate trial support";
                    mailItem.Send();
                    Utils.LogManager.write("Activation Mail Sent to FenvoNix.");
                }
                catch (Exception ex)
                {
                    // A failed send is only logged and does not fail the install.
                    Utils.LogManager.write("Processing page: DoActualProcessing(): Error Occured while sending the activation mail.: Err Msg: " + ex.Message, "Error");
                }
            }
            // Registers the button DLL as an Outlook add-in only when it was chosen, using the
            // Wow6432Node branch on 64-bit Windows as above.
            if (addInFlag)
            {
                try
                {
                    RegistryKey keyBtn;
                    if (Is64BitOs())
                    {
                        keyBtn =
                            Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Microsoft\Office\Outlook\Addins\CCSHDBTN.Addin");
                    }
                    else
                    {
                        keyBtn =
                            Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Office\Outlook\Addins\CCSHDBTN.Addin");
                    }
                    Utils.LogManager.write("Addin Registry Key Object created.");
                    keyBtn.SetValue("FriendlyName", "New Help Desk Ticket button");
                    keyBtn.SetValue("FileName", "CCSHDBTN.dll");
                    keyBtn.SetValue("Description", "Creates Help Desk Ticket");
                    keyBtn.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                    Utils.LogManager.write("Addin Registry is created.");
                    keyBtn.Close();
                }
                catch (Exception ex)
                {
                    Utils.LogManager.write("Processing page: DoActualProcessing(): Error Occured in Creating Addin Registry: Err Msg: " + ex.Message, "Error");
                    throw;
                }
            }
            // Shuts Outlook down once the install steps are done; every error in this block is
            // swallowed.
            try
            {
                
                ((Outlook._Application)app).Quit();
                selectedFolder = null;
                helpDeskFolder = null;
                hdStore = null;
                installedHdFolder = null;
                outlookNameSpace = null;
                app = null;
                // Clears the shared application on this page's params; the earlier page's param is
                // not touched.
                AddParam("OutlookApplication", null);

                foreach (Process item in Process.GetProcesses())
                {
                    // The match is case-insensitive and by prefix, so every process whose name
                    // starts with "outlook" is terminated.
                    if (item.ProcessName.ToLower().StartsWith("outlook"))
                    {
                        item.Kill();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Checks whether the platform is 32 bit or 64 bit
        /// </summary>
        /// <returns></returns>
        public static bool Is64BitOs()
        {
            // A nonzero return from GetSystemWow64Directory is taken to mean 64-bit Windows; zero
            // means 32-bit.
            StringBuilder sbPath = new StringBuilder(256);
            return GetSystemWow64Directory(sbPath, (uint)sbPath.Length) != 0;
        }

        /// <summary>
        /// Method to recursively set the web view path for the folder and all folders under it.
        /// </summary>
        /// <param name="RootFolder">Folder to Iterate and Update WebView for all inner Folders </param>
        /// <param name="ViewHtmlPath">Path for View Html</param>
        public static void SetViewPagetoAllFolder(Microsoft.Office.Interop.Outlook.MAPIFolder RootFolder, string ViewHtmlPath)
        {

            // Sets the folder's own path first, then recurses depth-first into each subfolder, so
            // the whole tree below the root gets the same value.
            RootFolder.WebViewURL = ViewHtmlPath;
            foreach (Microsoft.Office.Interop.Outlook.MAPIFolder subfolder in RootFolder.Folders)
            {
                SetViewPagetoAllFolder(subfolder, ViewHtmlPath);
            }

        }

        #endregion ----- Wizard Routines -------------------------

        /// <summary>
        /// Parameterless delegate that lets Control.Invoke run MainThreadCommon on the UI thread.
        /// </summary>
        private delegate void CommonControlDelegate();
    }
}
