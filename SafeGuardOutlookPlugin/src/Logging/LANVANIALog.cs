/*
 * Builds readable log lines for a sent mail and hands them to the driver-communication object.
 * Recipients and attachments are each sorted by name, formatted and joined with commas. After a
 * successful log call, it counts the attachments by encryption status and sends those counts to
 * telemetry unless the mail's status is Unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafeGuard.OutlookPlugin.DataTypes;
using SafeGuard.OutlookPlugin.Encryption.FileEncryption;
using SafeGuard.OutlookPlugin.Telemetry;
using SafeGuard.OutlookPlugin.Tracing;

namespace SafeGuard.OutlookPlugin.Logging
{
	class LANVANIALog : ILog
	{
		public static string FormatRecipients(List<ContactInfo> toContacts, List<ContactInfo> ccContacts, List<ContactInfo> bccContacts)
		{
			// Each list is sorted by full name on its own, so the order stays To, then Cc, then
			// Bcc, and names are sorted only within each group.
			List<string> toContactsList = FormatContacts(toContacts);

			List<string> ccContactsList = FormatContacts(ccContacts);

			List<string> bccContactsList = FormatContacts(bccContacts);

			// This reuses the fresh list from ToList, so adding the Cc and Bcc entries changes no
			// caller's data.
			List<string> recipientsList = toContactsList;
			recipientsList.AddRange(ccContactsList);
			recipientsList.AddRange(bccContactsList);

			string result = String.Join(", ", recipientsList);

			// With no contacts in any list the joined string is empty, and the log gets "none" in
			// its place.
			if (String.IsNullOrWhiteSpace(result))
			{
				result = "none";
			}
			return result;
		}

		private static List<string> FormatContacts(List<ContactInfo> contacts)
		{
			return contacts.OrderBy(contact => contact.FullName).Select(contact => FormatContact(contact)).ToList();
		}

		/// <summary>
		/// A contact with an email gives "Name &lt;address&gt;". A contact with a blank or
		/// whitespace-only email gives just the full name.
		/// </summary>
		private static string FormatContact(ContactInfo contactInfo)
		{
			if (!String.IsNullOrWhiteSpace(contactInfo.Email))
			{
				return String.Format("{0} <{1}>", contactInfo.FullName, contactInfo.Email);
			}
			else
			{
				return String.Format("{0}", contactInfo.FullName);
			}
		}

		/// <summary>
		/// No fallback applies here, so an empty attachment list yields an empty string.
		/// </summary>
		public static string FormatAttachments(List<AttachmentInfo> attachments)
		{
			List<string> attachmentStrings = attachments.OrderBy(attachment => attachment.FileName).Select(attachment => FormatAttachment(attachment)).ToList();

			return String.Join(", ", attachmentStrings);
		}

		private static string FormatAttachment(AttachmentInfo attachment)
		{
			return String.Format("{0} ({1})", attachment.FileName, attachment.Size);
		}

		void ILog.LogSentMail(ContactInfo sender, List<ContactInfo> to, List<ContactInfo> cc, List<ContactInfo> bcc, String subject, List<AttachmentInfo> attachments, EncryptionStatus encryptionStatus)
		{
			try
			{
				String recipients = FormatRecipients(to, cc, bcc);

				// The sender goes through the same contact format as recipients, and the
				// encryption status is sent as its enum name.
				DriverCommunicationFactory.GetDriverCommunication().LogSentMail(FormatContact(sender), recipients, subject, FormatAttachments(attachments), encryptionStatus.ToString());
				// Telemetry is sent only after the log call returns without throwing.
				if (encryptionStatus != EncryptionStatus.Unchanged)
				{
					SendTelemetry(attachments);
				}
			}
			catch (Exception e)
			{
				// Any failure is traced at minor level and swallowed, so the caller never sees an
				// exception from logging.
				TraceFactory.GetTrace().Trace(TraceLevel.Minor, "Could not send log message", e);
			}
		}

		private static void SendTelemetry(List<AttachmentInfo> attachments)
		{
			// The four counts cover four separate statuses. An attachment with any other status is
			// counted in none of them.
			uint totalLANVANIAEncryptedCount = (uint)attachments.Count(info => info.Status == EncryptionStatus.LANVANIAEncrypted);
			uint totalLANVANIASelfEncryptedCount = (uint)attachments.Count(info => info.Status == EncryptionStatus.SelfEncrypted);
			uint newAttachmentCount = (uint)attachments.Count(info => info.Status == EncryptionStatus.Plain);
			uint totalLANVANIAEncryptedUnknown = (uint)attachments.Count(info => info.Status == EncryptionStatus.LANVANIAEncryptedUnknown);

			TelemetryFactory.GetTelemetry().Send(totalLANVANIAEncryptedCount, totalLANVANIASelfEncryptedCount, newAttachmentCount, totalLANVANIAEncryptedUnknown);
		}
	}
}
