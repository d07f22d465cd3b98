/*
 * Delete and CreateDirectory return bool, while TryDelete returns void and has optional logging
 * arguments.
 */
namespace DrameNix.Common.Components.OS
{
    public interface ILocalServiceIoStrategy
    {
        bool Delete(string fullFilePath);
        void TryDelete(string fullFileName, int? logId = null, bool shouldLogOnDeleteFailure = true);
        bool CreateDirectory(string subFolder);
    }
}
