// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook), so that OutlookUnload builds and
// runs where there is no Outlook and no COM. It holds only what OutlookUnload calls and reads a mail store from
// plain files: the folder named by OUTLOOK_STORE (default "Outlook" in the current directory) holds the stores,
// each store its folders and each folder its items, one file an item, all in name order. An item file holds
// "Name: value" lines, named as the SQL parameters they feed, then a blank line, then the body.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Microsoft.Office.Interop.Outlook
{
    public interface _Application
    {
        void Quit();
    }

    public class Application : _Application
    {
        public NameSpace GetNamespace(string Type)
        {
            return new NameSpace();
        }

        public void Quit()
        {
        }
    }

    public class NameSpace
    {
        public FoldersClass Folders => new FoldersClass(Environment.GetEnvironmentVariable("OUTLOOK_STORE") ?? "Outlook", "\\");
    }

    public class FoldersClass
    {
        private readonly string[] directories;
        private readonly string parentPath;
        private int position;

        public FoldersClass(string directory, string parentPath)
        {
            directories = Directory.GetDirectories(directory);
            Array.Sort(directories, StringComparer.Ordinal);
            this.parentPath = parentPath;
        }

        public int Count => directories.Length;

        /// <summary>Indexed from 1, as in Outlook.</summary>
        public MAPIFolder this[object Index] => Folder((int)Index - 1);

        public MAPIFolder GetFirst()
        {
            position = 0;
            return Folder(position);
        }

        public MAPIFolder GetNext()
        {
            return Folder(++position);
        }

        /// <summary>Null past the last folder, as in Outlook.</summary>
        private MAPIFolder Folder(int index)
        {
            return index < directories.Length ? new MAPIFolder(directories[index], parentPath + "\\" + Path.GetFileName(directories[index])) : null;
        }
    }

    public class MAPIFolder
    {
        private readonly string directory;

        public MAPIFolder(string directory, string folderPath)
        {
            this.directory = directory;
            FolderPath = folderPath;
        }

        public string Name => Path.GetFileName(directory);
        public string FolderPath { get; }
        public FoldersClass Folders => new FoldersClass(directory, FolderPath);
        public ItemsClass Items => new ItemsClass(directory);
    }

    public class ItemsClass : IEnumerable
    {
        private readonly string[] files;

        public ItemsClass(string directory)
        {
            files = Directory.GetFiles(directory);
            Array.Sort(files, StringComparer.Ordinal);
        }

        public int Count => files.Length;

        /// <summary>An item whose MessageClass starts with "REPORT." is a delivery report, not a MailItem.</summary>
        public IEnumerator GetEnumerator()
        {
            foreach (string file in files)
            {
                MailItem item = new MailItem(file);
                yield return item.MessageClass.StartsWith("REPORT.", StringComparison.Ordinal) ? new ReportItem() : (object)item;
            }
        }
    }

    /// <summary>A delivery report; OutlookUnload reads nothing of it.</summary>
    public class ReportItem
    {
    }

    /// <summary>Stands for Attachments, ItemProperties, Links, Recipients and UserProperties.</summary>
    public class ItemCollection
    {
        public int Count { get; set; }
    }

    public class FormDescription
    {
        public string Name { get; set; }
    }

    public class MailItem
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public MailItem(string file)
        {
            string[] lines = File.ReadAllLines(file);
            int n = 0;
            for (; n < lines.Length && lines[n] != ""; n++)
            {
                int colon = lines[n].IndexOf(':');
                values[lines[n].Substring(0, colon).Trim()] = lines[n].Substring(colon + 1).Trim();
            }
            values["Body"] = string.Join(Environment.NewLine, lines.Skip(n + 1));
            if (!values.ContainsKey("EntryID")) values["EntryID"] = Path.GetFileName(file);
        }

        private string S([CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out string value) ? value : "";
        }

        private bool B([CallerMemberName] string name = null)
        {
            return values.ContainsKey(name) && bool.Parse(values[name]);
        }

        private int I([CallerMemberName] string name = null)
        {
            return values.ContainsKey(name) ? int.Parse(values[name], CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>A date not given is 4501-01-01, Outlook's "none".</summary>
        private DateTime D([CallerMemberName] string name = null)
        {
            return values.ContainsKey(name) ? DateTime.Parse(values[name], CultureInfo.InvariantCulture) : new DateTime(4501, 1, 1);
        }

        public ItemCollection Attachments => new ItemCollection { Count = I("Attachments_Count") };
        public ItemCollection ItemProperties => new ItemCollection { Count = I("ItemProperties_Count") };
        public ItemCollection Links => new ItemCollection { Count = I("Links_Count") };
        public ItemCollection Recipients => new ItemCollection { Count = I("Recipients_Count") };
        public ItemCollection ReplyRecipients => new ItemCollection { Count = I("ReplyRecipients_Count") };
        public ItemCollection UserProperties => new ItemCollection { Count = I("UserProperties_Count") };
        public FormDescription FormDescription => new FormDescription { Name = S("FormDescription_Name") };
        /// <summary>Null unless the file names it.</summary>
        public MAPIFolder SaveSentMessageFolder => values.ContainsKey("SaveSentMessageFolder_FolderPath") ? new MAPIFolder(null, values["SaveSentMessageFolder_FolderPath"]) : null;
        public bool AlternateRecipientAllowed => B();
        public bool AutoForwarded => B();
        public bool AutoResolvedWinner => B();
        public string BCC => S();
        public string BillingInformation => S();
        public string Body => S();
        public int BodyFormat => I();
        public string Categories => S();
        public string Companies => S();
        public string CC => S();
        public string ConversationIndex => S();
        public string ConversationTopic => S();
        public DateTime CreationTime => D();
        public DateTime DeferredDeliveryTime => D();
        public bool DeleteAfterSubmit => B();
        public int DownloadState => I();
        public string EntryID => S();
        public DateTime ExpiryTime => D();
        public DateTime FlagDueBy => D();
        public int FlagIcon => I();
        public string FlagRequest => S();
        public int FlagStatus => I();
        public string HTMLBody => S();
        public int InternetCodepage => I();
        public bool IsConflict => B();
        public DateTime LastModificationTime => D();
        public int MarkForDownload => I();
        public string MessageClass => S();
        public string Mileage => S();
        public bool NoAging => B();
        public bool OriginatorDeliveryReportRequested => B();
        public int OutlookInternalVersion => I();
        public string OutlookVersion => S();
        public int Permission => I();
        public int PermissionService => I();
        public int ReadReceiptRequested => I();
        public string ReceivedByEntryID => S();
        public string ReceivedByName => S();
        public string ReceivedOnBehalfOfEntryID => S();
        public string ReceivedOnBehalfOfName => S();
        public DateTime ReceivedTime => D();
        public bool RecipientReassignmentProhibited => B();
        public bool ReminderOverrideDefault => B();
        public bool ReminderPlaySound => B();
        public bool ReminderSet => B();
        public string ReminderSoundFile => S();
        public DateTime ReminderTime => D();
        public int RemoteStatus => I();
        public string ReplyRecipientNames => S();
        public bool Saved => B();
        public string SenderEmailAddress => S();
        public string SenderEmailType => S();
        public string SenderName => S();
        public int Sensitivity => I();
        public int Sent => I();
        public DateTime SentOn => D();
        public string SentOnBehalfOfName => S();
        public int Size => I();
        public string Subject => S();
        public bool Submitted => B();
        public string To => S();
        public bool UnRead => B();
        public string VotingOptions => S();
        public string VotingResponse => S();
    }
}
