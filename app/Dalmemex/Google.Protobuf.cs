/*
 * Builds the Protocol Buffers reflection descriptor for the Dalmemex message classes once, the
 * first time the class is used. The static constructor decodes an embedded serialized file
 * descriptor from base64. It then passes that descriptor to FileDescriptor.FromGeneratedCode
 * together with a table that links each message class to its static parser and to the C# property
 * names of its fields. The finished descriptor is kept in a private static field and returned by
 * the read-only Descriptor property, so every caller shares one instance. The serialized bytes and
 * the class table describe the same messages, so a change to one has to be matched in the other,
 * or building the descriptor fails.
 */
using pbr = global::Google.Protobuf.Reflection;

namespace Dalmemex
{
  /// <summary>
  /// The attribute marks the class as non-user code. With Just My Code enabled, a debugger steps
  /// over the descriptor setup instead of into it. Runtime behaviour does not depend on the
  /// attribute.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class WelvoBexReflection {
    #region Descriptor
    /// <summary>
    /// The first read of this property makes the static constructor run if it has not run yet, so
    /// that read pays for decoding and descriptor building, and later reads return the cached
    /// instance. If construction threw, this property does not return null: every access throws
    /// TypeInitializationException.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // The getter needs no lazy check or lock. The CLR finishes the static constructor before any
      // static member of the class can be used, so descriptor is already assigned whenever this
      // line runs normally.
      get { return descriptor; }
    }
    /// <summary>
    /// Set exactly once, as the last step of the static constructor, and never written again in
    /// this class. It is only left unassigned when decoding or parsing threw first.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this constructor at most once per application domain and blocks other threads
    /// that touch the class until it completes, so concurrent first readers all get the same fully
    /// built object. The steps must run in this order: the bytes are decoded first, then parsed and
    /// linked to the message classes, and only then stored. A failure in any step leaves the class
    /// permanently unusable for the rest of the process.
    /// </summary>
    static WelvoBexReflection() {
      // The fragments are joined into one string before decoding, so where the literal breaks
      // across lines has no effect on the resulting bytes; only the joined text has to be valid
      // base64. Convert.FromBase64String throws FormatException for characters outside the base64
      // alphabet or a malformed length, which here turns into a type initialization failure.
      // Changing any fragment changes the serialized descriptor itself, so the message classes and
      // the table below must still agree with it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxjOWdycGMucHJvdG8SBmNsb3VkOSJKChRQbGF5QXVkaW9IaXN0b3J5QXJn",
            "cxIQCghmdW5jdGlvbhgBIAEoBRIQCgh0aW1lX3NlYxgCIAEoBRIOCgZ2b2x1",
            "bWUYAyABKAIiGgoKQmluYXJ5RGF0YRIMCgRkYXRhGAEgASgMIhYKBlN0cmlu",
            "ZxIMCgRkYXRhGAEgASgJIhsKC1N0cmluZ0FycmF5EgwKBGRhdGEYASADKAki",
            "FwoHQm9vbGVhbhIMCgRkYXRhGAEgASgIIhcKB0ludGVnZXISDAoEZGF0YRgB",
            "IAEoBSIkChBBdWRpb0RldmljZVByb3BzEhAKCGlzX2lucHV0GAEgASgIIiwK",
            "DEF1ZGlvRGV2aWNlcxINCgVuYW1lcxgBIAMoCRINCgVndWlkcxgCIAMoCSIH",
            "CgVFbXB0eSIyCghNZWRpYUFwaRILCgNhcGkYASABKAkSGQoRYXJndW1lbnRz",
            "X2luX2pzb24YAiABKAkiPAoNTWVkaWFDYWxsYmFjaxISCgpldmVudF9uYW1l",
            "GAEgASgJEhcKD2NvbnRlbnRfaW5fanNvbhgCIAEoCSIrCgdIaWREYXRhEg4K",
            "BmRldmljZRgBIAEoBRIQCghyYXdfZGF0YRgCIAEoDCIaCgpSZXN1bHRDb2Rl",
            "EgwKBGNvZGUYASABKAUiFgoFVG9rZW4SDQoFdG9rZW4YASABKAwiNAoNUmVj",
            "b3JkaW5nRGF0YRIRCglmaWxlX25hbWUYASABKAkSEAoIcmVjX2RhdGEYAiAB",
            "KAwiIgoLTG9nTWVzc2FnZXMSEwoLbG9nX21lc3NhZ2UYASABKAwiSQoNQ29u",
            "bmVjdGlvblJlcRIKCgJpZBgBIAEoBRIOCgZkZXZpY2UYAiABKAUSDAoEbF9p",
            "cBgDIAEoCRIOCgZsX3BvcnQYBCABKAUiTwoORGVzdGluYXRpb25SZXESCgoC",
            "aWQYASABKAUSDAoEcl9pcBgCIAEoCRIOCgZyX3BvcnQYAyABKAUSEwoLcl9y",
            "dGNwX3BvcnQYBCABKAUiTQoIU3RhcnRSZXESCgoCaWQYASABKAUSEwoLYXVk",
            "aW9fY29kZWMYAiABKAkSEgoKZHRtZl9jb2RlYxgDIAEoCRIMCgRmbGFnGAQg",
            "ASgIIiwKDUNvbmZlcmVuY2VSZXESDgoGZGV2aWNlGAEgASgFEgsKA2lkcxgC",
            "IAMoBSI8ChBSZWNvcmRDaGFubmVsUmVxEgoKAmlkGAEgASgFEg4KBmVuYWJs",
            "ZRgCIAEoBRIMCgRuYW1lGAMgASgJIjAKEFJlY29yZENoYW5uZWxSZXMSDgoG",
            "cmVzdWx0GAEgASgFEgwKBG5hbWUYAiABKAkiIwoHTXV0ZVJlcRIKCgJpZBgB",
            "IAEoBRIMCgRtdXRlGAIgASgFIiUKCVZvbHVtZVJlcRIKCgJpZBgBIAEoBRIM",
            "CgRnYWluGAIgASgCIlwKDFBsYXlBdWRpb1JlcRIKCgJpZBgBIAEoBRIQCghm",
            "aWxlbmFtZRgCIAEoCRIOCgZyZXBlYXQYAyABKAUSDAoEZ2FpbhgEIAEoAhIQ",
            "CghjYWxsYmFjaxgFIAEoCCJHCgtQbGF5VG9uZVJlcRIKCgJpZBgBIAEoBRIM",
            "CgR0b25lGAIgASgFEhAKCGR1cmF0aW9uGAMgASgFEgwKBGdhaW4YBCABKAIi",
            "LgoLU3RvcFBsYXlSZXESDgoGZGV2aWNlGAEgASgFEg8KB2hhbmRsZXIYAiAB",
            "KAUiOwoFQ29kZWMSDAoEbmFtZRgBIAEoCRISCgpzYW1wbGVyYXRlGAIgASgF",
            "EhAKCGNoYW5uZWxzGAMgASgFIioKCUNvZGVjTGlzdBIdCgZjb2RlY3MYASAD",
            "KAsyDS5jbG91ZDkuQ29kZWMiJgoKSGlkRGV2SW5mbxILCgNwaWQYASABKAUS",
            "CwoDdmlkGAIgASgFIi0KCUhpZEthSW5mbxIOCgZkZXZpY2UYASABKAUSEAoI",
            "aW50ZXJ2YWwYAiABKAUiOQoZUm90YXRlTWFzdGVyUmVjb3JkaW5nQXJncxIM",
            "CgR0eXBlGAEgASgFEg4KBmRldmljZRgCIAEoBSI1ChNSb3RhdGVSZWNvcmRp",
            "bmdBcmdzEg4KBnZjbmFtZRgBIAEoCRIOCgZkZXZpY2UYAiABKAUiPAoUU3Rh",
            "cnRBdWRpb0VuZ2luZUFyZ3MSDgoGZHJpdmVyGAEgASgFEhQKDGVuYWJsZVRM",
            "UzFfMxgCIAEoCDKsHAoGQzlHcnBjEkIKEVN0YXJ0TWVkaWFTZXJ2aWNlEhAu",
            "Y2xvdWQ5Lk1lZGlhQXBpGhUuY2xvdWQ5Lk1lZGlhQ2FsbGJhY2siACgBMAES",
            "NwoQU3RvcE1lZGlhU2VydmljZRINLmNsb3VkOS5FbXB0eRoSLmNsb3VkOS5S",
            "ZXN1bHRDb2RlIgASNgoQU3RhcnRBdWRpb0VuZ2luZRIPLmNsb3VkOS5JbnRl",
            "Z2VyGg8uY2xvdWQ5LkludGVnZXIiABJGChNTdGFydEF1ZGlvRW5naW5lVExT",
            "EhwuY2xvdWQ5LlN0YXJ0QXVkaW9FbmdpbmVBcmdzGg8uY2xvdWQ5LkludGVn",
            "ZXIiABJGChNHZXRBdWRpb0RldmljZU5hbWVzEhguY2xvdWQ5LkF1ZGlvRGV2",
            "aWNlUHJvcHMaEy5jbG91ZDkuU3RyaW5nQXJyYXkiABJDCg9HZXRBdWRpb0Rl",
            "dmljZXMSGC5jbG91ZDkuQXVkaW9EZXZpY2VQcm9wcxoULmNsb3VkOS5BdWRp",
            "b0RldmljZXMiABI4ChNJc0FueUF1ZGlvQ29ubmVjdGVkEg4uY2xvdWQ5LlN0",
            "cmluZxoPLmNsb3VkOS5Cb29sZWFuIgASRgoQUGxheUF1ZGlvSGlzdG9yeRIc",
            "LmNsb3VkOS5QbGF5QXVkaW9IaXN0b3J5QXJncxoSLmNsb3VkOS5CaW5hcnlE",
            "YXRhIgASLgoMQXV0aGVudGljYXRlEg0uY2xvdWQ5LlRva2VuGg0uY2xvdWQ5",
            "LlRva2VuIgASQwoVU3RhcnRSZWNvcmRpbmdTZXJ2aWNlEg0uY2xvdWQ5LkVt",
            "cHR5GhUuY2xvdWQ5LlJlY29yZGluZ0RhdGEiACgBMAESPwoTU3RhcnRMb2dn",
            "aW5nU2VydmljZRINLmNsb3VkOS5FbXB0eRoTLmNsb3VkOS5Mb2dNZXNzYWdl",
            "cyIAKAEwARI2ChJSZWFkQ2FsbFN0YXRpc3RpY3MSDi5jbG91ZDkuU3RyaW5n",
            "Gg4uY2xvdWQ5LlN0cmluZyIAEjIKDEdldE1pY1ZvbHVtZRIPLmNsb3VkOS5J",
            "bnRlZ2VyGg8uY2xvdWQ5LkludGVnZXIiABI2ChBHZXRTcGVha2VyVm9sdW1l",
            "Eg8uY2xvdWQ5LkludGVnZXIaDy5jbG91ZDkuSW50ZWdlciIAEj4KGEdldFNw",
            "ZWFrZXJIYXJkd2FyZVZvbHVtZRIPLmNsb3VkOS5JbnRlZ2VyGg8uY2xvdWQ5",
            "LkludGVnZXIiABI2Cg5HZXRMb2dGaWxlTmFtZRINLmNsb3VkOS5FbXB0eRoT",
            "LmNsb3VkOS5TdHJpbmdBcnJheSIAEjwKEkZldGNoTG9nRmlsZUJ5TmFtZRIO",
            "LmNsb3VkOS5TdHJpbmcaEi5jbG91ZDkuQmluYXJ5RGF0YSIAMAESPQoXRW5h",
            "YmxlQWRkaXRpb25hbExvZ2dpbmcSDy5jbG91ZDkuQm9vbGVhbhoPLmNsb3Vk",
            "OS5Cb29sZWFuIgASQwoSUmVzdW1lTWVkaWFTZXJ2aWNlEhAuY2xvdWQ5Lk1l",
            "ZGlhQXBpGhUuY2xvdWQ5Lk1lZGlhQ2FsbGJhY2siACgBMAESOQoOUHVzaENw",
            "dUhleEZpbGUSEi5jbG91ZDkuQmluYXJ5RGF0YRoPLmNsb3VkOS5Cb29sZWFu",
            "IgAoARI5Cg5QdXNoTGNkSGV4RmlsZRISLmNsb3VkOS5CaW5hcnlEYXRhGg8u",
            "Y2xvdWQ5LkJvb2xlYW4iACgBEj0KGkdldENsb3VkaHViRmlybXdhcmVWZXJz",
            "aW9uEg0uY2xvdWQ5LkVtcHR5Gg4uY2xvdWQ5LlN0cmluZyIAEjsKFlVwZGF0",
            "ZUNsb3VkaHViRmlybXdhcmUSDS5jbG91ZDkuRW1wdHkaDi5jbG91ZDkuU3Ry",
            "aW5nIgAwARI8ChBDcmVhdGVDb25uZWN0aW9uEhUuY2xvdWQ5LkNvbm5lY3Rp",
            "b25SZXEaDy5jbG91ZDkuSW50ZWdlciIAEjYKEERlbGV0ZUNvbm5lY3Rpb24S",
            "Dy5jbG91ZDkuSW50ZWdlchoPLmNsb3VkOS5JbnRlZ2VyIgASRQoYU2V0Q29u",
            "bmVjdGlvbkRlc3RpbmF0aW9uEhYuY2xvdWQ5LkRlc3RpbmF0aW9uUmVxGg8u",
            "Y2xvdWQ5LkludGVnZXIiABI2ChBJc0Rlc3RpbmF0aW9uU2V0Eg8uY2xvdWQ5",
            "LkludGVnZXIaDy5jbG91ZDkuQm9vbGVhbiIAEjMKDFN0YXJ0UnRwU2VuZBIQ",
            "LmNsb3VkOS5TdGFydFJlcRoPLmNsb3VkOS5JbnRlZ2VyIgASNgoPU3RhcnRS",
            "dHBSZWNlaXZlEhAuY2xvdWQ5LlN0YXJ0UmVxGg8uY2xvdWQ5LkludGVnZXIi",
            "ABIxCgtTdG9wUnRwU2VuZBIPLmNsb3VkOS5JbnRlZ2VyGg8uY2xvdWQ5Lklu",
            "dGVnZXIiABI0Cg5TdG9wUnRwUmVjZWl2ZRIPLmNsb3VkOS5JbnRlZ2VyGg8u",
            "Y2xvdWQ5LkludGVnZXIiABIyCgxJc1NlbmRpbmdSdHASDy5jbG91ZDkuSW50",
            "ZWdlchoPLmNsb3VkOS5Cb29sZWFuIgASNAoOSXNSZWNlaXZpbmdSdHASDy5j",
            "bG91ZDkuSW50ZWdlchoPLmNsb3VkOS5Cb29sZWFuIgASLQoIR2V0U3RhdHMS",
            "Dy5jbG91ZDkuSW50ZWdlchoOLmNsb3VkOS5TdHJpbmciABI8ChJTZXR1cFNp",
            "cENvbmZlcmVuY2USFS5jbG91ZDkuQ29uZmVyZW5jZVJlcRoNLmNsb3VkOS5F",
            "bXB0eSIAEkoKElJlY29yZENoYW5uZWxBdWRpbxIYLmNsb3VkOS5SZWNvcmRD",
            "aGFubmVsUmVxGhguY2xvdWQ5LlJlY29yZENoYW5uZWxSZXMiABI0Cg5NdXRl",
            "TWljcm9waG9uZRIPLmNsb3VkOS5NdXRlUmVxGg8uY2xvdWQ5LkludGVnZXIi",
            "ABIxCgtNdXRlU3BlYWtlchIPLmNsb3VkOS5NdXRlUmVxGg8uY2xvdWQ5Lklu",
            "dGVnZXIiABI7ChNTZXRNaWNyb3Bob25lVm9sdW1lEhEuY2xvdWQ5LlZvbHVt",
            "ZVJlcRoPLmNsb3VkOS5JbnRlZ2VyIgASOAoQU2V0U3BlYWtlclZvbHVtZRIR",
            "LmNsb3VkOS5Wb2x1bWVSZXEaDy5jbG91ZDkuSW50ZWdlciIAEjkKDlBsYXlM",
            "b2NhbEF1ZGlvEhQuY2xvdWQ5LlBsYXlBdWRpb1JlcRoPLmNsb3VkOS5JbnRl",
            "Z2VyIgASOgoPUGxheVJlbW90ZUF1ZGlvEhQuY2xvdWQ5LlBsYXlBdWRpb1Jl",
            "cRoPLmNsb3VkOS5JbnRlZ2VyIgASOAoOUGxheUluQmFuZFRvbmUSEy5jbG91",
            "ZDkuUGxheVRvbmVSZXEaDy5jbG91ZDkuSW50ZWdlciIAEjkKD1BsYXlPdXRC",
            "YW5kVG9uZRITLmNsb3VkOS5QbGF5VG9uZVJlcRoPLmNsb3VkOS5JbnRlZ2Vy",
            "IgASNwoRR2V0U3VwcG9ydGVkQ29kZWMSDS5jbG91ZDkuRW1wdHkaES5jbG91",
            "ZDkuQ29kZWNMaXN0IgASOQoVTG9va3VwU291cmNlSW50ZXJmYWNlEg4uY2xv",
            "dWQ5LlN0cmluZxoOLmNsb3VkOS5TdHJpbmciABI/ChRTdGFydFBsYXlGaWxl",
            "TG9jYWxseRIULmNsb3VkOS5QbGF5QXVkaW9SZXEaDy5jbG91ZDkuSW50ZWdl",
            "ciIAEj0KE1N0b3BQbGF5RmlsZUxvY2FsbHkSEy5jbG91ZDkuU3RvcFBsYXlS",
            "ZXEaDy5jbG91ZDkuSW50ZWdlciIAEkEKFlN0YXJ0UGxheUZpbGVMb2NhbGx5",
            "RXgSFC5jbG91ZDkuUGxheUF1ZGlvUmVxGg8uY2xvdWQ5LkludGVnZXIiABI7",
            "ChVTdG9wUGxheUZpbGVMb2NhbGx5RXgSDy5jbG91ZDkuSW50ZWdlchoPLmNs",
            "b3VkOS5JbnRlZ2VyIgASOgoVR2V0RGVmYXVsdEF1ZGlvRGV2aWNlEg8uY2xv",
            "dWQ5LkJvb2xlYW4aDi5jbG91ZDkuU3RyaW5nIgASOQoPU3RhcnRIaWRTZXJ2",
            "aWNlEg8uY2xvdWQ5LkhpZERhdGEaDy5jbG91ZDkuSGlkRGF0YSIAKAEwARI2",
            "Cg1PcGVuSGlkRGV2aWNlEhIuY2xvdWQ5LkhpZERldkluZm8aDy5jbG91ZDku",
            "SW50ZWdlciIAEjQKDkNsb3NlSGlkRGV2aWNlEg8uY2xvdWQ5LkludGVnZXIa",
            "Dy5jbG91ZDkuSW50ZWdlciIAEj0KF1N0YXJ0U3RvcEhpZERldmljZUV2ZW50",
            "Eg8uY2xvdWQ5LkJvb2xlYW4aDy5jbG91ZDkuQm9vbGVhbiIAEjkKEVN0YXJ0",
            "SGlkS2VlcEFsaXZlEhEuY2xvdWQ5LkhpZEthSW5mbxoPLmNsb3VkOS5Cb29s",
            "ZWFuIgASNgoQU3RvcEhpZEtlZXBBbGl2ZRIPLmNsb3VkOS5JbnRlZ2VyGg8u",
            "Y2xvdWQ5LkJvb2xlYW4iABI2ChJHZXRSZWNvcmRpbmdDb25maWcSDS5jbG91",
            "ZDkuRW1wdHkaDy5jbG91ZDkuSW50ZWdlciIAEkYKD1JvdGF0ZVJlY29yZGlu",
            "ZxIhLmNsb3VkOS5Sb3RhdGVNYXN0ZXJSZWNvcmRpbmdBcmdzGg4uY2xvdWQ5",
            "LlN0cmluZyIAEksKGlJvdGF0ZVJlY29yZGluZ0NoYW5uZWxpemVkEhsuY2xv",
            "dWQ5LlJvdGF0ZVJlY29yZGluZ0FyZ3MaDi5jbG91ZDkuU3RyaW5nIgBiBnBy",
            "b3RvMw=="));
      // FromGeneratedCode parses the bytes. The empty array supplies no dependency descriptors, so
      // the bytes can only reference types defined within themselves. The outer info passes null
      // for file-level enums and lists the top-level messages, which the runtime matches to the
      // serialized messages by position, so this order must follow theirs. Each entry gives the
      // class, its Parser and its property names in field order, and the trailing nulls mean no
      // oneofs, nested enums or nested messages. Empty passes null because it has no fields.
      // Token's property is named Token_ because a C# member cannot share its class's name.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new[]{
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.PlayAudioHistoryArgs), global::Dalmemex.PlayAudioHistoryArgs.Parser, new[]{ "Function", "TimeSec", "Volume" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.BinaryData), global::Dalmemex.BinaryData.Parser, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.String), global::Dalmemex.String.Parser, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.StringArray), global::Dalmemex.StringArray.Parser, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.Boolean), global::Dalmemex.Boolean.Parser, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.Integer), global::Dalmemex.Integer.Parser, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.AudioDeviceProps), global::Dalmemex.AudioDeviceProps.Parser, new[]{ "IsInput" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.AudioDevices), global::Dalmemex.AudioDevices.Parser, new[]{ "Names", "Guids" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.Empty), global::Dalmemex.Empty.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.MediaApi), global::Dalmemex.MediaApi.Parser, new[]{ "Api", "ArgumentsInJson" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.MediaCallback), global::Dalmemex.MediaCallback.Parser, new[]{ "EventName", "ContentInJson" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.HidData), global::Dalmemex.HidData.Parser, new[]{ "Device", "RawData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.ResultCode), global::Dalmemex.ResultCode.Parser, new[]{ "Code" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.Token), global::Dalmemex.Token.Parser, new[]{ "Token_" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.RecordingData), global::Dalmemex.RecordingData.Parser, new[]{ "FileName", "RecData" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.LogMessages), global::Dalmemex.LogMessages.Parser, new[]{ "LogMessage" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.ConnectionReq), global::Dalmemex.ConnectionReq.Parser, new[]{ "Id", "Device", "LIp", "LPort" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.DestinationReq), global::Dalmemex.DestinationReq.Parser, new[]{ "Id", "RIp", "RPort", "RRtcpPort" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.StartReq), global::Dalmemex.StartReq.Parser, new[]{ "Id", "AudioCodec", "DtmfCodec", "Flag" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.ConferenceReq), global::Dalmemex.ConferenceReq.Parser, new[]{ "Device", "Ids" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.RecordChannelReq), global::Dalmemex.RecordChannelReq.Parser, new[]{ "Id", "Enable", "Name" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.RecordChannelRes), global::Dalmemex.RecordChannelRes.Parser, new[]{ "Result", "Name" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.MuteReq), global::Dalmemex.MuteReq.Parser, new[]{ "Id", "Mute" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.VolumeReq), global::Dalmemex.VolumeReq.Parser, new[]{ "Id", "Gain" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.PlayAudioReq), global::Dalmemex.PlayAudioReq.Parser, new[]{ "Id", "Filename", "Repeat", "Gain", "Callback" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.PlayToneReq), global::Dalmemex.PlayToneReq.Parser, new[]{ "Id", "Tone", "Duration", "Gain" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.StopPlayReq), global::Dalmemex.StopPlayReq.Parser, new[]{ "Device", "Handler" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.Codec), global::Dalmemex.Codec.Parser, new[]{ "Name", "Samplerate", "Channels" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.CodecList), global::Dalmemex.CodecList.Parser, new[]{ "Codecs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.HidDevInfo), global::Dalmemex.HidDevInfo.Parser, new[]{ "Pid", "Vid" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.HidKaInfo), global::Dalmemex.HidKaInfo.Parser, new[]{ "Device", "Interval" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.RotateMasterRecordingArgs), global::Dalmemex.RotateMasterRecordingArgs.Parser, new[]{ "Type", "Device" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.RotateRecordingArgs), global::Dalmemex.RotateRecordingArgs.Parser, new[]{ "Vcname", "Device" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Dalmemex.StartAudioEngineArgs), global::Dalmemex.StartAudioEngineArgs.Parser, new[]{ "Driver", "EnableTLS13" }, null, null, null)}));
    }
    #endregion
  }
}
