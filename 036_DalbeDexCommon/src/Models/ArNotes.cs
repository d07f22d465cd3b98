/*
 * Gathers the details of a recorded call into one object and renders them through ToString as a
 * single comma-separated list of key=value pairs. Call data comes from the CallModel, and
 * recording-event data comes from PbxAr. Timing, version and user data come from constructor
 * arguments. Derived fields such as the UTC offset and the stored contact are computed each time
 * they are read.
 */
using MineTra.Components.Gateway;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.CallManager.PbxRecording;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using System.Linq;

namespace DalbeDex.Common.Models
{
    public class ArNotes
    {
        public ArNotes(CallModel callModel, PbxAr pbxAr, string usId, int voiceRecording, string tsNow, string tsServer, string tsRtt, string assemblyVersion, bool opusVad, string userName)
        {
            CallModel = callModel;
            PbxAr = pbxAr;
            UsId = usId;
            VoiceRecording = voiceRecording;
            TsNow = tsNow;
            TsServer = tsServer;
            TsRtt = tsRtt;
            AssemblyVersion = assemblyVersion;
            IsOpusVad = opusVad;
            UserName = userName;
            // The file name is captured once here, so a later change to the call's RecordingFile
            // does not show up in this note.
            FileName = callModel.RecordingFile;
        }

        public CallModel CallModel { get; }
        public PbxAr PbxAr { get; }
        public string UsId { get; }
        public int VoiceRecording { get; }
        public string TsNow { get; }
        public string TsServer { get; }
        public string TsRtt { get; }
        public string AssemblyVersion { get; }
        /// <summary>
        /// Computed on every read from the machine's local time zone and formatted as a TimeSpan;
        /// for example, a five-hour offset west of UTC reads "-05:00:00".
        /// </summary>
        public string UtcOffset => System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now).ToString();
        /// <summary>
        /// Only favorites get a value. Spaces in the far-end name become dots and the connected
        /// number follows in parentheses, so "Ann Lee" with 1234 gives "Ann.Lee(1234)". All other
        /// calls give an empty string.
        /// </summary>
        public string StoredContact => CallModel.IsFavorite ? string.Join(".", CallModel.FarendArName.Split(' ')) + "(" + CallModel.ConnectedNumber + ")" : string.Empty;
        public bool IsOpusVad { get; }
        /// <summary>
        /// The opus marker is added only when a file name exists and the opus flag is set.
        /// </summary>
        public string ExtOpus => string.IsNullOrWhiteSpace(FileName) || !IsOpusVad ? string.Empty : ",ext=opus";
        public string UserName { get; }
        public string FileName { get; }
        public MineTra.Contracts.Gateway.Models.DeviceFailureFlag DeviceFailureFlag { get; }

        public override string ToString()
        {
            // The firm and group names are always written empty. Every pair ends with a comma
            // except storedContact, so the optional file pair supplies its own leading comma. That
            // pair appears only when VoiceRecording is positive and PbxAr.CheckArEvent() is true.
            // The ToFailedDeviceInfo output for the file name is appended last, as is.
            return
                $"cr={PbxAr.Cr},"
                + $"crEvent={PbxAr.CrEvent},"
                + $"ucID={CallModel.UcId},"
                + $"usID={UsId},"
                + $"rOpt={VoiceRecording},"
                + $"ts={CallModel.Ts},"
                + $"tsnow={TsNow},"
                + $"tsserver={TsServer},"
                + $"tsrtt={TsRtt},"
                + $"iface={CallModel.DeviceTarget.ToiFace()},"
                + $"ver={AssemblyVersion},"
                + $"connectedNumbers={CallModel.ConnectedNumber},"
                + $"farEndContactName={CallModel.FarendArName},"
                + $"myNumber={CallModel.CallExtension.Number},"
                + $"ExtLine={CallModel.CallExtension.Line},"
                + $"utcOffset={UtcOffset},"
                + $"farEndFirmName=,"
                + $"farEndGroupName=,"
                + $"storedContact={StoredContact}"
                + $"{(VoiceRecording > 0 && PbxAr.CheckArEvent() ? $",file={FileName}{ExtOpus}" : string.Empty)}{FileName.ToFailedDeviceInfo()}";
        }

    }
}
