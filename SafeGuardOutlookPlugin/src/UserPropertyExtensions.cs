/*
 * Reads and writes named custom fields on Outlook contact, appointment, task and mail items. Each
 * item-type overload fetches the item's UserProperties collection, wraps it so that it is released
 * when the call ends, and forwards to the UserProperties overload. That overload looks the field
 * up with Find, optionally adds it, and then converts or assigns its value. The PropertyAccessor
 * pair instead works through MAPI schema names and releases the accessor it was given. Every COM
 * object obtained here is released before the method returns: the collection, the found property
 * and any newly added property.
 */
using System;
using Microsoft.Office.Interop.Outlook;

namespace SafeGuard.OutlookPlugin
{
    /// <summary>Extension methods useful for extracting meaningful values from Outlook properties that support legacy and MAPI values</summary>
	public static class UserPropertyExtensions
	{
        /// <summary>Gets an Outlook property value from the contact's item UserPropeties.</summary>
        /// <typeparam name="T">Data type of the return value</typeparam>
        /// <param name="contactItem">The outlook item</param>
        /// <param name="name">The item name to locate</param>
        /// <param name="type">The data type of the item. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</param>
        /// <param name="create">Indicates whether this item should be created if it doesn't exist i.e. is null</param>
        /// <param name="converter">Method to convert the value to the desired type</param>
        /// <param name="defaultValue">Value to return in cases where the value is null</param>
        /// <returns>The value of the property else null indicating that the property was not found</returns>
	    public static T GetPropertyValue<T>(this _ContactItem contactItem, string name, OlUserPropertyType type, bool create, Func<Object, T> converter, T defaultValue)
        {
            // Reading UserProperties gives this method its own collection reference, which the
            // using block releases even if the lookup or the converter throws.
            using (var userPropertiesWrapper = contactItem.UserProperties.WithComCleanup())
            {
                // Returns whatever the UserProperties overload returns: the converted value, or
                // defaultValue when the field is absent.
                return userPropertiesWrapper.Resource.GetPropertyValue(name, type, create, converter, defaultValue);
            }
        }

        /// <summary>Gets an Outlook property value from the appointment's UserPropeties.</summary>
        /// <typeparam name="T">Data type of the return value</typeparam>
        /// <param name="appointment">The outlook item</param>
        /// <param name="name">The item name to locate</param>
        /// <param name="type">The data type of the item. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</param>
        /// <param name="create">Indicates whether this item should be created if it doesn't exist i.e. is null</param>
        /// <param name="converter">Method to convert the value to the desired type</param>
        /// <param name="defaultValue">Value to return in cases where the value is null</param>
        /// <returns>The value of the property else null indicating that the property was not found</returns>
        public static T GetPropertyValue<T>(this _AppointmentItem appointment, string name, OlUserPropertyType type, bool create, Func<Object, T> converter, T defaultValue)
        {
            // Same pattern as the contact overload; the appointment's collection is released once
            // the value has been read.
            using (var userPropertiesWrapper = appointment.UserProperties.WithComCleanup())
            {
                // The create flag passes through unchanged, so a read can add an empty field to
                // the appointment.
                return userPropertiesWrapper.Resource.GetPropertyValue(name, type, create, converter, defaultValue);
            }
        }

        /// <summary>Gets an Outlook property value from the task item's UserPropeties.</summary>
        /// <typeparam name="T">Data type of the return value</typeparam>
        /// <param name="task">The outlook item</param>
        /// <param name="name">The item name to locate</param>
        /// <param name="type">The data type of the item. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</param>
        /// <param name="create">Indicates whether this item should be created if it doesn't exist i.e. is null</param>
        /// <param name="converter">Method to convert the value to the desired type</param>
        /// <param name="defaultValue">Value to return in cases where the value is null</param>
        /// <returns>The value of the property else null indicating that the property was not found</returns>
        public static T GetPropertyValue<T>(this _TaskItem task, string name, OlUserPropertyType type, bool create, Func<Object, T> converter, T defaultValue)
        {
            // The task's collection is released on leaving the using block, including when the
            // converter throws.
            using (var userPropertiesWrapper = task.UserProperties.WithComCleanup())
            {
                // defaultValue comes back whenever the field was missing at lookup time, whether
                // or not create added it.
                return userPropertiesWrapper.Resource.GetPropertyValue(name, type, create, converter, defaultValue);
            }
        }

        /// <summary>Gets an Outlook property value from the mailitem's UserPropeties.</summary>
        /// <typeparam name="T">Data type of the return value</typeparam>
        /// <param name="mailItem">The outlook item</param>
        /// <param name="name">The item name to locate</param>
        /// <param name="type">The data type of the item. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</param>
        /// <param name="create">Indicates whether this item should be created if it doesn't exist i.e. is null</param>
        /// <param name="converter">Method to convert the value to the desired type</param>
        /// <param name="defaultValue">Value to return in cases where the value is null</param>
        /// <returns>The value of the property else null indicating that the property was not found</returns>
        public static T GetPropertyValue<T>(this _MailItem mailItem, string name, OlUserPropertyType type, bool create, Func<Object, T> converter, T defaultValue)
        {
            // Each call opens and releases its own collection, so repeated reads on one mail item
            // share no COM state.
            using (var userPropertiesWrapper = mailItem.UserProperties.WithComCleanup())
            {
                // The converter runs before the collection is released, so it sees the live value.
                return userPropertiesWrapper.Resource.GetPropertyValue(name, type, create, converter, defaultValue);
            }
        }

        /// <summary>Gets an Outlook property using the Outlook 2007 MAPI schema name</summary>
        /// <typeparam name="T">Data type that the return value should be converted to</typeparam>
        /// <param name="propertyAccessor">The propertyAccessor object</param>
        /// <param name="schemaName">The MAPI Outlook 2007 schema name</param>
        /// <returns>The value of the property else null if the property doesn't exist</returns>
        public static T GetPropertyValue<T>(this PropertyAccessor propertyAccessor, string schemaName)
        {
            // The accessor passed in is wrapped and released when this call ends, so a caller must
            // fetch a new PropertyAccessor from the item before reading or setting another
            // property.
            using (var propertyWrapper = propertyAccessor.WithComCleanup())
            {
                // The value is returned as T directly, without the converter step the
                // UserProperties overloads use.
                return propertyWrapper.Resource.GetProperty(schemaName);
            }
        }

        /// <summary>Assigns or updates an Outlook property using the Outlook UserPropeties MAPI schema</summary>
        /// <typeparam name="T">Data type of the value supplied</typeparam>
        /// <param name="propertyAccessor">The PropertyAccessor</param>
        /// <param name="schemaName">The MAPI schema name to assign or update</param>
        /// <param name="value">The value to assign or update</param>
        public static void SetPropertyValue<T>(this PropertyAccessor propertyAccessor, string schemaName, T value)
        {
            // Like the getter, this releases the caller's accessor, so one accessor serves a
            // single set.
            using (var propertyWrapper = propertyAccessor.WithComCleanup())
            {
                // The value is handed over as is, so T must be a type the MAPI property accepts.
                propertyWrapper.Resource.SetProperty(schemaName, value);
            }
        }

        /// <summary>Gets an Outlook property value from the contact's item UserPropeties.</summary>
        /// <typeparam name="T">Data type to interpret the value as</typeparam>
        /// <param name="userProperties">Outlook user properties collection</param>
        /// <param name="name">The property name to retrieve</param>
        /// <param name="type">The outlook user property type, e.g. OlUserPropertyType.olText for strings and datetime</param>
        /// <param name="create">Indicates whether to create the UserProperty if it doesn't exist</param>
        /// <param name="converter">Method used to convert the object value to a particular value.</param>
        /// <param name="defaultValue">The default value to return if the property value is null</param>
        /// <returns>The value of the property if found; else the specified default value or null</returns>
        public static T GetPropertyValue<T>(this UserProperties userProperties, string name, OlUserPropertyType type, bool create, Func<Object, T> converter, T defaultValue)
        {
            // Find's second argument true limits the search to custom fields; when no field has
            // this name it returns null, which the wrapper holds and later disposes without
            // effect.
            using (var userPropertyWrapper = userProperties.Find(name, true).WithComCleanup())
            {
                // Integer fields get the all-digits display format; for every other type,
                // Type.Missing leaves the format to Outlook's default.
                var format = type == OlUserPropertyType.olInteger ? OlFormatNumber.olFormatNumberAllDigits : Type.Missing;

                // Adding does not update the wrapper, which still holds the null result of Find,
                // so the next check still returns defaultValue.
                if (userPropertyWrapper.Resource == null && create)
                {
                    // The new field is added with false for the folder flag, and the returned
                    // property is released at once because its value is not read here.
                    userProperties.Add(name, type, false, format).ReleaseComObject();
                }

                // Example: for a missing name with create true, the field is added and this branch
                // returns defaultValue; a later call finds the field and runs the converter on its
                // empty value.
                if (userPropertyWrapper.Resource == null)
                {
                    return defaultValue;
                }

                // The value is read while the property is still held; the wrapper releases it when
                // the using block exits after the converter has run.
                var value = userPropertyWrapper.Resource.Value;
                
                // The converter receives the raw value, which may be null for a field that exists
                // but holds nothing; defaultValue applies only when the field is missing.
                return converter(value);
            }
        }

        /// <summary>Sets an Outlook user property. Creates if it doesn't exist.</summary>
        /// <typeparam name="T">The data type to store. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</typeparam>
        /// <param name="contactItem">The outlook item</param>
        /// <param name="name">The user property name</param>
        /// <param name="value">The value to set</param>
        /// <param name="type">The data type of the item</param>
        /// <param name="addToFolder">true if the item is to be added left to right as a column in Outlook, false otherwise</param>
        public static void SetPropertyValue<T>(this _ContactItem contactItem, string name, OlUserPropertyType type, T value, bool addToFolder)
        {
            // Writing also opens and releases its own collection, so every get or set stands
            // alone.
            using (var userPropertiesWrapper = contactItem.UserProperties.WithComCleanup())
            {
                userPropertiesWrapper.Resource.SetPropertyValue(name, type, value, addToFolder);
            }
        }

        /// <summary>Sets an Outlook user property. Creates if it doesn't exist.</summary>
        /// <typeparam name="T">The data type to store. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</typeparam>
        /// <param name="taskitem">The outlook item</param>
        /// <param name="name">The user property name</param>
        /// <param name="value">The value to set</param>
        /// <param name="type">The data type of the item</param>
        /// <param name="addToFolder">true if the item is to be added left to right as a column in Outlook, false otherwise</param>
        public static void SetPropertyValue<T>(this _TaskItem taskitem, string name, OlUserPropertyType type, T value, bool addToFolder)
        {
            // The task's collection is released after the value is written, even if the write
            // throws.
            using (var userPropertiesWrapper = taskitem.UserProperties.WithComCleanup())
            {
                userPropertiesWrapper.Resource.SetPropertyValue(name, type, value, addToFolder);
            }
        }

        /// <summary>Sets an Outlook user property. Creates if it doesn't exist.</summary>
        /// <typeparam name="T">The data type to store. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</typeparam>
        /// <param name="contactItem">The outlook item</param>
        /// <param name="name">The user property name</param>
        /// <param name="value">The value to set</param>
        /// <param name="type">The data type of the item</param>
        /// <param name="addToFolder">true if the item is to be added left to right as a column in Outlook, false otherwise</param>
        public static void SetPropertyValue<T>(this _AppointmentItem contactItem, string name, OlUserPropertyType type, T value, bool addToFolder)
        {
            // Forwards to the UserProperties overload, which adds the field first when the
            // appointment lacks it.
            using (var userPropertiesWrapper = contactItem.UserProperties.WithComCleanup())
            {
                userPropertiesWrapper.Resource.SetPropertyValue(name, type, value, addToFolder);
            }
        }

        /// <summary>Sets an Outlook user property. Creates if it doesn't exist.</summary>
        /// <typeparam name="T">The data type to store. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</typeparam>
        /// <param name="mailItem">The outlook item</param>
        /// <param name="name">The user property name</param>
        /// <param name="value">The value to set</param>
        /// <param name="type">The data type of the item</param>
        /// <param name="addToFolder">true if the item is to be added left to right as a column in Outlook, false otherwise</param>
        public static void SetPropertyValue<T>(this _MailItem mailItem, string name, OlUserPropertyType type, T value, bool addToFolder)
        {
            // The mail item's collection is released on exit, as with the other item types.
            using (var userPropertiesWrapper = mailItem.UserProperties.WithComCleanup())
            {
                userPropertiesWrapper.Resource.SetPropertyValue(name, type, value, addToFolder);
            }
        }

        /// <summary>Sets an Outlook user property. Creates if it doesn't exist.</summary>
        /// <typeparam name="T">The data type to store. String is automatically converted to text, int to integer, DateTime to date, double to number and Boolean to Boolean</typeparam>
        /// <param name="userProperties">The user properties</param>
        /// <param name="name">The user property name to get or set</param>
        /// <param name="type">The outlook user property type of the object</param>
        /// <param name="value">The value to set</param>
        /// <param name="addToFolder">true if the item is to be added left to right as a column in Outlook, false otherwise</param>
        public static void SetPropertyValue<T>(this UserProperties userProperties, string name, OlUserPropertyType type, T value, bool addToFolder)
        {
            // The lookup covers custom fields only, as in the getter; a null result leads to the
            // add branch.
            using (var userPropertyWrapper = userProperties.Find(name, true).WithComCleanup())
            {
                // Same format rule as the getter: all digits for integers, otherwise Outlook's
                // default.
                var format = type == OlUserPropertyType.olInteger ? OlFormatNumber.olFormatNumberAllDigits : Type.Missing;

                if (userPropertyWrapper.Resource == null)
                {
                    // addToFolder is passed through here, whereas the getter always adds with
                    // false.
                    using (var addedUserPropertyWrapper = userProperties.Add(name, type, addToFolder, format).WithComCleanup())
                    {
                        // The value is assigned before the added property is released.
                        addedUserPropertyWrapper.Resource.Value = value;
                        // Returning leaves both using blocks, so the added property is disposed
                        // first and then the null Find result.
                        return;
                    }
                }

                // An existing field keeps its original type; only its value is overwritten, and
                // the type argument has no effect on this path.
                userPropertyWrapper.Resource.Value = value;
            }
        }
	}
}
