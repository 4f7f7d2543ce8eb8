/*
 * Single-method contract for forms that return user input as a SecureString.
 */
using System.Security;

public interface ISecureInput
{
    SecureString GetSecureInput();
}
