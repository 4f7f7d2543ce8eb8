/*
 * Three exception types, each passing only its message to Exception, let callers catch empty
 * files, files over the size limit and files without read access separately.
 */
namespace Evtenia.SafeGuard.LANVANIA_CppWrapper
{
    using System;

    public class LANVANIAFileEmptyException : Exception
    {
        public LANVANIAFileEmptyException(string message) : base(message)
        {
        }
    }

    public class LANVANIAFileSizeLimitExceededException : Exception
    {
        public LANVANIAFileSizeLimitExceededException(string message) : base(message)
        {
        }
    }

    public class LANVANIAFileNoReadAccessException : Exception
    {
        public LANVANIAFileNoReadAccessException(string message) : base(message)
        {
        }
    }
}
