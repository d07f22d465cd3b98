/*
 * Builds one comma-separated key=value line that describes a PBX call activity event. It combines
 * the call model, the event pair from PbxAr, and the timing, version and user values captured at
 * construction. ToString reads the CallModel properties when it is called, but FileName is copied
 * from RecordingFile once, in the constructor. The file entry is added only when voice recording
 * is above zero and the event pair passes CheckArEvent.
 */
using System;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts;
using MineTra.Contracts.Gateway.Models;
using MineTra.Components.Gateway;
using DrameNix.Common.Extensions;

namespace C9CallTypes.Pbx.ActivityRecord
{
    public class ArNotes
    {
        public ArNotes(ICallModel callModel, PbxAr pbxAr, string usId, int voiceRecording,
            string tsNow, string tsServer, string tsRtt, string assemblyVersion, bool opusVad, string userName)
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
            // This is a snapshot taken at construction, so a later change to the model's
            // RecordingFile does not reach the output line.
            FileName = callModel.RecordingFile;
        }

        public ICallModel CallModel { get; }
        public PbxAr PbxAr { get; }

        public string UsId { get; }

        public int VoiceRecording { get; }

        public string TsNow { get; }

        public string TsServer { get; }

        public string TsRtt { get; }

        public string AssemblyVersion { get; }

        /// <summary>
        /// Computed on every read from the local time zone at that moment, so it follows
        /// daylight-saving changes; TimeSpan formatting gives values such as "01:00:00" or
        /// "-05:00:00".
        /// </summary>
        public string UtcOffset { get => TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).ToString(); }

        public string StoredContact
        {
            get
            {

                // Only favourite calls carry a stored contact; all other calls emit an empty
                // storedContact value.
                if (CallModel.IsFavorite == false)
                    return string.Empty;

                // Spaces in the far-end name become dots, then the connected number follows in
                // brackets: "Sales Desk" with 2001 gives "Sales.Desk(2001)". Each single space is
                // a split point, so a double space yields two dots.
                return string.Join(".", CallModel.FarendArName.Split(' ')) + "(" + CallModel.ConnectedNumber + ")";
            }
        }

        public bool IsOpusVad { get; }

        public string ExtOpus
        {
            get
            {
                // The Opus suffix is added only when a recording file name exists and Opus VAD is
                // on; otherwise the file entry has no extension tag.
                if (string.IsNullOrWhiteSpace(FileName) || IsOpusVad == false)
                {
                    return string.Empty;
                }
                return ",ext=opus";
            }
        }

        public string  UserName { get; }

        public string FileName { get; }

        public DeviceFailureFlag DeviceFailureFlag { get; }    
        

        public override string ToString()
        {
            // farEndFirmName and farEndGroupName are always written empty. The optional file
            // segment carries its own leading comma, for example ",file=x.c9w,ext=opus", so it
            // joins directly onto storedContact.
            return $"cr={PbxAr.Cr},crEvent={PbxAr.CrEvent},ucID={CallModel.UcId},usID={UsId}," +
                $"rOpt={VoiceRecording},ts={CallModel.Ts},tsnow={TsNow},tsserver={TsServer},tsrtt={TsRtt}," +
                $"iface={CallModel.DeviceTarget.ToiFace()},ver={AssemblyVersion}," +
                $"connectedNumbers={CallModel.ConnectedNumber},farEndContactName={CallModel.FarendArName},myNumber={CallModel.CallExtension.Number},ExtLine={CallModel.CallExtension.Line}," +
                $"utcOffset={UtcOffset},farEndFirmName=,farEndGroupName=,storedContact={StoredContact}" +
                $"{(VoiceRecording > 0 && PbxAr.CheckArEvent() ? $",file={FileName}{ExtOpus}" : "")}" +
                $"{FileName.ToFailedDeviceInfo()}";
        }
    }
}
