using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using SafeGuard.OutlookPlugin.Wrapper.MailItem;
namespace SafeGuard.OutlookPlugin.Wrapper.Attachment
{
    using Interop = Microsoft.Office.Interop.Outlook;

    /// <summary>
    ///  This class represents wrapper for attachments.
    /// </summary>
    internal class Attachment : IAttachment
    {
        #region Members

        private ComObjectWrapper<Interop.Attachment> attachment;

        private IMailItem parent;

        private bool disposed = false;

        #endregion Members

        #region UserProperties

        private const string AttachMethodName = "http://schemas.microsoft.com/mapi/proptag/0x37050003";

        private const int AttachByValue = 1;

        private const int AttachEmbeddedMsg = 5;

        private const string AttachedDataPropertyName = "http://schemas.microsoft.com/mapi/proptag/0x37010102";

        private const string HiddenPropertyName = "http://schemas.microsoft.com/mapi/proptag/0x7FFE000B";

        private const string ContentIdPropertyName = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

        #endregion UserProperties

        #region Constructor

        /// <summary>
        /// Constructor for attachment
        /// </summary>
        /// <param name="parent"><see cref="IMailItem"/> This is the wrapped Item that provides the functionality to interact with the mail itself e. g. deleting attachments</param>
        /// <param name="attachment"><see cref="Microsoft.Office.Interop.Outlook.Attachment"/> see wrapped attachment for further details</param>
        /// The COM instance is kept alive as long as the attachment wrapper instance exists. 
        public Attachment(IMailItem parent, Interop.Attachment attachment)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(Parameter.GetName(() => parent));
            }

            if (attachment == null)
            {
                throw new ArgumentNullException(Parameter.GetName(() => attachment));
            }
            this.attachment = attachment.WithComCleanup();
            this.parent = parent;
        }

        public Attachment(IMailItem parent, Interop.Attachment attachment, EncryptionStatus status) : this(parent, attachment)
        {
            EncryptionStatus = status;
        }

        ~Attachment()
        {
            this.Dispose(false);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// MailItem the attachment belongs to
        /// </summary>
        public IMailItem MailItem
        {
            get
            {
                this.CheckDisposed();

                return this.parent;
            }
        }

        /// <summary>
        /// Gets the file name
        /// </summary>
        public string FileName
        {
            get
            {
                this.CheckDisposed();

                try
                {
                    return this.attachment.Resource.FileName;
                }
                catch (COMException)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Full path to the temporary file
        /// </summary>
        public string TempFilePath
        {
            get
            {
                this.CheckDisposed();

                try
                {
                    return this.attachment.Resource.GetTemporaryFilePath();
                }
                catch (COMException)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the display name of the attachment
        /// </summary>
        public string DisplayName
        {
            get
            {
                this.CheckDisposed();

                try
                {
                    return this.attachment.Resource.DisplayName;
                }
                catch (COMException)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the size of the attachment in bytes
        /// </summary>
        public long Size
        {
            get
            {
                this.CheckDisposed();

                try
                {
                    return this.attachment.Resource.Size;
                }
                catch (COMException)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the position of the attachment in the HTML format text of the item
        /// </summary>
        public int Position
        {
            get
            {
                this.CheckDisposed();

                try
                {
                    return this.attachment.Resource.Position;
                }
                catch (COMException)
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Gets the attachment type
        /// </summary>
        public Interop.OlAttachmentType Mode
        {
            get
            {
                this.CheckDisposed();

                return this.attachment.Resource.Type;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Checks if the attachment is hidden, for example, if it's an embeddded image
        /// </summary>
        /// <returns></returns>
        public bool IsHidden()
        {
            this.CheckDisposed();

            const string contactProperty = @".vcf";
            var contactExtensions = new List<string> { contactProperty };

            try
            {
                if (this.attachment.Resource.PropertyAccessor.GetProperty(AttachMethodName) == AttachEmbeddedMsg)
                {
                    return true;
                }

                if (contactExtensions.Contains(Path.GetExtension(this.FileName), StringComparer.OrdinalIgnoreCase))
                {
                    return true;
                }

                return this.attachment.Resource.PropertyAccessor.GetPropertyValue<bool>(HiddenPropertyName);
            }
            catch (COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the content id for embedded inline images
        /// </summary>
        public string ContentID
        {
            get
            {
                this.CheckDisposed();

                string contentId;
                try
                {
                    contentId = this.attachment.Resource.PropertyAccessor.GetPropertyValue<string>(ContentIdPropertyName);
                }
                catch (COMException)
                {
                        Tracing.TraceFactory.GetTrace().Trace(Tracing.TraceLevel.Info, "exception getting content id");
                        contentId = string.Empty;
                }

                return contentId;
            }
        }

        /// <summary>
        /// Gets the content of the file as an byte array.
        /// </summary>
        /// <returns>byte array of the file content</returns>
        public byte[] GetContent()
        {
            this.CheckDisposed();

            return this.attachment.Resource.PropertyAccessor.GetProperty(AttachedDataPropertyName);
        }

        /// <summary>
        /// Saves the attachment to a file.
        /// </summary>
        /// <param name="filename">full path to the file.</param>
        public void SaveAs(string filename)
        {
            this.CheckDisposed();

            this.attachment.Resource.SaveAsFile(filename);
        }

        /// <summary>
        /// Gets or sets the original ID of the attachment if it was an original file, the ID gets created afterwards.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        ///  Deletes the attachment.
        /// </summary>
        public void Delete()
        {
            this.CheckDisposed();

            this.attachment.Resource.Delete();

            Tracing.TraceFactory.GetTrace().Trace(Tracing.TraceLevel.Notice, "Deleting attachment done");
        }

        #endregion Methods

        #region Status

        /// <summary>
        /// Gets or sets the encryption status of the attachment
        /// </summary>
        public EncryptionStatus EncryptionStatus { get; private set; }

        #endregion Status

        #region IDisposable Members

        /// <summary>
        /// Disposes the instance, releasing COM objects
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the instance, releasing COM objects
        /// </summary>
        /// <param name="disposing">boolean indicating whether or not this method is called explicitly or from the finalizer</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (this.attachment != null)
                {
                    this.attachment.Dispose();
                    this.attachment = null;
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Checks if the instance has been disposed already releasing COM objects and throws an exception if so
        /// </summary>
        private void CheckDisposed()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        #endregion IDisposable Members
    }
}
