/*
 * Holds a three-integer state change record, a static lookup that turns a pair of tagged states
 * into such a change, and an eleven-field call-activity record. GetStatus reads the Tag of the
 * from and to states on a CtiShoutDownStatePreconditions value and returns a new
 * CtiShoutDownStateChange, or the sentinel (-1, -1, 0) for any pair it does not list. Both record
 * types expose their fields only through getters, though the fields are internal to the assembly.
 * CtiShoutDownStateChange orders, compares and hashes on its own three fields. DfaActivityRecord
 * compares the call reference and call event itself and passes the remaining fields to
 * PreconditionComparison.ActivityRecordHelpers.
 */
using System;

namespace C9StateMachine;

/// <summary>
/// Immutable state change
/// </summary>
[Serializable]
public sealed class CtiShoutDownStateChange : IEquatable<CtiShoutDownStateChange>, System.Collections.IStructuralEquatable, IComparable<CtiShoutDownStateChange>, IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// These three fields are the whole identity of a change: ordering, equality and hashing read
    /// only these, in code, reason, row id order.
    /// </summary>
    internal int statusCodeValue;
    internal int statusReasonValue;
    internal int rowIdValue;

    public int StatusCode
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.statusCodeValue; }
    }

    public int StatusReason
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.statusReasonValue; }
    }

    public int RowId
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.rowIdValue; }
    }

    /// <summary>
    /// DynamicDependency keeps the public and non-public fields and properties of this type when
    /// the assembly is trimmed, so code that reflects over the type still finds them.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CtiShoutDownStateChange))]
    public CtiShoutDownStateChange(int statusCode, int statusReason, int rowId)
    {
        // Values are stored exactly as given with no range check, so negative values such as the
        // -1 sentinel from GetStatus are accepted.
        this.statusCodeValue = statusCode;
        this.statusReasonValue = statusReason;
        this.rowIdValue = rowId;
    }

    public override string ToString()
    {
        // Formats with the F# "%+A" structured pattern, so the text lists the record's field
        // values rather than just the type name.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<C9StateMachine.CtiShoutDownStateChange, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<C9StateMachine.CtiShoutDownStateChange, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<C9StateMachine.CtiShoutDownStateChange, string>, Microsoft.FSharp.Core.Unit, string, string, C9StateMachine.CtiShoutDownStateChange>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders field by field: status code first, then status reason, then row id, reading a later
    /// field only when every earlier one ties. A null argument sorts before a non-null instance.
    /// </summary>
    public int CompareTo(CtiShoutDownStateChange obj)
    {
        if ((object)this != null)
        {
            if ((object)(obj) != null)
            {
                int num;
                System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                var num2 = this.statusCodeValue;
                var num3 = obj.statusCodeValue;
                // The sign is taken as (greater) minus (less), so the result is exactly -1, 0 or 1
                // and cannot overflow the way a plain subtraction can, e.g. int.MinValue against 1
                // still gives -1. Example: code 17 against 16 gives 1 - 0 = 1.
                num = (((num2) > (num3)) ? 1 : 0) - (((num2) < (num3)) ? 1 : 0);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    // Codes tie, so the reasons decide; num3 and num1 are reused for the second
                    // pair and num2 now holds their sign.
                    num3 = this.statusReasonValue;
                    var num1 = obj.statusReasonValue;
                    num2 = (((num3) > (num1)) ? 1 : 0) - (((num3) < (num1)) ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else if (num2 > 0)
                    {
                        return num2;
                    }
                    else
                    {
                        genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                        // Code and reason both tie, so the row id sign is returned directly.
                        // Example: (17, 15, 5) against (17, 15, 2) gives 1; identical fields give
                        // 0.
                        num3 = this.rowIdValue;
                        num1 = obj.rowIdValue;
                        {
                            return (((num3) > (num1)) ? 1 : 0) - (((num3) < (num1)) ? 1 : 0);
                        }
                    }
                }
            }
            else
            {
                // A non-null instance always sorts after a null argument.
                return 1;
            }
        }
        else
        {
            // Null receiver: it ties with a null argument and sorts before a non-null one.
            if ((object)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Casts and delegates to the typed overload; a null argument casts to null and gives 1, while
    /// an object of another type makes the cast throw InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((C9StateMachine.CtiShoutDownStateChange)obj);
    }

    /// <summary>
    /// Same field order and sign rule as CompareTo(CtiShoutDownStateChange); the three int fields
    /// are compared directly. The cast at the top throws for a non-matching type before any null
    /// check runs.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var objTyped = (C9StateMachine.CtiShoutDownStateChange)obj;
        if ((object)this != null)
        {
            if ((object)((C9StateMachine.CtiShoutDownStateChange)obj) != null)
            {
                var num = this.statusCodeValue;
                var num6 = objTyped.statusCodeValue;
                // num5 is the code sign; when it is zero, num and num6 are reused below for the
                // reason pair.
                var num5 = (((num) > (num6)) ? 1 : 0) - (((num) < (num6)) ? 1 : 0);
                if (num5 < 0)
                {
                    return num5;
                }
                else if (num5 > 0)
                {
                    return num5;
                }
                else
                {
                    num6 = this.statusReasonValue;
                    var num4 = objTyped.statusReasonValue;
                    num = (((num6) > (num4)) ? 1 : 0) - (((num6) < (num4)) ? 1 : 0);
                    if (num < 0)
                    {
                        return num;
                    }
                    else if (num > 0)
                    {
                        return num;
                    }
                    else
                    {
                        num6 = this.rowIdValue;
                        num4 = objTyped.rowIdValue;
                        {
                            return (((num6) > (num4)) ? 1 : 0) - (((num6) < (num4)) ? 1 : 0);
                        }
                    }
                }
            }
            else
            {
                // A non-null instance sorts after a null argument, as in the typed overload.
                return 1;
            }
        }
        else
        {
            if ((object)(C9StateMachine.CtiShoutDownStateChange)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Folds the fields into num in reverse declaration order (row id, reason, code), each step
    /// adding the constant, the field and num shifted left 6 plus num shifted right 2. Example:
    /// with num 0 and rowId 5, the first step gives -1640531527 + 5 = -1640531522, which then feeds
    /// the shifts for the reason step.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            var num = 0;
            num = -1640531527 + (this.rowIdValue + ((num << (6)) + (num >> (2))));
            num = -1640531527 + (this.statusReasonValue + ((num << (6)) + (num >> (2))));
            num = -1640531527 + (this.statusCodeValue + ((num << (6)) + (num >> (2))));
            // The result depends only on the three fields, so records that are equal under Equals
            // also hash equally.
            return num;
        }
        else
        {
            return 0;
        }
    }

    public override int GetHashCode()
    {
        // Uses the F# generic equality comparer as the default and gives the same value as the
        // comparer overload.
        return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Tests code, reason and row id with == in that order and stops at the first mismatch; a null
    /// argument gives false.
    /// </summary>
    public bool Equals(C9StateMachine.CtiShoutDownStateChange obj, System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if ((object)(obj) != null)
            {
                if (this.statusCodeValue == (obj.statusCodeValue))
                {
                    if (this.statusReasonValue == (obj.statusReasonValue))
                    {
                        return this.rowIdValue == (obj.rowIdValue);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A null receiver equals only a null argument.
            return (object)(obj) == null;
        }
    }

    /// <summary>
    /// The as-cast yields null for a null argument or one of another type, so both cases return
    /// false instead of throwing.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        var thatObj = (obj as C9StateMachine.CtiShoutDownStateChange);
        if (thatObj != null)
        {
            return this.Equals(thatObj, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Applies the same three-field test as the comparer overload.
    /// </summary>
    public bool Equals(C9StateMachine.CtiShoutDownStateChange obj)
    {
        if ((object)this != null)
        {
            if ((object)(obj) != null)
            {
                if (this.statusCodeValue == (obj.statusCodeValue))
                {
                    if (this.statusReasonValue == (obj.statusReasonValue))
                    {
                        return this.rowIdValue == (obj.rowIdValue);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return (object)(obj) == null;
        }
    }

    /// <summary>
    /// Typed arguments are routed to Equals(CtiShoutDownStateChange); an object of any other type
    /// is never equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var thatObj = (obj as C9StateMachine.CtiShoutDownStateChange);
        if (thatObj != null)
        {
            return this.Equals(thatObj);
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// CTI shout down state machine
/// </summary>
[Serializable]
public class CtiShoutDownStateMachine
{
    /// <summary>
    /// Returns the state change for a move from one state to another, or (-1, -1, 0) when the move is not defined
    /// </summary>
    public static C9StateMachine.CtiShoutDownStateChange GetStatus(C9StateMachine.CtiShoutDownStatePreconditions status)
    {
        // Dispatches on the from state's Tag first, then on the to state's Tag; each listed pair
        // builds a fresh change and any other pair falls through to the sentinel. The status code
        // depends only on the target: Tag 0 gives 0, Tag 1 gives 1, Tag 2 gives 17, Tag 3 gives
        // 16, Tag 4 gives 18. Example: from Tag 2 to Tag 4 returns (18, 11, 7).
        if (status.fromStateValue.Tag == 1)
        {
            // From Tag 1 only moves to Tag 2 and Tag 3 are defined; for example Tag 1 to Tag 0
            // falls through and returns (-1, -1, 0).
            if (status.toStateValue.Tag == 2)
            {
                return new C9StateMachine.CtiShoutDownStateChange(17, 15, 5);
            }
            else if (status.toStateValue.Tag == 3)
            {
                return new C9StateMachine.CtiShoutDownStateChange(16, 11, 4);
            }
        }
        else if (status.fromStateValue.Tag == 2)
        {
            // From Tag 2 the targets 0, 1, 2 and 4 are defined; a move to Tag 3 falls through to
            // the sentinel.
            if (status.toStateValue.Tag == 0)
            {
                // Moves into Tag 0 from tags 2, 3 and 4 all use code 0 and reason 0 and differ
                // only in row id: 9, 19 and 14.
                return new C9StateMachine.CtiShoutDownStateChange(0, 0, 9);
            }
            else if (status.toStateValue.Tag == 1)
            {
                return new C9StateMachine.CtiShoutDownStateChange(1, 16, 8);
            }
            else if (status.toStateValue.Tag == 2)
            {
                // Self-moves are defined for tags 2, 3 and 4, each with reason 18, but not for Tag
                // 1.
                return new C9StateMachine.CtiShoutDownStateChange(17, 18, 10);
            }
            else if (status.toStateValue.Tag == 4)
            {
                return new C9StateMachine.CtiShoutDownStateChange(18, 11, 7);
            }
        }
        else if (status.fromStateValue.Tag == 3)
        {
            // From Tag 3 the targets 0, 1, 3 and 4 are defined; a move to Tag 2 is not.
            if (status.toStateValue.Tag == 0)
            {
                return new C9StateMachine.CtiShoutDownStateChange(0, 0, 19);
            }
            else if (status.toStateValue.Tag == 1)
            {
                return new C9StateMachine.CtiShoutDownStateChange(1, 12, 17);
            }
            else if (status.toStateValue.Tag == 3)
            {
                return new C9StateMachine.CtiShoutDownStateChange(16, 18, 20);
            }
            else if (status.toStateValue.Tag == 4)
            {
                return new C9StateMachine.CtiShoutDownStateChange(18, 15, 18);
            }
        }
        else if (status.fromStateValue.Tag == 4)
        {
            // From Tag 4 the targets 0, 2, 3 and 4 are defined; a move to Tag 1 is not.
            if (status.toStateValue.Tag == 0)
            {
                return new C9StateMachine.CtiShoutDownStateChange(0, 0, 14);
            }
            else if (status.toStateValue.Tag == 2)
            {
                return new C9StateMachine.CtiShoutDownStateChange(17, 12, 13);
            }
            else if (status.toStateValue.Tag == 3)
            {
                return new C9StateMachine.CtiShoutDownStateChange(16, 16, 12);
            }
            else if (status.toStateValue.Tag == 4)
            {
                return new C9StateMachine.CtiShoutDownStateChange(18, 18, 15);
            }
        }
        else
        {
            // This branch takes from Tag 0 and any tag outside 1 to 4; only a move to Tag 2 is
            // defined here, giving row id 2.
            if (status.toStateValue.Tag == 2)
            {
                return new C9StateMachine.CtiShoutDownStateChange(17, 15, 2);
            }
        }
        // Each defined move has its own row id between 2 and 20, so row id 0 with code and reason
        // -1 marks this sentinel apart from every listed move.
        return new C9StateMachine.CtiShoutDownStateChange(-1, -1, 0);
    }
}

/// <summary>
/// Immutable state machine event
/// </summary>
[Serializable]
public sealed class DfaActivityRecord : IEquatable<DfaActivityRecord>, System.Collections.IStructuralEquatable, IComparable<DfaActivityRecord>, IComparable, System.Collections.IStructuralComparable
{
    /// <summary>
    /// Nine string fields, a bool and an int, all set only by the constructor; the strings are kept
    /// exactly as passed, null included.
    /// </summary>
    internal string callReferenceValue;
    internal string callEventValue;
    internal string fileNameValue;
    internal string ucIdValue;
    internal string timestampValue;
    internal string farEndContactValue;
    internal string connectedNumberValue;
    internal bool isFavoriteValue;
    internal string contactNumberValue;
    internal string myNumberValue;
    internal int extLineValue;

    public string CallReference
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.callReferenceValue; }
    }

    /// <summary>
    /// The property name differs from its field: crEvent returns callEventValue.
    /// </summary>
    public string crEvent
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.callEventValue; }
    }

    public string fileName
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.fileNameValue; }
    }

    public string ucId
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.ucIdValue; }
    }

    public string Timestamp
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.timestampValue; }
    }

    /// <summary>
    /// farEndContactName returns farEndContactValue.
    /// </summary>
    public string farEndContactName
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.farEndContactValue; }
    }

    public string connectedNumber
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.connectedNumberValue; }
    }

    public bool isFavorite
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.isFavoriteValue; }
    }

    public string contactNumber
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.contactNumberValue; }
    }

    public string myNumber
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.myNumberValue; }
    }

    public int extLine
    {
        [System.Diagnostics.DebuggerNonUserCode]
        get { return this.extLineValue; }
    }

    /// <summary>
    /// Same trimming guard as on CtiShoutDownStateChange, keeping this type's fields and properties
    /// available to reflection.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(DfaActivityRecord))]
    public DfaActivityRecord(string cr, string crEvent, string fileName, string ucId, string ts, string farEndContactName, string connectedNumber, bool isFavorite, string contactNumber, string myNumber, int extLine)
    {
        // Parameters cr and ts land in callReferenceValue and timestampValue; no argument is
        // checked.
        this.callReferenceValue = cr;
        this.callEventValue = crEvent;
        this.fileNameValue = fileName;
        this.ucIdValue = ucId;
        this.timestampValue = ts;
        this.farEndContactValue = farEndContactName;
        this.connectedNumberValue = connectedNumber;
        this.isFavoriteValue = isFavorite;
        this.contactNumberValue = contactNumber;
        this.myNumberValue = myNumber;
        this.extLineValue = extLine;
    }

    public override string ToString()
    {
        // Same F# "%+A" structured formatting as CtiShoutDownStateChange, so the output lists this
        // record's field values.
        return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<C9StateMachine.DfaActivityRecord, string>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<C9StateMachine.DfaActivityRecord, string>, Microsoft.FSharp.Core.Unit, string, string>)new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<C9StateMachine.DfaActivityRecord, string>, Microsoft.FSharp.Core.Unit, string, string, C9StateMachine.DfaActivityRecord>("%+A")).Invoke(this);
    }

    /// <summary>
    /// Orders by call reference, then call event; ties and positive event results are finished by
    /// ActivityRecordHelpers.CompareRemainingFields. A null argument sorts before a non-null
    /// instance.
    /// </summary>
    public int CompareTo(DfaActivityRecord obj)
    {
        if ((object)this != null)
        {
            if ((object)(obj) != null)
            {
                int num;
                System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // String.CompareOrdinal compares UTF-16 code units, ignores culture and places
                // null before any non-null string; its result can be any negative or positive int,
                // not only -1 or 1.
                num = System.String.CompareOrdinal(this.callReferenceValue, obj.callReferenceValue);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                    int num1;
                    num1 = System.String.CompareOrdinal(this.callEventValue, obj.callEventValue);
                    if (num1 < 0)
                    {
                        return num1;
                    }
                    else
                    {
                        // Only a negative event result returns here; a zero or positive num1 is
                        // handed, with both records, to CompareRemainingFields, which produces the
                        // final value.
                        return PreconditionComparison.ActivityRecordHelpers.CompareRemainingFields(this, obj, num1, null);
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if ((object)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Casts and delegates; null gives 1 and an object of another type throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj)
    {
        return CompareTo((C9StateMachine.DfaActivityRecord)obj);
    }

    /// <summary>
    /// Follows the same steps as CompareTo(DfaActivityRecord) but finishes in
    /// CompareRemainingFieldsWithComparer; the cast at the top throws for a non-matching type.
    /// </summary>
    public int CompareTo(object obj, System.Collections.IComparer comp)
    {
        var objTyped = (C9StateMachine.DfaActivityRecord)obj;
        if ((object)this != null)
        {
            if ((object)((C9StateMachine.DfaActivityRecord)obj) != null)
            {
                var num = System.String.CompareOrdinal(this.callReferenceValue, objTyped.callReferenceValue);
                if (num < 0)
                {
                    return num;
                }
                else if (num > 0)
                {
                    return num;
                }
                else
                {
                    int num2;
                    num2 = System.String.CompareOrdinal(this.callEventValue, objTyped.callEventValue);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else
                    {
                        return PreconditionComparison.ActivityRecordHelpers.CompareRemainingFieldsWithComparer(this, objTyped, num2, null);
                    }
                }
            }
            else
            {
                return 1;
            }
        }
        else
        {
            if ((object)(C9StateMachine.DfaActivityRecord)obj != null)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// The whole hash comes from ActivityRecordHelpers.HashFields.
    /// </summary>
    public int GetHashCode(System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            return PreconditionComparison.ActivityRecordHelpers.HashFields(this, null);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Passes the F# generic equality comparer to the comparer overload, so both give the same
    /// hash.
    /// </summary>
    public override int GetHashCode()
    {
        return GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Call reference and call event are tested here with string ==, which compares values
    /// ordinally and treats two nulls as equal; the rest is decided by
    /// EqualsRemainingFieldsWithComparer.
    /// </summary>
    public bool Equals(C9StateMachine.DfaActivityRecord obj, System.Collections.IEqualityComparer comp)
    {
        if ((object)this != null)
        {
            if ((object)(obj) != null)
            {
                if (this.callReferenceValue == (obj.callReferenceValue))
                {
                    if (this.callEventValue == (obj.callEventValue))
                    {
                        return PreconditionComparison.ActivityRecordHelpers.EqualsRemainingFieldsWithComparer(this, obj, null);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return (object)(obj) == null;
        }
    }

    /// <summary>
    /// The as-cast turns null or a different type into false rather than an exception.
    /// </summary>
    public bool Equals(object obj, System.Collections.IEqualityComparer comp)
    {
        var thatObj = (obj as C9StateMachine.DfaActivityRecord);
        if (thatObj != null)
        {
            return this.Equals(thatObj, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only the call reference is tested here before EqualsRemainingFields decides the result.
    /// </summary>
    public bool Equals(C9StateMachine.DfaActivityRecord obj)
    {
        if ((object)this != null)
        {
            if ((object)(obj) != null)
            {
                if (this.callReferenceValue == (obj.callReferenceValue))
                {
                    return PreconditionComparison.ActivityRecordHelpers.EqualsRemainingFields(this, obj, null);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return (object)(obj) == null;
        }
    }

    /// <summary>
    /// Typed arguments go to Equals(DfaActivityRecord); null or any other type returns false.
    /// </summary>
    public override bool Equals(object obj)
    {
        var thatObj = (obj as C9StateMachine.DfaActivityRecord);
        if (thatObj != null)
        {
            return this.Equals(thatObj);
        }
        else
        {
            return false;
        }
    }
}
