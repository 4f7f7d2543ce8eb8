/*
 * Copies a mail item's visible attachments into temporary files and classifies each one as plain,
 * encrypted with a known or unknown driver key, or HTML5 self-encrypted. It then converts them to
 * a requested protection level and puts the results back into the mail. Prepare must run first,
 * because it fills the planned-attachment list that Encrypt, GetAllAttachments and Cleanup all
 * work from. Encrypt converts the temporary files through the driver and HTML5 wrappers, deletes
 * every visible attachment, and reinserts the planned files at their recorded positions. Prepare
 * creates the driver's ignore rule for the plugin temp path, and it is cleared after Encrypt's
 * replacement step or in Cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Encryption.FileEncryption;
using SafeGuard.OutlookPlugin.Encryption.HTML5;
using SafeGuard.OutlookPlugin.UI;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;
using SafeGuard.OutlookPlugin.Tracing;

namespace SafeGuard.OutlookPlugin.Encryption
{
    class EncryptionManager
    {
        /// <summary>
        /// Thrown from Encrypt when a file must be encrypted or re-keyed but the driver reports no
        /// accessible keyring. It escapes Encrypt without wrapping because it is raised before the
        /// replacement step's try block.
        /// </summary>
        public class NoKeyringException : Exception
        {
            public NoKeyringException()
            {
            }
        }

        /// <summary>
        /// Thrown by Prepare when the bytes read from an attachment and the file saved from it
        /// differ in length. Prepare rethrows it unchanged.
        /// </summary>
        public class OutlookAttachmentProblemException : Exception
        {
            public OutlookAttachmentProblemException()
            {
            }
        }

        /// <summary>
        /// Describes one attachment copied to a temporary file, with its status and the data needed
        /// to reinsert it. Encrypt updates FilePath, Status and Size in place as it converts the
        /// file.
        /// </summary>
        internal class PlannedAttachment
        {
            public string FilePath { get; set; }
            /// <summary>
            /// Byte length of the temporary file, refreshed after each conversion and cast from the
            /// file's long length.
            /// </summary>
            public int Size { get; set; }
            public EncryptionStatus Status { get; set; }

            /// <summary>
            /// Driver key that Prepare found on the file, or null when the file is not
            /// driver-encrypted. Encrypt compares its Guid with the current key for location-based
            /// re-encryption.
            /// </summary>
            public EncryptionKey Key { get; set; }

            /// <summary>
            /// Name used when reinserting. It starts as the sanitized original name and becomes the
            /// .html name after HTML5 encryption.
            /// </summary>
            public string NewFileName { get; set; }
            /// <summary>
            /// Name of the temporary file on disk. It can differ from NewFileName when
            /// TruncateFileName shortened the path.
            /// </summary>
            public string FileName { get { return Path.GetFileName(FilePath); } }
            /// <summary>
            /// Position copied from the original attachment and passed back to InsertAttachment.
            /// </summary>
            public int Position { get; set; }

            /// <summary>
            /// When true, Encrypt deletes the temporary file without reinserting it into the mail.
            /// </summary>
            public bool SkipReplace { get; set; }

            public static AttachmentInfo FromPlannedAttachment(PlannedAttachment attachment)
            {
                return new AttachmentInfo(attachment.FileName, attachment.Size, attachment.Status);
            }
        }

        /// <summary>
        /// Mail whose attachments Prepare reads and Encrypt replaces.
        /// </summary>
        private readonly IMailItem mailItem;
        /// <summary>
        /// Holds one entry per processed attachment, in the order VisibleAttachments returned them.
        /// Only the retry path in Encrypt empties it.
        /// </summary>
        private readonly List<PlannedAttachment> plannedAttachments;

        /// <summary>
        /// Each call creates a new random directory under the plugin temp path, so two attachments
        /// with the same name never share a file.
        /// </summary>
        public static string GetTemporaryFilePath(string filename)
        {
            return Path.Combine(GetTempDirectory(), filename);
        }

        private static string GetTempDirectory()
        {
            string randomFileName = Path.GetRandomFileName();
            // The directory path itself passes through TruncateFileName, which throws if the path
            // cannot be made to fit.
            string tempDirectoryName = TruncateFileName(Path.Combine(GetOutlookPluginTempPath(), randomFileName));

            Directory.CreateDirectory(tempDirectoryName);
            return tempDirectoryName;
        }

        private static string GetOutlookPluginTempPath()
        {
            return DriverCommunicationFactory.GetDriverCommunication().GetPluginTempPath();
        }

        /// <summary>
        /// Decides containment with Uri.IsBaseOf on both paths parsed as URIs.
        /// DeleteFileAndEmptyDirectory uses it to keep deletions under the plugin temp path.
        /// </summary>
        private static bool IsSubDirectory(string dir, string baseDir)
        {
            var baseUri = new Uri(baseDir);
            var uri = new Uri(dir);
            return baseUri.IsBaseOf(uri);
        }

        /// <summary>
        /// Limit on the whole path, not only the name. TruncateFileName returns paths of at most
        /// 229 characters.
        /// </summary>
        private const int MaxFileNameLength = 230;
        /// <summary>
        /// Longest directory part, trailing backslash included, that TruncateFileName accepts
        /// before throwing.
        /// </summary>
        private const int MaxDirectoryPathLength = 218;
        /// <summary>
        /// Set on the first retry in Encrypt, so a second mismatch between planned and visible
        /// attachments aborts instead of repeating.
        /// </summary>
        private bool containsUnhandledAttachments;
        /// <summary>
        /// Character-class regex over the escaped invalid characters. It is built only when Prepare
        /// first meets a name that needs sanitizing.
        /// </summary>
        private readonly Lazy<Regex> regexInvalidFileNameChars;
        private static readonly char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

        private static bool ContainsInvalidFileNameChars(string fileName)
        {
            return fileName.IndexOfAny(invalidFileNameChars) >= 0;
        }

        /// <summary>
        /// Grants the current Windows user full control on the temporary file. Any failure is only
        /// traced, so Prepare carries on without it.
        /// </summary>
        private void SetACL(string filePath)
        {
            try
            {
                FileSecurity fileSec = File.GetAccessControl(filePath);
                WindowsIdentity account = WindowsIdentity.GetCurrent();
                if (account != null && account.User != null)
                {
                    FileSystemAccessRule readWriteAccess = new FileSystemAccessRule(account.User,
                        FileSystemRights.FullControl, AccessControlType.Allow);
                    fileSec.SetAccessRule(readWriteAccess);
                }
                File.SetAccessControl(filePath, fileSec);
            }
            catch (Exception e)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Could not set ACL", e);
            }
        }

        public EncryptionManager(IMailItem mailItem)
        {
            if (mailItem == null)
            {
                throw new ArgumentNullException("mailItem");
            }

            this.mailItem = mailItem;
            plannedAttachments = new List<PlannedAttachment>();
            containsUnhandledAttachments = false;
            regexInvalidFileNameChars = new Lazy<Regex>(() => new Regex(string.Format(@"[{0}]", Regex.Escape(new string(invalidFileNameChars)))));
        }

        /// <summary>
        /// Builds plannedAttachments from the mail's current attachments and must precede Encrypt.
        /// With no attachments it returns before any ignore rule or temporary file is created.
        /// </summary>
        public void Prepare()
        {
            var trace = TraceFactory.GetTrace();
            trace.Trace(TraceLevel.Minor, "Prepare start");

            // Keys are fetched once up front. A driver-encrypted attachment whose key is not in
            // this list, or whose list is null, is marked LANVANIAEncryptedUnknown.
            IEnumerable<EncryptionKey> keys =
                DriverCommunicationFactory.GetDriverCommunication().GetAllUserKeys();

            // Flushes only when attachments exist. The list is read again afterwards, so the loop
            // sees the state after the flush.
            if (mailItem.VisibleAttachments.Count > 0)
            {
                mailItem.FlushAttachments();
            }

            List<Wrapper.Attachment.IAttachment> attachments = mailItem.VisibleAttachments;
            if (attachments.Count == 0)
            {
                trace.Trace(TraceLevel.Minor, "No attachments found.");
                return;
            }

            // Registers the ignore rule before any file is written to the plugin temp path. It
            // stays until ClearIgnoreRules runs in Encrypt or Cleanup.
            DriverCommunicationFactory.GetDriverCommunication().CreateIgnoreRule(GetOutlookPluginTempPath());

            foreach (Wrapper.Attachment.IAttachment attachment in attachments)
            {
                try
                {
                    // Only the last path segment of the attachment's name is kept, so any
                    // directory parts are dropped before it is combined with the temp directory.
                    string fileName = Path.GetFileName(attachment.FileName);
                    if (string.IsNullOrEmpty(fileName))
                    {
                        trace.Trace(TraceLevel.Major, string.Format("Failed to get filename from attachment.FileName."));
                        throw new Exception("Failed to get filename from attachment.FileName");
                    }
                    if (ContainsInvalidFileNameChars(fileName))
                    {
                        // For example, a name with a colon such as "a:b.txt" becomes "a_b.txt".
                        // The sanitized name is also what the reinserted attachment will be
                        // called.
                        fileName = regexInvalidFileNameChars.Value.Replace(fileName, "_");
                        trace.Trace(TraceLevel.Major, "Filename of attachment contained invalid characters, replaced with '_'");
                    }
                    string attachmentFilePath = TruncateFileName(EncryptionManager.GetTemporaryFilePath(fileName));

                    // Content is read two ways: GetContent into memory and SaveAs to disk. Either
                    // one alone is enough, but when both succeed their lengths must match.
                    byte[] buffer = null;
                    try
                    {
                        buffer = attachment.GetContent();
                    }
                    catch (Exception ex)
                    {
                        trace.Trace(TraceLevel.Minor, "Failed to get attachment content. using second method.", ex);
                    }

                    var realSizeOfAttachment = -1L;

                    try
                    {
                        attachment.SaveAs(attachmentFilePath); //can throw exception if path too long

                        // The value stays -1 when SaveAs or the length read fails, which marks the
                        // disk copy as unavailable.
                        realSizeOfAttachment = new FileInfo(attachmentFilePath).Length;
                    }
                    catch (Exception ex)
                    {
                        trace.Trace(TraceLevel.Minor, "failed to verify attachment. Ignoring error...", ex);
                    }

                    // A length mismatch between the two reads raises
                    // OutlookAttachmentProblemException rather than choosing one of them.
                    if (buffer != null && realSizeOfAttachment >= 0 && realSizeOfAttachment != buffer.Length)
                    {
                        trace.Trace(TraceLevel.Panic, string.Format("File sizes do not match: {0}/{1}", buffer.Length, realSizeOfAttachment));
                        throw new OutlookAttachmentProblemException();
                    }

                    // The in-memory bytes overwrite whatever SaveAs wrote. The SaveAs file is kept
                    // only when GetContent failed, and if both reads failed the attachment aborts
                    // Prepare.
                    if (buffer != null)
                    {
                        File.WriteAllBytes(attachmentFilePath, buffer);
                    }
                    else if (realSizeOfAttachment == -1)
                    {
                        throw new Exception("Failed to save attachment");
                    }

                    SetACL(attachmentFilePath);

                    // Size comes from the buffer when one exists. For example, 1,024 bytes from
                    // GetContent gives 1024. If GetContent failed and SaveAs wrote a 2,048-byte
                    // file, the size is 2048.
                    var plannedAttachment = new PlannedAttachment
                    {
                        FilePath = attachmentFilePath,
                        NewFileName = fileName,
                        Position = attachment.Position,
                        Size = buffer != null ? buffer.Length : (int)realSizeOfAttachment
                    };

                    EncryptionKey key;
                    // The driver check comes first, and the HTML5 check runs only for files the
                    // driver does not report as encrypted, so no file gets both statuses.
                    bool isLANVANIAEncrypted = DriverCommunicationFactory.GetDriverCommunication().IsEncrypted(attachmentFilePath, out key);
                    plannedAttachment.Status = isLANVANIAEncrypted ? EncryptionStatus.LANVANIAEncrypted : EncryptionStatus.Plain;
                    plannedAttachment.Key = key;
                    if (isLANVANIAEncrypted)
                    {
                        if (keys == null || !keys.Contains(key))
                        {
                            plannedAttachment.Status = EncryptionStatus.LANVANIAEncryptedUnknown;
                        }
                    }
                    else
                    {
                        if (Html5WrapperFactory.GetHtml5Wrapper().IsEncrypted(attachmentFilePath))
                        {
                            plannedAttachment.Status = EncryptionStatus.SelfEncrypted;
                        }
                    }

                    plannedAttachments.Add(plannedAttachment);
                }
                catch (OutlookAttachmentProblemException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    trace.Trace(TraceLevel.Minor, "failed to get content for attachment.", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns everything up to and including the last backslash, for example "C:\t\a.txt"
        /// gives "C:\t\". It returns empty for null or for a path without a backslash. Forward
        /// slashes are not treated as separators.
        /// </summary>
        private static string GetDirectoryName(string path)
        {
            if (path == null)
            {
                return string.Empty;
            }

            if (path.LastIndexOf(@"\", StringComparison.InvariantCulture) >= 0)
            {
                return path.Substring(0, path.LastIndexOf(@"\", StringComparison.InvariantCulture) + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// Shortens only the name part, keeping the directory and extension, so the full path stays
        /// below MaxFileNameLength. It throws when the directory is too long or leaves no room for
        /// a name.
        /// </summary>
        public static string TruncateFileName(string desiredFileName)
        {
            // Paths of up to 229 characters are returned unchanged.
            if (desiredFileName.Length < MaxFileNameLength)
            {
                return desiredFileName; 
            }

            var desiredFileDirectory = GetDirectoryName(desiredFileName);
            var desiredFileNameWithoutExtension = Path.GetFileNameWithoutExtension(desiredFileName);
            var desiredExtension = Path.GetExtension(desiredFileName);
            
            if (desiredFileDirectory == null || desiredFileDirectory.Length > MaxDirectoryPathLength)
            {
                throw new Exception("Maximum path length exceeded");
            }

            if (desiredFileNameWithoutExtension == null || desiredExtension == null)
            {
                throw new Exception("filename or extension is null");
            }

            //-1 to obtain space for null termination
            if ((desiredFileDirectory.Length + desiredFileNameWithoutExtension.Length + desiredExtension.Length) < MaxFileNameLength - 1)
            {
                return desiredFileDirectory + desiredFileNameWithoutExtension + desiredExtension;
            }
	
            // Worked example: a 250-character path with a 100-character directory, a 146-character
            // name and ".pdf" gives 229 - (100 + 4) = 125. The name is cut to 125 characters and
            // the result is exactly 229 long.
            var filenameMaxLength = MaxFileNameLength-1- (desiredFileDirectory.Length + desiredExtension.Length);
            // Reached only when the directory plus the extension already take 229 or more
            // characters.
            if (filenameMaxLength <= 0) {
                throw new Exception("Path too long, no space for filename left");
            }
            desiredFileNameWithoutExtension = desiredFileNameWithoutExtension.Substring(0, filenameMaxLength); 

            return desiredFileDirectory + desiredFileNameWithoutExtension + desiredExtension;
        }

        /// <summary>
        /// Converts every planned attachment toward desiredType and then replaces the mail's
        /// attachments with the results. The password is used only for the SelfEncrypted target,
        /// and isLocationBasedEncryption only for the LANVANIAEncrypted target. Exceptions from the
        /// conversion switch propagate as thrown, while those from the replacement step are
        /// wrapped.
        /// </summary>
        public void Encrypt(EncryptionStatus desiredType, SecureString password, bool isLocationBasedEncryption)
        {
            switch (desiredType)
            {
                // Plain target: files with a known driver key are decrypted. Unknown-key, plain
                // and self-encrypted files pass through unchanged, and any other status throws.
                case EncryptionStatus.Plain:
                {
                    foreach (PlannedAttachment plannedAttachment in plannedAttachments)
                    {
                        if (plannedAttachment.Status == EncryptionStatus.LANVANIAEncrypted)
                        {
                            DriverCommunicationFactory.GetDriverCommunication().Decrypt(plannedAttachment.FilePath);
                            plannedAttachment.Status = EncryptionStatus.Plain;
                            plannedAttachment.Size = (int)new FileInfo(plannedAttachment.FilePath).Length;
                        }
                        else if(plannedAttachment.Status != EncryptionStatus.LANVANIAEncryptedUnknown && plannedAttachment.Status != EncryptionStatus.Plain && plannedAttachment.Status != EncryptionStatus.SelfEncrypted)
                            { throw new Exception("invalid encryption state"); }
                    }
                }
                break;
                // Driver target: plain files are encrypted with the current key after a keyring
                // check. Unknown-key and self-encrypted files are left as they are.
                case EncryptionStatus.LANVANIAEncrypted:
                {
                    foreach (PlannedAttachment plannedAttachment in plannedAttachments)
                    {
                        if (plannedAttachment.Status == EncryptionStatus.Plain)
                        {
                            IDriverCommunication driverCom = DriverCommunicationFactory.GetDriverCommunication();
                            if (!driverCom.IsKeyringAccessible())
                            {
                                var trace = TraceFactory.GetTrace();
                                trace.Trace(TraceLevel.Minor, "No keyring available, failed to encrypt file.");
                                throw new NoKeyringException();
                            }
                            EncryptionKey key = driverCom.GetKeplerEncryptionKey();
                            if (key == null)
                            {
                                throw new Exception("Didn't find Next-Gen key.");
                            }
                            DriverCommunicationFactory.GetDriverCommunication().Encrypt(plannedAttachment.FilePath, key);
                            plannedAttachment.Status = EncryptionStatus.LANVANIAEncrypted;
                            plannedAttachment.Size = (int)new FileInfo(plannedAttachment.FilePath).Length;
                        }
                        else if (plannedAttachment.Status != EncryptionStatus.LANVANIAEncryptedUnknown)
                        {
                            if (plannedAttachment.Status == EncryptionStatus.LANVANIAEncrypted)
                            {
                                // With location-based encryption, an already-encrypted file is
                                // re-encrypted only when its key Guid differs from the current
                                // key. For example, a file under key A with current key B is
                                // re-encrypted under B, while a file already under B is left
                                // untouched.
                                if (isLocationBasedEncryption)
                                {
                                    IDriverCommunication driverCom = DriverCommunicationFactory.GetDriverCommunication();
                                    if (!driverCom.IsKeyringAccessible())
                                    {
                                        var trace = TraceFactory.GetTrace();
                                        trace.Trace(TraceLevel.Minor, "No keyring available, failed to encrypt file.");
                                        throw new NoKeyringException();
                                    }

                                    EncryptionKey key = driverCom.GetKeplerEncryptionKey();
                                    if (key == null)
                                    {
                                        throw new Exception("Didn't find Next-Gen key.");
                                    }
                                    if (plannedAttachment.Key.Guid != key.Guid)
                                    {
                                        driverCom.Encrypt(plannedAttachment.FilePath, key);
                                        plannedAttachment.Size = (int)new FileInfo(plannedAttachment.FilePath).Length;

                                    }
                                }
                            }
                            else if(plannedAttachment.Status != EncryptionStatus.SelfEncrypted)
                            {
                                throw new Exception("invalid encryption state");
                            }
                        }
                    }
                }
                break;
                // HTML5 target: files with a known driver key are decrypted and then wrapped, and
                // plain files are wrapped directly. Unknown-key files keep their driver encryption
                // and are reinserted as they are.
                case EncryptionStatus.SelfEncrypted:
                {
                    foreach (PlannedAttachment plannedAttachment in plannedAttachments)
                    {
                        if (plannedAttachment.Status != EncryptionStatus.SelfEncrypted)
                        {
                            if (plannedAttachment.Status == EncryptionStatus.LANVANIAEncrypted)
                            {
                                DriverCommunicationFactory.GetDriverCommunication().Decrypt(plannedAttachment.FilePath);
                                plannedAttachment.Status = EncryptionStatus.Plain;
                                EncryptToHTML5(password, plannedAttachment);
                            }
                            else if(plannedAttachment.Status == EncryptionStatus.Plain)
                            {
                                EncryptToHTML5(password, plannedAttachment);
                            }
                            else if(plannedAttachment.Status != EncryptionStatus.LANVANIAEncryptedUnknown)
                            { throw new Exception("invalid encryption state"); }
                        }
                    }
                }
                break;
                // Returns before the replacement step, so the mail is not touched and the ignore
                // rule stays until Cleanup.
                case EncryptionStatus.Unchanged:
                {
                    return;
                }
                // Only traces, then falls through to the replacement step, which reinserts the
                // files as Prepare left them.
                case EncryptionStatus.Invalid:
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Major, "EncryptionStatus is Invalid and mail has no attachments => cannot encrypt");
                    break;
                }
                default:
                {
                    throw new Exception("invalid desired type");
                }
            }

            IProgressDialog progressDialog = null;
            try
            {
                
                progressDialog = DialogHandlerFactory.GetDialogHandler().ShowProgressDialog(mailItem);

                List<Wrapper.Attachment.IAttachment> attachments = mailItem.VisibleAttachments;
                var currentStep = 0;
                // Progress counts one step per deleted attachment and one per inserted attachment.
                // For example, 2 and 2 give 4 steps, reported as 0, 25, 50 and 75 percent. With
                // both lists empty no loop runs, so a maxSteps of zero is never divided by.
                var maxSteps = attachments.Count + plannedAttachments.Count;

                foreach (Wrapper.Attachment.IAttachment attachment in attachments)
                {
                    if (progressDialog != null)
                    {
                        progressDialog.UpdateProgress((100 * currentStep) / maxSteps);
                    }
                    // Every visible attachment is removed first, including any that are not in
                    // plannedAttachments, and then the planned files are inserted.
                    attachment.Delete();
                    currentStep++;
                }

                foreach (PlannedAttachment plannedAttachment in plannedAttachments)
                {
                    if (progressDialog != null)
                    {
                        progressDialog.UpdateProgress((100 * currentStep) / maxSteps);
                    }
                    if (!plannedAttachment.SkipReplace)
                    {
                        mailItem.InsertAttachment(plannedAttachment.FilePath, plannedAttachment.Position, plannedAttachment.Status, plannedAttachment.NewFileName);
                    }
                    // The temporary file is deleted whether or not it was reinserted.
                    DeleteFileAndEmptyDirectory(plannedAttachment.FilePath);
                    TraceFactory.GetTrace().Trace(TraceLevel.Info, string.Format("Removed local temporary file: {0}", plannedAttachment.FilePath));
                    currentStep++;
                }
                // A count mismatch after reinsertion means the mail's attachments changed during
                // processing. The first time, Prepare rebuilds the list and the whole conversion
                // runs again recursively; the second time, the operation aborts.
                if (plannedAttachments.Count != mailItem.VisibleAttachments.Count)
                {
                    if (!containsUnhandledAttachments)
                    {
                        TraceFactory.GetTrace().Trace(TraceLevel.Major, "Unhandled attachments were detected - retrying operation.");
                        containsUnhandledAttachments = true;
                        plannedAttachments.Clear();
                        // The dialog is closed and nulled before recursing, so the nested call can
                        // show its own and the finally block here finds nothing left to close.
                        CloseProgressDialog(progressDialog);
                        progressDialog = null;
                        Prepare();
                        Encrypt(desiredType, password, isLocationBasedEncryption);
                    }
                    else
                    {
                        throw new InvalidOperationException("An attachment was added to the mail item while we processed it. This attachment may not be encrypted - aborting operation");
                    }
                }
            }
            catch (Exception ex)
            {
                // Every error from the replacement step, including the abort above and the nested
                // call's already wrapped errors, comes out as InvalidOperationException with the
                // original as its inner exception.
                throw new InvalidOperationException("Error replacing attachments", ex);
            }
            finally
            {
                // Ignore rules are cleared here even on failure. Errors thrown in the switch never
                // reach this block, which is one reason Cleanup clears the rules as well.
                DriverCommunicationFactory.GetDriverCommunication().ClearIgnoreRules();
                CloseProgressDialog(progressDialog);
            }
        }

        /// <summary>
        /// Closing the dialog is best effort: a failure is traced and is not rethrown.
        /// </summary>
        private void CloseProgressDialog(IProgressDialog dialog)
        {
            if (dialog != null)
            {
                try
                {
                    dialog.CloseWindow();
                }
                catch (Exception ex)
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Major, "Could not close Progress-Dialog", ex);
                }
            }
        }

        /// <summary>
        /// Writes an HTML5-encrypted copy into a fresh temp directory, named after the temp file
        /// with its last dot turned into an underscore plus ".html". For example, "report.pdf"
        /// becomes "report_pdf.html" and "notes" becomes "notes.html". The source temp file is then
        /// deleted, and the entry is pointed at the copy with its new name and size.
        /// </summary>
        private void EncryptToHTML5(SecureString password, PlannedAttachment plannedAttachment)
        {
            string filename = Path.GetFileName(plannedAttachment.FilePath);
            if(filename == null)
            {
                throw new Exception("file name is null");
            }
            int point = filename.LastIndexOf(".", StringComparison.Ordinal);
            if (point != -1)
            {
                string fileBaseName = filename;
                filename = fileBaseName.Substring(0, point);
                filename += "_";
                filename += fileBaseName.Substring(point + 1);
            }
            filename += ".html";

            var outputFilePath = GetTemporaryFilePath(filename);
            Html5WrapperFactory.GetHtml5Wrapper().Encrypt(plannedAttachment.FilePath, outputFilePath, password); //can throw exceptions
            // Status changes only after the wrapper returns. If the wrapper throws, the entry
            // stays Plain and still points at the original file.
            plannedAttachment.Status = EncryptionStatus.SelfEncrypted;
            DeleteFileAndEmptyDirectory(plannedAttachment.FilePath);
            plannedAttachment.FilePath = outputFilePath;
            plannedAttachment.NewFileName = Path.GetFileName(outputFilePath);
            plannedAttachment.Size = (int)new FileInfo(outputFilePath).Length;
        }

        /// <summary>
        /// Deletes a file only if it exists and its directory lies under the plugin temp path, then
        /// removes that directory if it is now empty. Failures are only traced. This is how a
        /// single-file directory from GetTempDirectory disappears along with its file.
        /// </summary>
        private void DeleteFileAndEmptyDirectory(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            try
            {
                var filepathfull = Path.GetFullPath(filePath);
                string filePathDir = Path.GetDirectoryName(filepathfull);
                if (string.IsNullOrEmpty(filePathDir))
                {
                    TraceFactory.GetTrace()
                        .Trace(TraceLevel.Minor, string.Format("Failed to get directory from filepath: {0}", filePath));
                    return;
                }

                // ensure no one deletes a file somewhere on the user system not under our control
                if (!File.Exists(filepathfull))
                {
                    return;
                }

                if (!IsSubDirectory(filePathDir, GetOutlookPluginTempPath()))
                {
                    TraceFactory.GetTrace().Trace(TraceLevel.Minor, string.Format("filePathDir({0}) is not a subdirectory of TEMP directory{1}", filePathDir, GetOutlookPluginTempPath()));
                    return;
                }

                File.Delete(filepathfull);
                if (Directory.GetFileSystemEntries(filePathDir).Length == 0)
                {
                    Directory.Delete(filePathDir);
                }
            }
            catch (Exception ex)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, string.Format("Exception deleting temporary file: {0}", filePath), ex);
            }
        }

        /// <summary>
        /// Deletes the temporary files of all planned entries and clears the driver ignore rules.
        /// The list itself is kept, so GetAllAttachments still reports the entries. Files that
        /// Encrypt already deleted are skipped by the existence check.
        /// </summary>
        public void Cleanup()
        {
            foreach (PlannedAttachment plannedAttachment in plannedAttachments)
            {
                DeleteFileAndEmptyDirectory(plannedAttachment.FilePath);
                TraceFactory.GetTrace().Trace(TraceLevel.Info, string.Format("Removed local temporary file: {0}", plannedAttachment.FilePath));
            }

            DriverCommunicationFactory.GetDriverCommunication().ClearIgnoreRules();
        }

        /// <summary>
        /// Deletes the whole plugin temp path recursively, with everything in it. Failures are only
        /// traced.
        /// </summary>
        public static void CleanupTempDirectory()
        {
            try
            {
                if (!Directory.Exists(GetOutlookPluginTempPath()))
                {
                    return;
                }

                Directory.Delete(GetOutlookPluginTempPath(), true);
            }
            catch (Exception e)
            {
                TraceFactory.GetTrace().Trace(TraceLevel.Minor, "failed to remove temporary directory: " + e);
            }
        }

        /// <summary>
        /// Returns a snapshot of the entries as AttachmentInfo. FileName comes from the temp file
        /// path, so it reflects truncation and the .html name after HTML5 encryption, while Size
        /// and Status reflect the last conversion.
        /// </summary>
        public List<AttachmentInfo> GetAllAttachments()
        {
            return plannedAttachments.Select(att => PlannedAttachment.FromPlannedAttachment(att)).ToList();
        }
    }
}
