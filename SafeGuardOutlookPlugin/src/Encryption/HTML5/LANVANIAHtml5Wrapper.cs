/*
 * Wraps the LANVANIACppWrapper HTML5 functions behind IHtml5Wrapper and translates its three
 * file-error exceptions into this namespace's own types. Html5WrapperFactory builds a new wrapper
 * on every call, using the configured delegate when one is set and LANVANIAHtml5Wrapper otherwise;
 * nothing is cached, unlike the driver factory.
 */
using Evtenia.SafeGuard.LANVANIA_CppWrapper;
using System;
using System.Security;
namespace SafeGuard.OutlookPlugin.Encryption.HTML5
{
    public class Html5FileEmptyException : Exception
    {
        public Html5FileEmptyException(string message) : base(message)
        {}
    }

    public class Html5FileSizeLimitExceededException : Exception
    {
        public Html5FileSizeLimitExceededException(string message) : base(message)
        {}
    }

    public class Html5FileNoReadAccessException : Exception
    {
        public Html5FileNoReadAccessException(string message) : base(message)
        {}
    }

    public class Html5WrapperFactory
    {
        public static CreateHtml5WrapperDelegate CreateHtml5Wrapper { private get; set; }

        public static IHtml5Wrapper GetHtml5Wrapper()
        {
            if (CreateHtml5Wrapper == null)
            {
                return new LANVANIAHtml5Wrapper();
            }

            return CreateHtml5Wrapper();
        }
    }

    public class LANVANIAHtml5Wrapper : IHtml5Wrapper
    {
        /// <summary>
        /// Translates only the three wrapper file errors, keeping their messages but not attaching
        /// the original as an inner exception. Any other exception is rethrown unchanged.
        /// </summary>
        public void Encrypt(string inputPath, string outputPath, SecureString password)
        {
            LANVANIACppWrapper LANVANIAWrapper = LANVANIACppWrapper.GetInstance();
            try
            {
                LANVANIAWrapper.HTML5Encrypt(inputPath, outputPath, password);
            }
            catch (LANVANIAFileEmptyException e)
            {
                throw new Html5FileEmptyException(e.Message);
            }
            catch (LANVANIAFileSizeLimitExceededException e)
            {
                throw new Html5FileSizeLimitExceededException(e.Message);
            }
            catch (LANVANIAFileNoReadAccessException e)
            {
                throw new Html5FileNoReadAccessException(e.Message);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool IsEncrypted(string path)
        {
            return LANVANIACppWrapper.GetInstance().IsHTML5Encrypted(path);
        }

        public int GetHtml5FileSizeLimit()
        {
            return LANVANIACppWrapper.GetInstance().GetHtml5FileSizeLimit();
        }
    }
}
