/*
 * Declares a service that converts a wave file at a path to Opus, written to the given stream.
 */
using System.IO;

namespace MineTra.Contracts
{
    public interface IC9TranscodeService
    {
        C9ConvertResult ConvertC9WavToOpus(string input, Stream output, bool enableLoudNormFilter, string comment);
    }
}
