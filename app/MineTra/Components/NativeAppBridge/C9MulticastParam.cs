/*
 * Bundles the settings for one multicast session: a name, the remote address and port, an optional
 * local address and port, the codec, receive and jitter-buffer limits, the multicast type, a
 * talker table, a recording flag and a device number. The constructor sets every value once, and
 * read-only properties expose them afterwards. Nothing here opens a socket or checks ranges; the
 * values pass through as given.
 */
using MineTra.Contracts.Gateway.Models;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MineTra.Components.NativeAppBridge
{
    public class C9MulticastParam
    {
        private string vc_;
        private string r_ip_;
        private string l_ip_;
        private int r_port_;
        private int l_port_;
        private C9CodecType codec_ = C9CodecType.Opus;
        private int max_recv_num_ = 11;
        private int max_jitter_buffer_size_ = 2;
        private MulticastType type_;
        private Dictionary<int, string> talker_table_;

        private bool enable_rec_;
        private int device_;

        /// <summary>
        /// When a C# caller leaves out an [Optional] argument, it arrives as its type's default
        /// value. The constructor then assigns it over the field's initial value.
        /// </summary>
        public C9MulticastParam(
            string vc,
            string r_ip,
            int r_port,
            MulticastType type,
            Dictionary<int, string> talker_table,
            bool enable_recording,
            int device,
            [Optional]string l_ip,
            [Optional]int l_port,
            [Optional] C9CodecType codec,
            [Optional]int max_recv_num,
            [Optional]int max_jitter_buffer_size)
        {
            vc_ = vc;
            r_ip_ = r_ip;
            r_port_ = r_port;
            type_ = type;
            // The same Dictionary instance the caller passed is stored and later returned by
            // TalkerTable, so later changes by the caller show through.
            talker_table_ = talker_table;
            enable_rec_ = enable_recording;
            device_ = device;

            // A null local address is stored as an empty string, so LocalIp never returns null.
            if (l_ip != null)
            {
                l_ip_ = l_ip;
            }
            else
            {
                l_ip_ = "";
            }
            l_port_ = l_port;
            codec_ = codec;
            max_recv_num_ = max_recv_num;
            max_jitter_buffer_size_ = max_jitter_buffer_size;
        }

        public string Vcname { get { return vc_; } }
        public string Ip { get { return r_ip_; } }
        public C9CodecType Codec { get { return codec_; } }
        public int RemotePort { get { return r_port_; } }
        public string LocalIp { get { return l_ip_; } }
        public int LocalPort { get { return l_port_; } }
        public int MaxRecvChNum { get { return max_recv_num_; } }
        public int MaxJitterBufferSize { get { return max_jitter_buffer_size_; } }
        public MulticastType Type { get { return type_; } }
        public bool EnableRecording { get { return enable_rec_; } }
        public int Device { get { return device_; } }
        public Dictionary<int, string> TalkerTable { get { return talker_table_; } }
    }
}
