/*
 * Represents a mail contact by display name, address and Outlook address-entry type, with equality
 * that ignores case in name and address. Null or empty inputs are stored as empty strings, so the
 * equality members can call ToLower without null checks.
 */
using Microsoft.Office.Interop.Outlook;

namespace SafeGuard.OutlookPlugin.DataTypes
{
    public class ContactInfo
    {
        public string FullName { get; private set; }
        public string Email { get; private set; }
        public OlAddressEntryUserType Type { get; private set; }

        public ContactInfo(string fullName, string email, OlAddressEntryUserType type = OlAddressEntryUserType.olOtherAddressEntry)
        {
            if (string.IsNullOrEmpty(email))
            {
                email = string.Empty;
            }
            if (string.IsNullOrEmpty(fullName))
            {
                fullName = string.Empty;
            }

            FullName = fullName;
            Email = email;
            Type = type;
        }

        public override string ToString()
        {
            return string.Format("{0} <{1}>", FullName, Email);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ContactInfo))
            {
                return false;
            }

            return Equals((ContactInfo) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the same lower-cased name and address, plus the type, that Equals
                // compares. So contacts that are equal under Equals share a hash code.
                return (((FullName != null ? FullName.ToLower().GetHashCode() : 0) * 397) ^ (Email != null ? Email.ToLower().GetHashCode() : 0)) * 397 ^ (int)Type;
            }
        }

        /// <summary>
        /// Called with a non-null argument from Equals(object), whose is check rejects null. The
        /// type must match as well as name and address.
        /// </summary>
        public bool Equals(ContactInfo contactInfo)
        {
            if (Email.ToLower().Equals(contactInfo.Email.ToLower()) &&
                FullName.ToLower().Equals(contactInfo.FullName.ToLower()))
            {
                return Type.Equals(contactInfo.Type);
            }

            return false;
        }
    }
}
