// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook): Outlook is a host
// program that is not here, so this keeps its data as folders on disk, with only the members
// that the setup calls. The profile folder (local application data, Outlook) holds a folder a
// store, each store its nested folders, and a text file a sent mail.
using System;
using System.Collections;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlStoreType
    {
        olStoreDefault = 1
    }

    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlImportance
    {
        olImportanceNormal = 1
    }

    public interface _Application
    {
        NameSpace GetNamespace(string Type);
        object CreateItem(OlItemType ItemType);
        void Quit();
    }

    public interface Application : _Application
    {
    }

    public class ApplicationClass : Application
    {
        private readonly string m_profile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Outlook");

        public ApplicationClass()
        {
            if (!Directory.Exists(m_profile))
            {
                Directory.CreateDirectory(Path.Combine(m_profile, "Personal Folders", "Inbox"));
            }
        }

        public NameSpace GetNamespace(string Type)
        {
            return new NameSpace(m_profile);
        }

        public object CreateItem(OlItemType ItemType)
        {
            return new _MailItem(m_profile);
        }

        /// <summary>
        /// Nothing to close: every change is already on disk.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class NameSpace
    {
        private readonly string m_profile;

        internal NameSpace(string profile)
        {
            m_profile = profile;
        }

        /// <summary>
        /// The stores.
        /// </summary>
        public Folders Folders
        {
            get { return new Folders(m_profile, m_profile); }
        }

        /// <summary>
        /// Mounts a stand-in .pst: a text file with a folder path a line, its parts separated by
        /// \ (lines that start with # are comments), as a store named after the file.
        /// </summary>
        public void AddStoreEx(object Store, OlStoreType Type)
        {
            string pstFile = (string)Store;
            string name = Path.GetFileNameWithoutExtension(pstFile.Substring(pstFile.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
            string storePath = Path.Combine(m_profile, name);
            string[] lines = File.ReadAllLines(pstFile);
            Directory.CreateDirectory(storePath);
            foreach (string line in lines)
            {
                if (line.Trim().Length > 0 && !line.StartsWith("#"))
                {
                    Directory.CreateDirectory(Path.Combine(storePath, line.Trim().Replace('\\', Path.DirectorySeparatorChar)));
                }
            }
        }

        /// <summary>
        /// Unmounts the store: its folder goes, the .pst file stays.
        /// </summary>
        public void RemoveStore(MAPIFolder Folder)
        {
            Directory.Delete(Folder.m_path, true);
        }
    }

    public class Folders : IEnumerable
    {
        private readonly string m_profile;
        private readonly string m_path;

        internal Folders(string profile, string path)
        {
            m_profile = profile;
            m_path = path;
        }

        /// <summary>
        /// The subfolder of that name, or null.
        /// </summary>
        public MAPIFolder this[string name]
        {
            get
            {
                string path = Path.Combine(m_path, name);
                return Directory.Exists(path) ? new MAPIFolder(m_profile, path) : null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            string[] paths = Directory.GetDirectories(m_path);
            Array.Sort(paths, StringComparer.Ordinal);
            return Array.ConvertAll(paths, delegate(string path) { return new MAPIFolder(m_profile, path); }).GetEnumerator();
        }
    }

    public class MAPIFolder
    {
        private readonly string m_profile;
        internal string m_path;

        internal MAPIFolder(string profile, string path)
        {
            m_profile = profile;
            m_path = path;
        }

        public string Name
        {
            get { return Path.GetFileName(m_path); }
        }

        /// <summary>
        /// Outlook's form: \\Store\Folder\Sub.
        /// </summary>
        public string FullFolderPath
        {
            get { return "\\\\" + m_path.Substring(m_profile.Length + 1).Replace(Path.DirectorySeparatorChar, '\\'); }
        }

        public Folders Folders
        {
            get { return new Folders(m_profile, m_path); }
        }

        /// <summary>
        /// Moves the folder, subfolders and all, into the destination folder.
        /// </summary>
        public void MoveTo(MAPIFolder DestinationFolder)
        {
            string target = Path.Combine(DestinationFolder.m_path, Name);
            Directory.Move(m_path, target);
            m_path = target;
        }

        /// <summary>
        /// Kept in a file in the folder.
        /// </summary>
        public string WebViewURL
        {
            get
            {
                string file = Path.Combine(m_path, "WebViewURL.txt");
                return File.Exists(file) ? File.ReadAllText(file) : "";
            }
            set { File.WriteAllText(Path.Combine(m_path, "WebViewURL.txt"), value); }
        }
    }

    public class _MailItem
    {
        private readonly string m_profile;

        internal _MailItem(string profile)
        {
            m_profile = profile;
        }

        public string To { get; set; }
        public string Subject { get; set; }
        public OlImportance Importance { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// Writes the message as a text file into the profile folder.
        /// </summary>
        public void Send()
        {
            File.WriteAllText(Path.Combine(m_profile, "Sent " + DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff") + ".txt"),
                "To: " + To + "\r\nSubject: " + Subject + "\r\nImportance: " + Importance + "\r\n\r\n" + Body + "\r\n");
        }
    }
}
