// Stands in for the Outlook COM interop assembly, with only what the parts call. No Outlook is
// registered here, so creating the application throws the COMException of an unregistered class,
// which the callers catch and log.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderContacts
    }

    public interface Application
    {
        NameSpace Session { get; }

        string DefaultProfileName { get; }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw new COMException("Outlook is not installed: its COM class is not registered.", unchecked((int)0x80040154));
        }

        public NameSpace Session { get; }

        public string DefaultProfileName { get; }
    }

    public interface NameSpace
    {
        MAPIFolder GetDefaultFolder(OlDefaultFolders folderType);
    }

    public interface MAPIFolder
    {
        Items Items { get; }
    }

    public interface Items : IEnumerable
    {
    }

    public interface ContactItem
    {
        string FirstName { get; }

        string LastName { get; }

        string FullName { get; }

        string BusinessTelephoneNumber { get; }

        string MobileTelephoneNumber { get; }

        string HomeTelephoneNumber { get; }
    }
}
