/*
 * Declares a factory with one method returning an IMediaLogArchiver.
 */
namespace DrameNix.Common.Components.MediaLogUpload
{
    public interface IMediaLogArchiveFactory
    {
        IMediaLogArchiver GetMediaLogArchiver();
    }
}
