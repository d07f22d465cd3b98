/*
 * Wraps one NLog file target created in the constructor and writes each option straight onto it,
 * returning the builder so calls can be chained. Build returns that same instance, so options set
 * after Build still change the target already handed out. A later call to the same setter
 * overwrites the earlier value.
 */
using System.Text;

using NLog.Layouts;

namespace DrameNix.Common.Components.Logging;

internal class FileTargetBuilder : TargetBuilder
{
    /// <summary>
    /// The overload taking a name gives the target its name at creation, which the configuration
    /// builder later uses to find, reuse or replace targets.
    /// </summary>
    public FileTargetBuilder() : base(new NLog.Targets.FileTarget())
    {
    }

    public FileTargetBuilder(string name) : base(new NLog.Targets.FileTarget(name))
    {
    }
        
    /// <summary>
    /// As in the console builder, the name goes to the base builder's stored name rather than onto
    /// the file target.
    /// </summary>
    public override TargetBuilder Name(string name)
    {
        return (FileTargetBuilder) base.Name(name);
    }

    /// <summary>
    /// The cast narrows to the file target type, but the declared return type stays Target.
    /// </summary>
    public override NLog.Targets.Target Build()
    {
        return (NLog.Targets.FileTarget) base.Build();
    }
        
    /// <summary>
    /// NLog treats this as a size in bytes; once the current file grows past it, the file is
    /// archived.
    /// </summary>
    public FileTargetBuilder ArchiveAboveSize(long value)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveAboveSize = value;
        return this;
    }

    /// <summary>
    /// The format is applied to the date placed in archive file names, used together with the
    /// period given to ArchiveEvery.
    /// </summary>
    public FileTargetBuilder ArchiveDateFormat(string value)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveDateFormat = value;
        return this;
    }

    public FileTargetBuilder ArchiveEvery(NLog.Targets.FileArchivePeriod value)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveEvery = value;
        return this;
    }

    public FileTargetBuilder ArchiveFileKind(NLog.Targets.FilePathKind value)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveFileKind = value;
        return this;
    }

    /// <summary>
    /// Given as a layout, so the archive path can include layout renderers evaluated per event,
    /// like the main file name.
    /// </summary>
    public FileTargetBuilder ArchiveFileName(Layout value)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveFileName = value;
        return this;
    }

    public FileTargetBuilder ArchiveNumbering(NLog.Targets.ArchiveNumberingMode value)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveNumbering = value;
        return this;
    }

    /// <summary>
    /// Boolean setters default to true, so calling one with no argument switches the option on and
    /// passing false switches it off.
    /// </summary>
    public FileTargetBuilder ArchiveOldFileOnStartup(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).ArchiveOldFileOnStartup = value;
        return this;
    }

    public FileTargetBuilder AutoFlush(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).AutoFlush = value;
        return this;
    }

    public FileTargetBuilder BufferSize(int value)
    {
        ((NLog.Targets.FileTarget)Target).BufferSize = value;
        return this;
    }

    public FileTargetBuilder CleanupFileName(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).CleanupFileName = value;
        return this;
    }

    /// <summary>
    /// These integer settings are forwarded without any range check in this builder.
    /// </summary>
    public FileTargetBuilder ConcurrentWriteAttemptDelay(int value)
    {
        ((NLog.Targets.FileTarget)Target).ConcurrentWriteAttemptDelay = value;
        return this;
    }

    public FileTargetBuilder ConcurrentWriteAttempts(int value)
    {
        ((NLog.Targets.FileTarget)Target).ConcurrentWriteAttempts = value;
        return this;
    }

    public FileTargetBuilder ConcurrentWrites(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).ConcurrentWrites = value;
        return this;
    }

    public FileTargetBuilder CreateDirs(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).CreateDirs = value;
        return this;
    }

    public FileTargetBuilder DeleteOldFileOnStartup(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).DeleteOldFileOnStartup = value;
        return this;
    }

    public FileTargetBuilder DiscardAll(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).DiscardAll = value;
        return this;
    }

    public FileTargetBuilder EnableArchiveFileCompression(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).EnableArchiveFileCompression = value;
        return this;
    }

    public FileTargetBuilder EnableFileDelete(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).EnableFileDelete = value;
        return this;
    }

    /// <summary>
    /// The method shares its name with the System.Text.Encoding type of its parameter, which is why
    /// that namespace is imported.
    /// </summary>
    public FileTargetBuilder Encoding(Encoding value)
    {
        ((NLog.Targets.FileTarget)Target).Encoding = value;
        return this;
    }

    public FileTargetBuilder FileAttributes(NLog.Targets.Win32FileAttributes value)
    {
        ((NLog.Targets.FileTarget)Target).FileAttributes = value;
        return this;
    }

    /// <summary>
    /// The string is turned into an NLog layout by implicit conversion when assigned, so layout
    /// renderers inside it are honored.
    /// </summary>
    public FileTargetBuilder FileName(string value)
    {
        ((NLog.Targets.FileTarget)Target).FileName = value;
        return this;
    }

    public FileTargetBuilder FileNameKind(NLog.Targets.FilePathKind value)
    {
        ((NLog.Targets.FileTarget)Target).FileNameKind = value;
        return this;
    }

    /// <summary>
    /// Whether the footer is written only when a file is archived is controlled separately by
    /// WriteFooterOnArchivingOnly.
    /// </summary>
    public FileTargetBuilder Footer(Layout value)
    {
        ((NLog.Targets.FileTarget)Target).Footer = value;
        return this;
    }

    public FileTargetBuilder ForceManaged(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).ForceManaged = value;
        return this;
    }

    public FileTargetBuilder ForceMutexConcurrentWrites(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).ForceMutexConcurrentWrites = value;
        return this;
    }

    public FileTargetBuilder Header(Layout value)
    {
        ((NLog.Targets.FileTarget)Target).Header = value;
        return this;
    }

    public FileTargetBuilder KeepFileOpen(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).KeepFileOpen = value;
        return this;
    }

    /// <summary>
    /// Sets the line format; a layout string containing ${c9zeus} would use the renderer registered
    /// under that name.
    /// </summary>
    public FileTargetBuilder Layout(Layout value)
    {
        ((NLog.Targets.FileTarget)Target).Layout = value;
        return this;
    }

    public FileTargetBuilder LineEnding(NLog.Targets.LineEndingMode value)
    {
        ((NLog.Targets.FileTarget)Target).LineEnding = value;
        return this;
    }

    /// <summary>
    /// Limits how many archive files NLog keeps; older ones beyond the count are deleted.
    /// </summary>
    public FileTargetBuilder MaxArchiveFiles(int value)
    {
        ((NLog.Targets.FileTarget)Target).MaxArchiveFiles = value;
        return this;
    }

    public FileTargetBuilder NetworkWrites(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).NetworkWrites = value;
        return this;
    }

    /// <summary>
    /// The open-file cache settings tune how many files NLog keeps open and for how long; no values
    /// are checked here.
    /// </summary>
    public FileTargetBuilder OpenFileCacheSize(int value)
    {
        ((NLog.Targets.FileTarget)Target).OpenFileCacheSize = value;
        return this;
    }

    public FileTargetBuilder OpenFileCacheTimeout(int value)
    {
        ((NLog.Targets.FileTarget)Target).OpenFileCacheTimeout = value;
        return this;
    }

    public FileTargetBuilder OpenFileFlushTimeout(int value)
    {
        ((NLog.Targets.FileTarget)Target).OpenFileFlushTimeout = value;
        return this;
    }

    public FileTargetBuilder ReplaceFileContentsOnEachWrite(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).ReplaceFileContentsOnEachWrite = value;
        return this;
    }

    public FileTargetBuilder WriteBom(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).WriteBom = value;
        return this;
    }

    public FileTargetBuilder WriteFooterOnArchivingOnly(bool value = true)
    {
        ((NLog.Targets.FileTarget)Target).WriteFooterOnArchivingOnly = value;
        return this;
    }
}
