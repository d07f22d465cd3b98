/*
 * Defines CrEvent, a closed set of 29 field-less event cases for the C9StateMachine namespace,
 * each identified only by an integer tag from 0 (None) to 28 (GroupRingRelease). Each case is
 * exposed as a static property that returns one shared instance built when the type initializes,
 * and an Is* property pairs with each case to test the tag. Equality, hashing and ordering all
 * look only at the tag, so the declaration order of the cases is also their sort order. Text
 * output for ToString and the debugger goes through FSharp.Core's structured printf formatting,
 * which depends on the FSharp.Core union attributes on the type and its getters.
 */
namespace C9StateMachine;

/// <summary>
/// Marks the type as a union (sum type) for FSharp.Core, so FSharp.Core reflection and the %A
/// printer used by ToString and __DebugDisplay treat each static case property as a union case
/// rather than as an ordinary property.
/// </summary>
[Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
[System.Serializable]
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
[System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
public sealed class CrEvent : System.IEquatable<CrEvent>, System.Collections.IStructuralEquatable, System.IComparable<CrEvent>, System.IComparable, System.Collections.IStructuralComparable {
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly int _tag;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_None = new CrEvent(0);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Initiated = new CrEvent(1);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Connect = new CrEvent(2);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_ConnectHold = new CrEvent(3);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Answered = new CrEvent(4);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Ptt0 = new CrEvent(5);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Ptt1 = new CrEvent(6);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Ptt2 = new CrEvent(7);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Ptt3 = new CrEvent(8);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_RecordingFileChange = new CrEvent(9);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Hold = new CrEvent(10);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_OnHold = new CrEvent(11);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_OffHold = new CrEvent(12);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_TranHold = new CrEvent(13);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_ConfHold = new CrEvent(14);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Conf = new CrEvent(15);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Barge = new CrEvent(16);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_BargeIn = new CrEvent(17);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_UserRelease = new CrEvent(18);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_AutoRelease = new CrEvent(19);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_Resume = new CrEvent(20);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_ToggleDevice = new CrEvent(21);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_IncompleteRelease = new CrEvent(22);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_BoxOnRelease = new CrEvent(23);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_RecordingStart = new CrEvent(24);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_RecordingStop = new CrEvent(25);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_AddConfLeg = new CrEvent(26);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_ConfFarEndUpdate = new CrEvent(27);
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly CrEvent _unique_GroupRingRelease = new CrEvent(28);

    /// <summary>
    /// Tells trimming to keep this type's fields, nested types and properties, because the %A
    /// printing in ToString and __DebugDisplay finds the cases through reflection; without it a
    /// trimmed build could lose the members that printing looks up.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CrEvent))]
    [System.Diagnostics.DebuggerNonUserCode]
    internal CrEvent(int _tag) {
        this._tag = _tag;
    }

    /// <summary>
    /// Returns the shared instance for tag 0, the lowest case, so None sorts before every other
    /// case under CompareTo and hashes to 0.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent None {
        // The UnionCase index on each getter must equal the tag of the instance it returns (0
        // here), so that FSharp.Core reflection and printing match each case to the right name.
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_None; }
    }
    /// <summary>
    /// Tests the tag, not the reference, so it is true for any CrEvent with tag 0, including one
    /// built separately through the internal constructor. The other Is* properties work the same
    /// way for their own tags.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsNone {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 0; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Initiated {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Initiated; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsInitiated {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 1; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Connect {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Connect; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsConnect {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 2; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent ConnectHold {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_ConnectHold; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsConnectHold {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 3; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Answered {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Answered; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsAnswered {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 4; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Ptt0 {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Ptt0; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsPtt0 {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 5; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Ptt1 {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Ptt1; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsPtt1 {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 6; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Ptt2 {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Ptt2; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsPtt2 {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 7; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Ptt3 {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Ptt3; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsPtt3 {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 8; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent RecordingFileChange {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_RecordingFileChange; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsRecordingFileChange {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 9; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Hold {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Hold; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsHold {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 10; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent OnHold {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_OnHold; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsOnHold {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 11; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent OffHold {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 12)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_OffHold; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsOffHold {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 12; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent TranHold {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 13)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_TranHold; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsTranHold {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 13; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent ConfHold {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 14)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_ConfHold; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsConfHold {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 14; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Conf {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 15)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Conf; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsConf {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 15; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Barge {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 16)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Barge; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsBarge {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 16; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent BargeIn {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 17)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_BargeIn; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsBargeIn {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 17; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent UserRelease {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 18)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_UserRelease; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsUserRelease {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 18; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent AutoRelease {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 19)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_AutoRelease; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsAutoRelease {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 19; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent Resume {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 20)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_Resume; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsResume {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 20; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent ToggleDevice {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 21)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_ToggleDevice; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsToggleDevice {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 21; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent IncompleteRelease {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 22)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_IncompleteRelease; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsIncompleteRelease {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 22; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent BoxOnRelease {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 23)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_BoxOnRelease; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsBoxOnRelease {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 23; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent RecordingStart {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 24)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_RecordingStart; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsRecordingStart {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 24; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent RecordingStop {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 25)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_RecordingStop; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsRecordingStop {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 25; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent AddConfLeg {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 26)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_AddConfLeg; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsAddConfLeg {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 26; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent ConfFarEndUpdate {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 27)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_ConfFarEndUpdate; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsConfFarEndUpdate {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 27; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public static CrEvent GroupRingRelease {
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 28)]
        [System.Diagnostics.DebuggerNonUserCode]
        get { return _unique_GroupRingRelease; }
    }
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public bool IsGroupRingRelease {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.Tag == 28; }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.Diagnostics.DebuggerNonUserCode]
    public int Tag {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this._tag; }
    }

    [System.Runtime.CompilerServices.SpecialName]
    [System.Diagnostics.DebuggerNonUserCode]
    internal object __DebugDisplay() {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CrEvent, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CrEvent, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
    }

    /// <summary>
    /// Formats with FSharp.Core's "%+A" structured printer, which reads the union attributes to
    /// pick the case text for this instance's tag; the output therefore depends on the UnionCase
    /// mapping on each getter matching its tag.
    /// </summary>
    public override string ToString() {
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CrEvent, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CrEvent, string>, Microsoft.FSharp.Core.Unit, string, string, CrEvent>("%+A")).Invoke(this);
    }
    /// <summary>
    /// Orders by tag alone. Example: Connect (2) against Hold (10) gives tag1 = 2 and tag2 = 10, so
    /// the result is -1; Hold against Connect gives 1; two instances with tag 10 give 0. A null
    /// argument gives 1, so null sorts before every case.
    /// </summary>
    public int CompareTo(CrEvent obj) {
        if (this == null) {
            return (obj == null) ? 0 : -1;
        }
        CrEvent objTemp = obj;
        // Only a non-null argument reaches the tag comparison; a null argument skips it and falls
        // through to return 1.
        if (objTemp != null) {
            int tag1 = this._tag;
            int tag2 = objTemp._tag;
            // Yields only -1, 0 or 1, never the raw difference of the tags, so callers can test
            // the sign or the exact value.
            return (tag1 == tag2) ? 0 : ((tag1 < tag2) ? -1 : 1);
        }
        return 1;
    }
    /// <summary>
    /// Casts the argument, then uses the typed overload: null gives 1, and a non-null argument that
    /// is not a CrEvent makes the cast throw InvalidCastException, not return a result.
    /// </summary>
    public int CompareTo(object obj) {
        return CompareTo((CrEvent) obj);
    }
    /// <summary>
    /// The IComparer argument is not used; the result is the same tag ordering as the typed
    /// CompareTo. Example: AutoRelease (19) against UserRelease (18) gives 1. A non-CrEvent
    /// argument throws InvalidCastException at the cast.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp) {
        if (this == null) {
            return (obj == null) ? 0 : -1;
        }
        CrEvent objTemp = (CrEvent) obj;
        if (objTemp != null) {
            int tag1 = this._tag;
            int tag2 = objTemp._tag;
            return (tag1 == tag2) ? 0 : ((tag1 < tag2) ? -1 : 1);
        }
        return 1;
    }
    /// <summary>
    /// The hash is the tag itself, so the 29 cases hash to 0 through 28 with no two alike, and two
    /// instances with the same tag always hash alike, matching Equals. The comparer argument is not
    /// used.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp) {
        return (this == null) ? 0 : this._tag;
    }
    /// <summary>
    /// Passes the structural overload the FSharp.Core generic equality comparer; since that
    /// overload ignores the comparer, the result is the tag, e.g. 10 for Hold.
    /// </summary>
    public sealed override int GetHashCode() {
        return ((System.Collections.IStructuralEquatable) this).GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Two CrEvents are equal exactly when their tags match, and a null argument gives false; the
    /// comparer is not consulted. Separate instances with tag 2 are equal even though they are
    /// different references.
    /// </summary>
    public bool Equals(CrEvent obj, System.Collections.IEqualityComparer comp) {
        if (this == null) {
            return obj == null;
        }
        CrEvent objTemp = obj;
        return (objTemp != null) && (this._tag == objTemp._tag);
    }
    /// <summary>
    /// Returns false for null or for any object that is not a CrEvent; otherwise it defers to the
    /// typed overload with the comparer, which compares tags.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
        CrEvent tmp1 = this;
        CrEvent tmp2 = obj as CrEvent;
        return (tmp2 != null) && tmp1.Equals(tmp2, comp);
    }
    /// <summary>
    /// Typed IEquatable form with the same rule as the comparer overload: equal tags give true, and
    /// a null argument gives false. Dictionaries and HashSet use this together with GetHashCode,
    /// which stays consistent because both read only the tag.
    /// </summary>
    public bool Equals(CrEvent obj) {
        if (this == null) {
            return obj == null;
        }
        CrEvent objTemp = obj;
        return (objTemp != null) && (this._tag == objTemp._tag);
    }
    /// <summary>
    /// Sealed override of object.Equals: a non-CrEvent or null argument gives false, otherwise the
    /// tags are compared through the typed Equals. Sealed along with GetHashCode, so the two cannot
    /// drift apart.
    /// </summary>
    public sealed override bool Equals(object obj) {
        CrEvent tmp1 = obj as CrEvent;
        return (tmp1 != null) && this.Equals(tmp1);
    }
}
