/*
 * Copies the mail in the first Outlook store into SQL Server, one stored-procedure call per
 * message. Main opens the connection and defines the parameter list of the shared command once. It
 * then walks the store's top-level folders in two passes: the first collects their names, and the
 * second hands each folder's items to GetMailItems. GetMailItems fills every parameter from one
 * message and runs the procedure, reusing that same command for all messages and folders. The
 * connection stays open for the whole run and is closed only after every folder has been visited.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookUnload
{
    internal static class ReloadMail
    {
        /// <summary>
        /// Built from the SQL application setting when the class is first used, before Main runs.
        /// Main opens it once and closes it at the end, and every insert goes through it.
        /// </summary>
        private static SqlConnection CN = new SqlConnection(My.MySettingsProperty.Settings.SQL);
        /// <summary>
        /// One command object is shared by all calls. Its parameters are added once in Main and
        /// their values are overwritten for each message. GetMailItems looks parameters up by name,
        /// so Main must add them before any folder is processed.
        /// </summary>
        private static SqlCommand CMD = new SqlCommand("InsertNewMail", CN);

        /// <summary>
        /// Outlook's interop objects are COM objects, so the main thread is placed in a
        /// single-threaded apartment before any of them is created.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Console.Write("Разгрузка базы OUTLOOK в SQL (by ExampleAuthor)");
            CN.Open();
            // Makes "InsertNewMail" run as a procedure name rather than as SQL text. Each name
            // added below has to match a parameter of that procedure, and the SqlDbType chosen for
            // it decides how the value from the Outlook property is sent.
            CMD.CommandType = CommandType.StoredProcedure;
            CMD.Parameters.Add("FolderName", SqlDbType.NVarChar);
            CMD.Parameters.Add("AlternateRecipientAllowed", SqlDbType.Bit);
            CMD.Parameters.Add("Attachments_Count", SqlDbType.Int);
            CMD.Parameters.Add("AutoForwarded", SqlDbType.Bit);
            CMD.Parameters.Add("AutoResolvedWinner", SqlDbType.Bit);
            CMD.Parameters.Add("BCC", SqlDbType.NVarChar);
            CMD.Parameters.Add("BillingInformation", SqlDbType.NVarChar);
            CMD.Parameters.Add("Body", SqlDbType.NVarChar);
            CMD.Parameters.Add("BodyFormat", SqlDbType.Int);
            CMD.Parameters.Add("Categories", SqlDbType.NVarChar);
            CMD.Parameters.Add("Companies", SqlDbType.NVarChar);
            CMD.Parameters.Add("CC", SqlDbType.NVarChar);
            CMD.Parameters.Add("ConversationIndex", SqlDbType.NVarChar);
            CMD.Parameters.Add("ConversationTopic", SqlDbType.NVarChar);
            CMD.Parameters.Add("CreationTime", SqlDbType.DateTime);
            CMD.Parameters.Add("DeferredDeliveryTime", SqlDbType.DateTime);
            CMD.Parameters.Add("DeleteAfterSubmit", SqlDbType.Bit);
            CMD.Parameters.Add("DownloadState", SqlDbType.Int);
            CMD.Parameters.Add("EntryID", SqlDbType.NVarChar);
            CMD.Parameters.Add("ExpiryTime", SqlDbType.DateTime);
            CMD.Parameters.Add("FlagDueBy", SqlDbType.DateTime);
            CMD.Parameters.Add("FlagIcon", SqlDbType.Int);
            CMD.Parameters.Add("FlagRequest", SqlDbType.NVarChar);
            CMD.Parameters.Add("FlagStatus", SqlDbType.Int);
            CMD.Parameters.Add("FormDescription_Name", SqlDbType.NVarChar);
            CMD.Parameters.Add("HTMLBody", SqlDbType.NVarChar);
            CMD.Parameters.Add("InternetCodepage", SqlDbType.Int);
            CMD.Parameters.Add("IsConflict", SqlDbType.Bit);
            CMD.Parameters.Add("ItemProperties_Count", SqlDbType.Int);
            CMD.Parameters.Add("LastModificationTime", SqlDbType.DateTime);
            CMD.Parameters.Add("Links_Count", SqlDbType.Int);
            CMD.Parameters.Add("MarkForDownload", SqlDbType.Int);
            CMD.Parameters.Add("MessageClass", SqlDbType.NVarChar);
            CMD.Parameters.Add("Mileage", SqlDbType.NVarChar);
            CMD.Parameters.Add("NoAging", SqlDbType.Bit);
            CMD.Parameters.Add("OriginatorDeliveryReportRequested", SqlDbType.Bit);
            CMD.Parameters.Add("OutlookInternalVersion", SqlDbType.Int);
            CMD.Parameters.Add("OutlookVersion", SqlDbType.NVarChar);
            CMD.Parameters.Add("Permission", SqlDbType.Int);
            CMD.Parameters.Add("PermissionService", SqlDbType.Int);
            CMD.Parameters.Add("ReadReceiptRequested", SqlDbType.Int);
            CMD.Parameters.Add("ReceivedByEntryID", SqlDbType.NVarChar);
            CMD.Parameters.Add("ReceivedByName", SqlDbType.NVarChar);
            CMD.Parameters.Add("ReceivedOnBehalfOfEntryID", SqlDbType.NVarChar);
            CMD.Parameters.Add("ReceivedOnBehalfOfName", SqlDbType.NVarChar);
            CMD.Parameters.Add("ReceivedTime", SqlDbType.DateTime);
            CMD.Parameters.Add("RecipientReassignmentProhibited", SqlDbType.Bit);
            CMD.Parameters.Add("Recipients_Count", SqlDbType.Int);
            CMD.Parameters.Add("ReminderOverrideDefault", SqlDbType.Bit);
            CMD.Parameters.Add("ReminderPlaySound", SqlDbType.Bit);
            CMD.Parameters.Add("ReminderSet", SqlDbType.Bit);
            CMD.Parameters.Add("ReminderSoundFile", SqlDbType.NVarChar);
            CMD.Parameters.Add("ReminderTime", SqlDbType.DateTime);
            CMD.Parameters.Add("RemoteStatus", SqlDbType.Int);
            CMD.Parameters.Add("ReplyRecipientNames", SqlDbType.NVarChar);
            CMD.Parameters.Add("ReplyRecipients_Count", SqlDbType.Int);
            CMD.Parameters.Add("Saved", SqlDbType.Bit);
            CMD.Parameters.Add("SaveSentMessageFolder_FolderPath", SqlDbType.NVarChar);
            CMD.Parameters.Add("SenderEmailAddress", SqlDbType.NVarChar);
            CMD.Parameters.Add("SenderEmailType", SqlDbType.NVarChar);
            CMD.Parameters.Add("SenderName", SqlDbType.NVarChar);
            CMD.Parameters.Add("Sensitivity", SqlDbType.Int);
            CMD.Parameters.Add("Sent", SqlDbType.Int);
            CMD.Parameters.Add("SentOn", SqlDbType.DateTime);
            CMD.Parameters.Add("SentOnBehalfOfName", SqlDbType.NVarChar);
            CMD.Parameters.Add("Size", SqlDbType.Int);
            CMD.Parameters.Add("Subject", SqlDbType.NVarChar);
            CMD.Parameters.Add("Submitted", SqlDbType.Bit);
            CMD.Parameters.Add("To", SqlDbType.NVarChar);
            CMD.Parameters.Add("UnRead", SqlDbType.Bit);
            CMD.Parameters.Add("UserProperties_Count", SqlDbType.Int);
            CMD.Parameters.Add("VotingOptions", SqlDbType.NVarChar);
            CMD.Parameters.Add("VotingResponse", SqlDbType.NVarChar);
            // FolderNames[i] must describe the same folder as the i-th folder visited in the
            // second pass. Both passes use the same GetFirst/GetNext order, which keeps them
            // aligned.
            List<string> FolderNames;
            int i;
            Outlook.ItemsClass MailItems;
            Outlook.FoldersClass Folders;
            Outlook.NameSpace oNS;
            Outlook.MAPIFolder StoreFolder;
            // Creates an Outlook application object, and every later folder and item comes from
            // it. It is released through Quit once all folders have been read.
            Outlook.Application oApp = new Outlook.Application();
            Console.WriteLine(" - Start.");
            oNS = oApp.GetNamespace("MAPI");
            FolderNames = new List<string>();
            // Outlook collections are 1-based, so this is the first store in the profile. Only
            // this store is exported.
            StoreFolder = oNS.Folders[1];
            // The cast to FoldersClass gives access to GetFirst and GetNext, which step through
            // the folders with an internal cursor.
            Folders = (Outlook.FoldersClass)StoreFolder.Folders;
            // GetFirst moves the cursor to the start, and the loop below then adds Count − 1 more
            // names. With five folders, i runs from 1 to 4, giving five names. The store is
            // expected to have at least one top-level folder.
            FolderNames.Add(Folders.GetFirst().Name);
            for (i = 1; i <= StoreFolder.Folders.Count - 1; i++)
            {
                // Only top-level folders are listed. Subfolders are not walked, so their mail is
                // not exported.
                FolderNames.Add(Folders.GetNext().Name);
            }
            // Calling GetFirst again rewinds the cursor, so the second pass meets the folders in
            // the same order as the name pass and index i still matches FolderNames[i].
            MailItems = (Outlook.ItemsClass)Folders.GetFirst().Items;
            GetMailItems(MailItems, FolderNames[0]);
            for (i = 1; i <= StoreFolder.Folders.Count - 1; i++)
            {
                MailItems = (Outlook.ItemsClass)Folders.GetNext().Items;
                // Each folder is handled on its own. A failure inside one folder is caught in
                // GetMailItems, and the loop then goes on with the next folder.
                GetMailItems(MailItems, FolderNames[i]);
            }
            ((Outlook._Application)oApp).Quit();
            // Closed only after every folder is processed, because each call to GetMailItems runs
            // the shared command on this open connection.
            CN.Close();
            Console.WriteLine("End");
        }

        /// <summary>
        /// Sends each mail item in one folder to the stored procedure and prints the item's EntryID
        /// whenever the procedure returns a positive number. FolderName is written on every row so
        /// that the procedure can tell which folder the message came from.
        /// </summary>
        private static void GetMailItems(Outlook.ItemsClass MailItems, string FolderName)
        {
            // The total printed here is the folder's full item count, non-mail items included. It
            // can therefore be larger than the number of rows actually sent.
            Console.WriteLine(FolderName + " - всего " + MailItems.Count.ToString());
            // Counts the messages whose procedure call finished. It is printed only from the
            // catch, where it shows how far the folder got before failing.
            int i = 0;
            int Result;
            try
            {
                // Only mail items are sent; reports, meeting requests and other items are passed
                // over. Any failure reading a property or running the procedure ends the loop for
                // the rest of this folder and jumps to the catch.
                foreach (Outlook.MailItem Item in MailItems.OfType<Outlook.MailItem>())
                {
                    // Set on every pass, even though it does not change within one call, because
                    // the command is shared across folders and still holds the previous folder's
                    // name.
                    CMD.Parameters["FolderName"].Value = FolderName;
                    CMD.Parameters["AlternateRecipientAllowed"].Value = Item.AlternateRecipientAllowed;
                    // The count properties, such as Attachments, Recipients and UserProperties,
                    // are stored as numbers only. The collections themselves are not exported.
                    CMD.Parameters["Attachments_Count"].Value = Item.Attachments.Count;
                    CMD.Parameters["AutoForwarded"].Value = Item.AutoForwarded;
                    CMD.Parameters["AutoResolvedWinner"].Value = Item.AutoResolvedWinner;
                    CMD.Parameters["BCC"].Value = Item.BCC;
                    CMD.Parameters["BillingInformation"].Value = Item.BillingInformation;
                    CMD.Parameters["Body"].Value = Item.Body;
                    CMD.Parameters["BodyFormat"].Value = Item.BodyFormat;
                    CMD.Parameters["Categories"].Value = Item.Categories;
                    CMD.Parameters["Companies"].Value = Item.Companies;
                    CMD.Parameters["CC"].Value = Item.CC;
                    CMD.Parameters["ConversationIndex"].Value = Item.ConversationIndex;
                    CMD.Parameters["ConversationTopic"].Value = Item.ConversationTopic;
                    CMD.Parameters["CreationTime"].Value = Item.CreationTime;
                    CMD.Parameters["DeferredDeliveryTime"].Value = Item.DeferredDeliveryTime;
                    CMD.Parameters["DeleteAfterSubmit"].Value = Item.DeleteAfterSubmit;
                    CMD.Parameters["DownloadState"].Value = Item.DownloadState;
                    CMD.Parameters["EntryID"].Value = Item.EntryID;
                    CMD.Parameters["ExpiryTime"].Value = Item.ExpiryTime;
                    CMD.Parameters["FlagDueBy"].Value = Item.FlagDueBy;
                    CMD.Parameters["FlagIcon"].Value = Item.FlagIcon;
                    CMD.Parameters["FlagRequest"].Value = Item.FlagRequest;
                    CMD.Parameters["FlagStatus"].Value = Item.FlagStatus;
                    // This line and the SaveSentMessageFolder line read a property of a nested
                    // object, so that object has to exist for the message to be stored.
                    CMD.Parameters["FormDescription_Name"].Value = Item.FormDescription.Name;
                    CMD.Parameters["HTMLBody"].Value = Item.HTMLBody;
                    CMD.Parameters["InternetCodepage"].Value = Item.InternetCodepage;
                    CMD.Parameters["IsConflict"].Value = Item.IsConflict;
                    CMD.Parameters["ItemProperties_Count"].Value = Item.ItemProperties.Count;
                    CMD.Parameters["LastModificationTime"].Value = Item.LastModificationTime;
                    CMD.Parameters["Links_Count"].Value = Item.Links.Count;
                    CMD.Parameters["MarkForDownload"].Value = Item.MarkForDownload;
                    CMD.Parameters["MessageClass"].Value = Item.MessageClass;
                    CMD.Parameters["Mileage"].Value = Item.Mileage;
                    CMD.Parameters["NoAging"].Value = Item.NoAging;
                    CMD.Parameters["OriginatorDeliveryReportRequested"].Value = Item.OriginatorDeliveryReportRequested;
                    CMD.Parameters["OutlookInternalVersion"].Value = Item.OutlookInternalVersion;
                    CMD.Parameters["OutlookVersion"].Value = Item.OutlookVersion;
                    CMD.Parameters["Permission"].Value = Item.Permission;
                    CMD.Parameters["PermissionService"].Value = Item.PermissionService;
                    CMD.Parameters["ReadReceiptRequested"].Value = Item.ReadReceiptRequested;
                    CMD.Parameters["ReceivedByEntryID"].Value = Item.ReceivedByEntryID;
                    CMD.Parameters["ReceivedByName"].Value = Item.ReceivedByName;
                    CMD.Parameters["ReceivedOnBehalfOfEntryID"].Value = Item.ReceivedOnBehalfOfEntryID;
                    CMD.Parameters["ReceivedOnBehalfOfName"].Value = Item.ReceivedOnBehalfOfName;
                    CMD.Parameters["ReceivedTime"].Value = Item.ReceivedTime;
                    CMD.Parameters["RecipientReassignmentProhibited"].Value = Item.RecipientReassignmentProhibited;
                    CMD.Parameters["Recipients_Count"].Value = Item.Recipients.Count;
                    CMD.Parameters["ReminderOverrideDefault"].Value = Item.ReminderOverrideDefault;
                    CMD.Parameters["ReminderPlaySound"].Value = Item.ReminderPlaySound;
                    CMD.Parameters["ReminderSet"].Value = Item.ReminderSet;
                    CMD.Parameters["ReminderSoundFile"].Value = Item.ReminderSoundFile;
                    CMD.Parameters["ReminderTime"].Value = Item.ReminderTime;
                    CMD.Parameters["RemoteStatus"].Value = Item.RemoteStatus;
                    CMD.Parameters["ReplyRecipientNames"].Value = Item.ReplyRecipientNames;
                    CMD.Parameters["ReplyRecipients_Count"].Value = Item.ReplyRecipients.Count;
                    CMD.Parameters["Saved"].Value = Item.Saved;
                    CMD.Parameters["SaveSentMessageFolder_FolderPath"].Value = Item.SaveSentMessageFolder.FolderPath;
                    CMD.Parameters["SenderEmailAddress"].Value = Item.SenderEmailAddress;
                    CMD.Parameters["SenderEmailType"].Value = Item.SenderEmailType;
                    CMD.Parameters["SenderName"].Value = Item.SenderName;
                    CMD.Parameters["Sensitivity"].Value = Item.Sensitivity;
                    CMD.Parameters["Sent"].Value = Item.Sent;
                    CMD.Parameters["SentOn"].Value = Item.SentOn;
                    CMD.Parameters["SentOnBehalfOfName"].Value = Item.SentOnBehalfOfName;
                    CMD.Parameters["Size"].Value = Item.Size;
                    CMD.Parameters["Subject"].Value = Item.Subject;
                    CMD.Parameters["Submitted"].Value = Item.Submitted;
                    CMD.Parameters["To"].Value = Item.To;
                    CMD.Parameters["UnRead"].Value = Item.UnRead;
                    CMD.Parameters["UserProperties_Count"].Value = Item.UserProperties.Count;
                    CMD.Parameters["VotingOptions"].Value = Item.VotingOptions;
                    CMD.Parameters["VotingResponse"].Value = Item.VotingResponse;
                    // ExecuteScalar returns the first column of the first row the procedure
                    // yields. If the procedure yields no rows, the null it returns converts to 0,
                    // so no NEW line is printed for that message.
                    Result = Convert.ToInt32(CMD.ExecuteScalar());
                    // Incremented only after the procedure has run, so a failure while reading
                    // properties or executing leaves i at the number of messages fully sent. For
                    // example, if the 8th message fails, i is 7.
                    i++;
                    // Only a positive result is reported, so messages for which the procedure
                    // returns 0 are sent without printing anything.
                    if (Result > 0) Console.WriteLine("NEW :" + FolderName + " : " + Item.EntryID);
                }
            }
            catch (Exception)
            {
                // Reached only when a failure stops the folder part-way. A folder read without
                // errors prints nothing here, and Main then moves on to the next folder.
                Console.WriteLine("Прочиталось - " + i.ToString());
            }
        }
    }
}
