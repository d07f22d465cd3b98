/*
 * Maps a snapshot of a hoot's previous state, whether sessions are active and two mic flags to a
 * result. The result holds the next state, an ordered list of transition actions, up to two
 * type/event string pairs and a row id. GetState reads the snapshot's fields directly and returns
 * a new result on every call; it keeps no state of its own. Both data classes are immutable
 * holders whose equality, hashing and ordering cover their fields. Any combination that a branch
 * does not handle falls through to a HootState.Invalid result with row id 0. ToString on both
 * classes uses FSharp.Core's "%+A" structured formatting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;

namespace C9StateMachine;

/// <summary>
/// Input to GetState: the state being left plus the three flags that decide the next state. It is
/// immutable once constructed.
/// </summary>
[Serializable]
public sealed class NonMultiCastHootStatePreconditions : IEquatable<NonMultiCastHootStatePreconditions>, IStructuralEquatable,
                                                    IComparable<NonMultiCastHootStatePreconditions>, IComparable, IStructuralComparable
{
    /// <summary>
    /// Compared, hashed and printed together with the three flags below, so adding a field means
    /// updating every comparison and hash method in this class.
    /// </summary>
    internal readonly HootState previousState;
    internal readonly bool sessionsActive;
    internal readonly bool iMicEnabled;
    internal readonly bool uMicEnabled;

    public HootState PreviousState
    {
        [DebuggerNonUserCode]
        get
        {
            return this.previousState;
        }
    }

    public bool HasSessions
    {
        [DebuggerNonUserCode]
        get
        {
            return this.sessionsActive;
        }
    }

    public bool IMic
    {
        [DebuggerNonUserCode]
        get
        {
            return this.iMicEnabled;
        }
    }

    public bool UMic
    {
        [DebuggerNonUserCode]
        get
        {
            return this.uMicEnabled;
        }
    }

    /// <summary>
    /// Stores the arguments as given, with no validation. The hasSessions, iMic and uMic parameters
    /// land in sessionsActive, iMicEnabled and uMicEnabled.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NonMultiCastHootStatePreconditions))]
    public NonMultiCastHootStatePreconditions(HootState previousState, bool hasSessions, bool iMic, bool uMic)
    {
        this.previousState = previousState;
        this.sessionsActive = hasSessions;
        this.iMicEnabled = iMic;
        this.uMicEnabled = uMic;
    }

    /// <summary>
    /// Prints the object and its field values in FSharp.Core's "%+A" layout, so the text changes
    /// whenever fields are added or renamed.
    /// </summary>
    public override string ToString()
    {
        return ((FSharpFunc<NonMultiCastHootStatePreconditions, string>)ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<NonMultiCastHootStatePreconditions, string>, Unit, string, string>)(new PrintfFormat<FSharpFunc<NonMultiCastHootStatePreconditions, string>, Unit, string, string, NonMultiCastHootStatePreconditions>("%+A")))).Invoke(this);
    }

    /// <summary>
    /// Orders lexicographically: previousState first, then sessionsActive, iMicEnabled and
    /// uMicEnabled, and the first field that differs decides. Each flag comparison subtracts 0/1
    /// values, so false sorts before true and the result is always -1, 0 or 1. For example, with
    /// equal states and equal sessions flags, this.iMic true and obj.iMic false gives 1 - 0 = 1. A
    /// null obj sorts before any instance, so the method returns 1.
    /// </summary>
    public int CompareTo(NonMultiCastHootStatePreconditions? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                HootState state = this.previousState;
                HootState obj2 = obj.previousState;
                // The ordering of states is whatever HootState's own IComparable implementation
                // returns, so the sign here can be any negative or positive int, not only ±1.
                num = ((System.IComparable)state).CompareTo((object)obj2);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    genericComparer = LanguagePrimitives.GenericComparer;
                    int num3;
                    bool x = this.sessionsActive;
                    bool y = obj.sessionsActive;
                    // With booleans, x=true and y=false gives 1, the reverse gives -1 and equal
                    // values give 0, which then lets the next field decide.
                    num3 = (x ? 1 : 0) - (y ? 1 : 0);
                    if (num3 < 0)
                    {
                        return num3;
                    }
                    else
                    {
                        if (num3 > 0)
                        {
                            return num3;
                        }
                        genericComparer = LanguagePrimitives.GenericComparer;
                        x = this.iMicEnabled;
                        y = obj.iMicEnabled;
                        int num4 = (x ? 1 : 0) - (y ? 1 : 0);
                        if (num4 < 0)
                        {
                            return num4;
                        }
                        else
                        {
                            if (num4 > 0)
                            {
                                return num4;
                            }
                            genericComparer = LanguagePrimitives.GenericComparer;
                            x = this.uMicEnabled;
                            y = obj.uMicEnabled;
                            // The last field's difference is returned as is, including 0 when
                            // every field matched.
                            return (x ? 1 : 0) - (y ? 1 : 0);
                        }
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
            if (obj != null)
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
    /// The explicit cast throws InvalidCastException for an object of another type. A null argument
    /// casts to null, and the typed overload then returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((NonMultiCastHootStatePreconditions)obj);
    }

    /// <summary>
    /// Applies the same field order and flag arithmetic as the typed CompareTo. The comp argument
    /// is not passed to any of the field comparisons here.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        NonMultiCastHootStatePreconditions nonMultiCastHootStatePreconditions = (NonMultiCastHootStatePreconditions)obj;
        if (this != null)
        {
            // Re-casting obj only tests it for null; the same reference is already held in
            // nonMultiCastHootStatePreconditions.
            if ((NonMultiCastHootStatePreconditions)obj != null)
            {
                int num;
                HootState state = this.previousState;
                HootState obj2 = nonMultiCastHootStatePreconditions.previousState;
                num = ((System.IComparable)state).CompareTo((object)obj2);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2;
                    bool x = this.sessionsActive;
                    bool y = nonMultiCastHootStatePreconditions.sessionsActive;
                    num2 = (x ? 1 : 0) - (y ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else
                    {
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        x = this.iMicEnabled;
                        y = nonMultiCastHootStatePreconditions.iMicEnabled;
                        int num3 = (x ? 1 : 0) - (y ? 1 : 0);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        else
                        {
                            if (num3 > 0)
                            {
                                return num3;
                            }
                            x = this.uMicEnabled;
                            y = nonMultiCastHootStatePreconditions.uMicEnabled;
                            return (x ? 1 : 0) - (y ? 1 : 0);
                        }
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
            if ((NonMultiCastHootStatePreconditions)obj != null)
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
    /// Folds the fields in reverse declaration order (uMic, iMic, sessions, then previousState)
    /// using num = C + (field + (num &lt;&lt; 6) + (num &gt;&gt; 2)) with one constant C. Example:
    /// starting at 0 with uMic true, the first step gives -1640531527 + (1 + 0 + 0) = -1640531526,
    /// and that becomes the seed for iMic. It covers the same four fields as Equals, so equal
    /// instances hash equally.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            num = -1640531527 + ((this.uMicEnabled ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((this.iMicEnabled ? 1 : 0) + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((this.sessionsActive ? 1 : 0) + ((num << 6) + (num >> 2)));
            // HootState contributes through its own GetHashCode, which must agree with
            // HootState.Equals for this hash to stay consistent with Equals.
            num = -1640531527 + (((object)this.previousState).GetHashCode() + ((num << 6) + (num >> 2)));
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Routes through the comparer overload so that both hash entry points produce the same number.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Field-by-field equality that stops at the first mismatch: previousState, then the three
    /// flags. A null obj gives false.
    /// </summary>
    public bool Equals(NonMultiCastHootStatePreconditions? obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                HootState state = this.previousState;
                HootState obj2 = obj.previousState;
                if (((object)state).Equals((object)obj2))
                {
                    if (this.sessionsActive == obj.sessionsActive)
                    {
                        if (this.iMicEnabled == obj.iMicEnabled)
                        {
                            return this.uMicEnabled == obj.uMicEnabled;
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
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Unlike CompareTo(object), an argument of another type or null yields false instead of
    /// throwing.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        NonMultiCastHootStatePreconditions? nonMultiCastHootStatePreconditions = obj as NonMultiCastHootStatePreconditions;
        if (nonMultiCastHootStatePreconditions != null)
        {
            return this.Equals(nonMultiCastHootStatePreconditions, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same checks as the comparer overload; previousState is compared through HootState.Equals.
    /// </summary>
    public bool Equals(NonMultiCastHootStatePreconditions? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (this.previousState.Equals(obj.previousState))
                {
                    if (this.sessionsActive == obj.sessionsActive)
                    {
                        if (this.iMicEnabled == obj.iMicEnabled)
                        {
                            return this.uMicEnabled == obj.uMicEnabled;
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
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Casting with "as" means any non-matching type is simply unequal.
    /// </summary>
    public sealed override bool Equals(object? obj)
    {
        NonMultiCastHootStatePreconditions? nonMultiCastHootStatePreconditions = obj as NonMultiCastHootStatePreconditions;
        if (nonMultiCastHootStatePreconditions != null)
        {
            return this.Equals(nonMultiCastHootStatePreconditions);
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// Output of GetState: the next state, the actions to run in array order, optional type/event
/// string pairs and the row id of the branch that produced it.
/// </summary>
[Serializable]
public sealed class NonMultiCastHootStateChange : IEquatable<NonMultiCastHootStateChange>, IStructuralEquatable,
                                             IComparable<NonMultiCastHootStateChange>, IComparable, IStructuralComparable
{
    internal readonly HootState stateValue;
    /// <summary>
    /// The constructor stores the caller's array and the Actions property returns that same array.
    /// Changing its contents afterwards changes this instance's equality, hash and ordering.
    /// </summary>
    internal readonly NonMultiCastHootTransitionAction[] transitionActions;
    /// <summary>
    /// First type/event pair; both strings are null when GetState attaches no pair.
    /// </summary>
    internal readonly string? crType1Value;
    internal readonly string? crEvent1Value;
    /// <summary>
    /// Second pair. In GetState it is non-null only for the Offline-to-UBusy result (row 3), which
    /// carries two pairs.
    /// </summary>
    internal readonly string? crType2Value;
    internal readonly string? crEvent2Value;
    /// <summary>
    /// Identifies which GetState branch built this change. Invalid fallbacks carry 0, and every
    /// other branch uses its own number.
    /// </summary>
    internal readonly int rowIdValue;

    public HootState State
    {
        [DebuggerNonUserCode]
        get
        {
            return this.stateValue;
        }
    }

    /// <summary>
    /// Hands out the internal array itself rather than a copy.
    /// </summary>
    public NonMultiCastHootTransitionAction[] Actions
    {
        [DebuggerNonUserCode]
        get
        {
            return this.transitionActions;
        }
    }

    public string? CrType1
    {
        [DebuggerNonUserCode]
        get
        {
            return this.crType1Value;
        }
    }

    public string? CrEvent1
    {
        [DebuggerNonUserCode]
        get
        {
            return this.crEvent1Value;
        }
    }

    public string? CrType2
    {
        [DebuggerNonUserCode]
        get
        {
            return this.crType2Value;
        }
    }

    public string? CrEvent2
    {
        [DebuggerNonUserCode]
        get
        {
            return this.crEvent2Value;
        }
    }

    public int RowId
    {
        [DebuggerNonUserCode]
        get
        {
            return this.rowIdValue;
        }
    }

    /// <summary>
    /// Stores every argument as passed, with no checks. A null actions array is accepted here, and
    /// GetState passes Array.Empty when there is nothing to do.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(NonMultiCastHootStateChange))]
    public NonMultiCastHootStateChange(HootState state, NonMultiCastHootTransitionAction[] actions, string? crType1, string? crEvent1, string? crType2, string? crEvent2, int rowId)
    {
        this.stateValue = state;
        this.transitionActions = actions;
        this.crType1Value = crType1;
        this.crEvent1Value = crEvent1;
        this.crType2Value = crType2;
        this.crEvent2Value = crEvent2;
        this.rowIdValue = rowId;
    }

    /// <summary>
    /// Renders all seven fields, including the action array's elements, with the "%+A" format.
    /// </summary>
    public override string ToString()
    {
        return ((FSharpFunc<NonMultiCastHootStateChange, string>)ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<NonMultiCastHootStateChange, string>, Unit, string, string>)(new PrintfFormat<FSharpFunc<NonMultiCastHootStateChange, string>, Unit, string, string, NonMultiCastHootStateChange>("%+A")))).Invoke(this);
    }

    /// <summary>
    /// Orders by stateValue first, then by the action arrays using FSharp.Core's generic
    /// comparison. Any remaining tie is settled by
    /// PreconditionComparison.HootStateChangeComparers.CompareHootStateChangeGeneric with a null
    /// third argument. The string pairs and rowId are not compared directly in this method.
    /// </summary>
    public int CompareTo(NonMultiCastHootStateChange? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                int num;
                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                HootState state = this.stateValue;
                HootState obj2 = obj.stateValue;
                num = ((System.IComparable)state).CompareTo((object)obj2);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2;
                    // Arrays are compared by their contents through
                    // LanguagePrimitives.GenericComparer, not by reference.
                    num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<NonMultiCastHootTransitionAction[]>(LanguagePrimitives.GenericComparer, this.transitionActions, obj.transitionActions);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else
                    {
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        // Reached only when the states and the action arrays both compare equal.
                        return global::PreconditionComparison.HootStateChangeComparers.CompareHootStateChangeGeneric(this, obj, null);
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
            if (obj != null)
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
    /// Throws InvalidCastException for non-matching types; a null argument sorts below this
    /// instance, so the method returns 1.
    /// </summary>
    public int CompareTo(object obj)
    {
        return this.CompareTo((NonMultiCastHootStateChange)obj);
    }

    /// <summary>
    /// Follows the same first two steps as the typed CompareTo, but passes comp into the array
    /// comparison. It then finishes with CompareHootStateChange rather than the Generic variant.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
        NonMultiCastHootStateChange nonMultiCastHootStateChange = (NonMultiCastHootStateChange)obj;
        if (this != null)
        {
            if ((NonMultiCastHootStateChange)obj != null)
            {
                int num;
                HootState state = this.stateValue;
                HootState obj2 = nonMultiCastHootStateChange.stateValue;
                num = ((System.IComparable)state).CompareTo((object)obj2);
                if (num < 0)
                {
                    return num;
                }
                else
                {
                    if (num > 0)
                    {
                        return num;
                    }
                    int num2;
                    num2 = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<NonMultiCastHootTransitionAction[]>(comp, this.transitionActions, nonMultiCastHootStateChange.transitionActions);
                    if (num2 < 0)
                    {
                        return num2;
                    }
                    else
                    {
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        return global::PreconditionComparison.HootStateChangeComparers.CompareHootStateChange(this, nonMultiCastHootStateChange, null);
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
            if ((NonMultiCastHootStateChange)obj != null)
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
    /// Folds in reverse field order: rowId, crEvent2, crType2, crEvent1, crType1, the action array
    /// and finally the state. Each step uses the same shift-and-add mix as the preconditions hash.
    /// A null string contributes 0, so a null string and a string whose hash is 0 mix the same way.
    /// </summary>
    public int GetHashCode(IEqualityComparer comp)
    {
        if (this != null)
        {
            int num = 0;
            // Starting from 0, rowId 8 gives -1640531527 + 8 = -1640531519, which seeds the
            // crEvent2 step.
            num = -1640531527 + (this.rowIdValue + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string? str = this.crEvent2Value;
            int num3;
            if (str == null)
            {
                num3 = 0;
            }
            else
            {
                num3 = str.GetHashCode();
            }
            num = num2 + (num3 + ((num << 6) + (num >> 2)));
            num2 = -1640531527;
            str = this.crType2Value;
            int num4;
            if (str == null)
            {
                num4 = 0;
            }
            else
            {
                num4 = str.GetHashCode();
            }
            num = num2 + (num4 + ((num << 6) + (num >> 2)));
            num2 = -1640531527;
            str = this.crEvent1Value;
            int num5;
            if (str == null)
            {
                num5 = 0;
            }
            else
            {
                num5 = str.GetHashCode();
            }
            num = num2 + (num5 + ((num << 6) + (num >> 2)));
            num2 = -1640531527;
            str = this.crType1Value;
            int num6;
            if (str == null)
            {
                num6 = 0;
            }
            else
            {
                num6 = str.GetHashCode();
            }
            num = num2 + (num6 + ((num << 6) + (num >> 2)));
            // Only this step uses comp, to hash the array's contents element by element.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<NonMultiCastHootTransitionAction[]>(comp, this.transitionActions) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (((object)this.stateValue).GetHashCode() + ((num << 6) + (num >> 2)));
            return num;
        }
        return 0;
    }

    /// <summary>
    /// Delegates with FSharp.Core's generic equality comparer, so the array contributes by content
    /// here as well.
    /// </summary>
    public sealed override int GetHashCode()
    {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// Checks the state, then array contents via comp, then the four strings, then rowId, and stops
    /// at the first mismatch. string.Equals compares ordinally and treats two nulls as equal. Two
    /// changes that differ only in rowId are therefore unequal.
    /// </summary>
    public bool Equals(NonMultiCastHootStateChange? obj, IEqualityComparer comp)
    {
        if (this != null)
        {
            if (obj != null)
            {
                HootState state = this.stateValue;
                HootState obj2 = obj.stateValue;
                if (((object)state).Equals((object)obj2))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<NonMultiCastHootTransitionAction[]>(comp, this.transitionActions, obj.transitionActions))
                    {
                        if (string.Equals(this.crType1Value, obj.crType1Value))
                        {
                            if (string.Equals(this.crEvent1Value, obj.crEvent1Value))
                            {
                                if (string.Equals(this.crType2Value, obj.crType2Value))
                                {
                                    if (string.Equals(this.crEvent2Value, obj.crEvent2Value))
                                    {
                                        return this.rowIdValue == obj.rowIdValue;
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
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Any obj that is null or of another type returns false rather than throwing.
    /// </summary>
    public bool Equals(object? obj, IEqualityComparer comp)
    {
        NonMultiCastHootStateChange? nonMultiCastHootStateChange = obj as NonMultiCastHootStateChange;
        if (nonMultiCastHootStateChange != null)
        {
            return this.Equals(nonMultiCastHootStateChange, comp);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Same order of checks as the comparer overload. The action arrays are compared element-wise
    /// through FSharp.Core's generic equality, so two distinct arrays with the same actions in the
    /// same order are equal.
    /// </summary>
    public bool Equals(NonMultiCastHootStateChange? obj)
    {
        if (this != null)
        {
            if (obj != null)
            {
                if (((object)this.stateValue).Equals((object)obj.stateValue))
                {
                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<NonMultiCastHootTransitionAction[]>(this.transitionActions, obj.transitionActions))
                    {
                        if (string.Equals(this.crType1Value, obj.crType1Value))
                        {
                            if (string.Equals(this.crEvent1Value, obj.crEvent1Value))
                            {
                                if (string.Equals(this.crType2Value, obj.crType2Value))
                                {
                                    if (string.Equals(this.crEvent2Value, obj.crEvent2Value))
                                    {
                                        return this.rowIdValue == obj.rowIdValue;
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
                return false;
            }
        }
        else
        {
            return obj == null;
        }
    }

    /// <summary>
    /// Uses "as", so a null or foreign type returns false.
    /// </summary>
    public sealed override bool Equals(object? obj)
    {
        NonMultiCastHootStateChange? nonMultiCastHootStateChange = obj as NonMultiCastHootStateChange;
        if (nonMultiCastHootStateChange != null)
        {
            return this.Equals(nonMultiCastHootStateChange);
        }
        else
        {
            return false;
        }
    }
}

/// Service to compute the state change based on currnet status and events
[Serializable]
public class NonMultiCastHootStateMachine
{
    /// <summary>
    /// Reads previousState.Tag and the three flags of state, so a null argument throws
    /// NullReferenceException. In every handled state, sessionsActive is tested first, so lost
    /// sessions always lead to Offline whatever the mic flags are. After that, the pair (iMic,
    /// uMic) picks the branch. Combinations not handled leave the switch through break and reach
    /// the Invalid result at the end.
    /// </summary>
    public static NonMultiCastHootStateChange GetState(NonMultiCastHootStatePreconditions state)
    {
        switch (state.previousState.Tag)
        {
            // From Active, when sessions are still active: iMic only leads to IBusy (row 6), uMic
            // only to UBusy (row 7), and neither keeps Active (row 9) with no actions and no
            // strings. Both mics set takes the break and yields Invalid.
            case HootState.Tags.Active:
                if (!state.sessionsActive)
                {
                    // Row 8 is the only result that pairs "CallStop" with "AutoDisconnectMic"; it
                    // runs just GenerateTimeStamp1.
                    return new NonMultiCastHootStateChange(HootState.Offline, new NonMultiCastHootTransitionAction[]
                    {
                        NonMultiCastHootTransitionAction.GenerateTimeStamp1
                    }, "CallStop", "AutoDisconnectMic", null, null, 8);
                }
                if (state.iMicEnabled)
                {
                    if (!state.uMicEnabled)
                    {
                        // Leaving Active for a busy state runs GenerateTimeStamp1 and then
                        // RegenerateUniqueCallId, in that array order.
                        return new NonMultiCastHootStateChange(HootState.IBusy, new NonMultiCastHootTransitionAction[]
                        {
                            NonMultiCastHootTransitionAction.GenerateTimeStamp1,
                            NonMultiCastHootTransitionAction.RegenerateUniqueCallId
                        }, "ptt", "1", null, null, 6);
                    }
                    break;
                }
                if (!state.uMicEnabled)
                {
                    return new NonMultiCastHootStateChange(HootState.Active, Array.Empty<NonMultiCastHootTransitionAction>(), null, null, null, null, 9);
                }
                return new NonMultiCastHootStateChange(HootState.UBusy, new NonMultiCastHootTransitionAction[]
                {
                    NonMultiCastHootTransitionAction.GenerateTimeStamp1,
                    NonMultiCastHootTransitionAction.RegenerateUniqueCallId
                }, "ptt", "2", null, null, 7);
            // From AllBusy with sessions active: iMic only leads to IBusy (row 21), both mics stay
            // AllBusy (row 23) and uMic only leads to UBusy (row 22). Neither mic takes the break
            // and yields Invalid. None of these mic-driven results carry actions.
            case HootState.Tags.AllBusy:
                if (!state.sessionsActive)
                {
                    // Row 24 lists AutoDrop before GenerateTimeStamp1; callers run actions in
                    // array order, so swapping them changes the sequence performed.
                    return new NonMultiCastHootStateChange(HootState.Offline, new NonMultiCastHootTransitionAction[]
                    {
                        NonMultiCastHootTransitionAction.AutoDrop,
                        NonMultiCastHootTransitionAction.GenerateTimeStamp1
                    }, "ptt", "0", null, null, 24);
                }
                if (state.iMicEnabled)
                {
                    if (!state.uMicEnabled)
                    {
                        return new NonMultiCastHootStateChange(HootState.IBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "1", null, null, 21);
                    }
                    return new NonMultiCastHootStateChange(HootState.AllBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "3", null, null, 23);
                }
                if (!state.uMicEnabled)
                {
                    break;
                }
                return new NonMultiCastHootStateChange(HootState.UBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "2", null, null, 22);
            // From IBusy with sessions active: iMic only stays IBusy (row 12), both lead to
            // AllBusy (row 13) and neither returns to Active (row 11) with "ptt"/"0". uMic only
            // takes the break and yields Invalid.
            case HootState.Tags.IBusy:
                if (!state.sessionsActive)
                {
                    // Unlike the AllBusy offline result, row 14 runs AutoDrop alone, with no
                    // timestamp action.
                    return new NonMultiCastHootStateChange(HootState.Offline, new NonMultiCastHootTransitionAction[]
                    {
                        NonMultiCastHootTransitionAction.AutoDrop
                    }, "ptt", "0", null, null, 14);
                }
                if (state.iMicEnabled)
                {
                    if (!state.uMicEnabled)
                    {
                        return new NonMultiCastHootStateChange(HootState.IBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "1", null, null, 12);
                    }
                    return new NonMultiCastHootStateChange(HootState.AllBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "3", null, null, 13);
                }
                if (!state.uMicEnabled)
                {
                    return new NonMultiCastHootStateChange(HootState.Active, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "0", null, null, 11);
                }
                break;
            // From Offline: no sessions stays Offline (row 4) with nothing attached. With sessions
            // active, any iMic-set combination takes the break and yields Invalid, whatever uMic
            // is.
            case HootState.Tags.Offline:
                if (!state.sessionsActive)
                {
                    return new NonMultiCastHootStateChange(HootState.Offline, Array.Empty<NonMultiCastHootTransitionAction>(), null, null, null, null, 4);
                }
                if (state.iMicEnabled)
                {
                    break;
                }
                if (state.uMicEnabled)
                {
                    // Row 3 is the only result filling both string pairs, "CallStart"/"NA" then
                    // "ptt"/"2", and the only one running both GenerateTimeStamp1 and
                    // GenerateTimeStamp2.
                    return new NonMultiCastHootStateChange(HootState.UBusy, new NonMultiCastHootTransitionAction[]
                    {
                        NonMultiCastHootTransitionAction.GenerateTimeStamp1,
                        NonMultiCastHootTransitionAction.GenerateTimeStamp2
                    }, "CallStart", "NA", "ptt", "2", 3);
                }
                // Sessions active with neither mic set leads to Active (row 2) with the
                // "CallStart"/"NA" pair and a single timestamp action.
                return new NonMultiCastHootStateChange(HootState.Active, new NonMultiCastHootTransitionAction[]
                {
                    NonMultiCastHootTransitionAction.GenerateTimeStamp1
                }, "CallStart", "NA", null, null, 2);
            // From UBusy with sessions active: both mics lead to AllBusy (row 18), neither returns
            // to Active (row 16) and uMic only stays UBusy (row 17). iMic only takes the break and
            // yields Invalid.
            case HootState.Tags.UBusy:
                if (!state.sessionsActive)
                {
                    return new NonMultiCastHootStateChange(HootState.Offline, new NonMultiCastHootTransitionAction[]
                    {
                        NonMultiCastHootTransitionAction.GenerateTimeStamp1
                    }, "ptt", "0", null, null, 19);
                }
                if (state.iMicEnabled)
                {
                    if (!state.uMicEnabled)
                    {
                        break;
                    }
                    return new NonMultiCastHootStateChange(HootState.AllBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "3", null, null, 18);
                }
                if (!state.uMicEnabled)
                {
                    return new NonMultiCastHootStateChange(HootState.Active, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "0", null, null, 16);
                }
                return new NonMultiCastHootStateChange(HootState.UBusy, Array.Empty<NonMultiCastHootTransitionAction>(), "ptt", "2", null, null, 17);
            // Any other tag, including Invalid itself, has no transitions and falls to the
            // fallback below.
            default:
                break;
        }
        // Shared exit for every unhandled combination. For example, previous UBusy with sessions
        // true, iMic true and uMic false breaks out of the switch and returns Invalid with no
        // actions, null strings and row id 0.
        return new NonMultiCastHootStateChange(HootState.Invalid, Array.Empty<NonMultiCastHootTransitionAction>(), null, null, null, null, 0);
    }
}
