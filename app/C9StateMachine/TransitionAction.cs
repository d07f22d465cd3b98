/*
 * Defines TransitionAction, a closed set of 23 argument-free cases, each backed by one shared
 * instance and identified only by an integer tag from 0 to 22. Callers get a case through its
 * static property, test it with the matching Is property or read Tag, and compare, sort or hash
 * cases. Every comparison, equality and hash operation goes through the tag alone. Declaration
 * order therefore fixes both the tag numbers and the sort order. Text for ToString and the
 * debugger comes from F# structured formatting.
 */
namespace C9StateMachine {

    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// The SumType compilation mapping lets F# reflection and printing treat this class as a union.
    /// Each union-case attribute on a getter links a case name to its tag number. The class is
    /// sealed and holds no state but the tag, so two instances with the same tag behave identically
    /// in every member here.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), DebuggerDisplay("{__DebugDisplay(),nq}"), CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class TransitionAction : IEquatable<TransitionAction>, IComparable<TransitionAction>, IComparable, IStructuralEquatable, IStructuralComparable {
        /// <summary>
        /// Holds the case number, 0 to 22. Tag, all Is properties, CompareTo, Equals and
        /// GetHashCode read this field and nothing else.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Each case has exactly one instance, built during static initialization with its tag. The
        /// static properties hand out these instances rather than allocating new ones.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_AdhocDispose = new TransitionAction(0);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_AdHocPtt = new TransitionAction(1);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArConnectInit = new TransitionAction(2);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArPttAllBusy = new TransitionAction(3);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArPttIBusy = new TransitionAction(4);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArPttUBusy = new TransitionAction(5);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArStartAccept = new TransitionAction(6);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArStartConnectInit = new TransitionAction(7);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArStartInit = new TransitionAction(8);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArStopAuto = new TransitionAction(9);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ArStopUser = new TransitionAction(10);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_DropCall = new TransitionAction(11);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_GatewayRelease = new TransitionAction(12);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_GatewayUnavailable = new TransitionAction(13);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_HsEnd = new TransitionAction(14);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_HsMissed = new TransitionAction(15);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_HsStart = new TransitionAction(16);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_HsUpdate = new TransitionAction(17);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_Invalid = new TransitionAction(18);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_PlayRing = new TransitionAction(19);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_ReceiveCall = new TransitionAction(20);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_StopRing = new TransitionAction(21);

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly TransitionAction _unique_StopRung = new TransitionAction(22);

        /// <summary>
        /// DynamicDependency keeps the listed fields, nested types and properties of this type from
        /// being trimmed. Reflection-based code, such as the %A printing used by ToString, can then
        /// still find them.
        /// </summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
            DynamicallyAccessedMemberTypes.NonPublicProperties | DynamicallyAccessedMemberTypes.PublicFields |
            DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties,
            typeof(TransitionAction))]
        [DebuggerNonUserCode]
        internal TransitionAction(int _tag) {
            // The value is stored without any range check. An instance made with a tag outside 0
            // to 22 would make every Is property false, but it would still compare and hash by
            // that number.
            this._tag = _tag;
        }

        /// <summary>
        /// All case properties work like this one: the getter returns the cached instance for its
        /// tag. Repeated reads therefore give the same reference, here the one holding tag 0.
        /// </summary>
        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction AdhocDispose {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            [DebuggerNonUserCode]
            get {
                return _unique_AdhocDispose;
            }
        }

        /// <summary>
        /// Each Is property tests Tag against a fixed number. The test works whether or not the
        /// instance came from the cached field, because it never checks the reference.
        /// </summary>
        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAdhocDispose => Tag == 0;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction AdHocPtt {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            get {
                return _unique_AdHocPtt;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAdHocPtt => Tag == 1;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArConnectInit {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArConnectInit;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArConnectInit => Tag == 2;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArPttAllBusy {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArPttAllBusy;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArPttAllBusy => Tag == 3;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArPttIBusy {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArPttIBusy;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArPttIBusy => Tag == 4;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArPttUBusy {
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArPttUBusy;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArPttUBusy => Tag == 5;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArStartAccept {
            [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArStartAccept;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArStartAccept => Tag == 6;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArStartConnectInit {
            [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArStartConnectInit;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArStartConnectInit => Tag == 7;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArStartInit {
            [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArStartInit;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArStartInit => Tag == 8;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArStopAuto {
            [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArStopAuto;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArStopAuto => Tag == 9;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ArStopUser {
            [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
            [DebuggerNonUserCode]
            get {
                return _unique_ArStopUser;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsArStopUser => Tag == 10;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction DropCall {
            [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
            [DebuggerNonUserCode]
            get {
                return _unique_DropCall;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsDropCall => Tag == 11;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction GatewayRelease {
            [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
            [DebuggerNonUserCode]
            get {
                return _unique_GatewayRelease;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsGatewayRelease => Tag == 12;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction GatewayUnavailable {
            [CompilationMapping(SourceConstructFlags.UnionCase, 13)]
            [DebuggerNonUserCode]
            get {
                return _unique_GatewayUnavailable;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsGatewayUnavailable => Tag == 13;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction HsEnd {
            [CompilationMapping(SourceConstructFlags.UnionCase, 14)]
            [DebuggerNonUserCode]
            get {
                return _unique_HsEnd;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsHsEnd => Tag == 14;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction HsMissed {
            [CompilationMapping(SourceConstructFlags.UnionCase, 15)]
            [DebuggerNonUserCode]
            get {
                return _unique_HsMissed;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsHsMissed => Tag == 15;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction HsStart {
            [CompilationMapping(SourceConstructFlags.UnionCase, 16)]
            [DebuggerNonUserCode]
            get {
                return _unique_HsStart;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsHsStart => Tag == 16;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction HsUpdate {
            [CompilationMapping(SourceConstructFlags.UnionCase, 17)]
            [DebuggerNonUserCode]
            get {
                return _unique_HsUpdate;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsHsUpdate => Tag == 17;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction Invalid {
            [CompilationMapping(SourceConstructFlags.UnionCase, 18)]
            [DebuggerNonUserCode]
            get {
                return _unique_Invalid;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsInvalid => Tag == 18;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction PlayRing {
            [CompilationMapping(SourceConstructFlags.UnionCase, 19)]
            [DebuggerNonUserCode]
            get {
                return _unique_PlayRing;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsPlayRing => Tag == 19;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction ReceiveCall {
            [CompilationMapping(SourceConstructFlags.UnionCase, 20)]
            [DebuggerNonUserCode]
            get {
                return _unique_ReceiveCall;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsReceiveCall => Tag == 20;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction StopRing {
            [CompilationMapping(SourceConstructFlags.UnionCase, 21)]
            [DebuggerNonUserCode]
            get {
                return _unique_StopRing;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsStopRing => Tag == 21;

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static TransitionAction StopRung {
            [CompilationMapping(SourceConstructFlags.UnionCase, 22)]
            [DebuggerNonUserCode]
            get {
                return _unique_StopRung;
            }
        }

        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsStopRung => Tag == 22;

        /// <summary>
        /// Exposes the raw case number for callers that switch on it. The value must stay in step
        /// with the union-case numbers on the getters above.
        /// </summary>
        [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag {
            [DebuggerNonUserCode]
            get {
                return _tag;
            }
        }

        /// <summary>
        /// The DebuggerDisplay attribute on the class calls this method. The %+0.8A format applies
        /// F# structured printing, which yields the case name.
        /// </summary>
        [SpecialName, DebuggerNonUserCode]
        internal object __DebugDisplay() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TransitionAction, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Uses F# %A structured formatting, which prints the case name, for example "DropCall" for
        /// tag 11. The result does not show the number.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<TransitionAction, string>, Unit, string, string, TransitionAction>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders cases by tag. A null argument sorts before any instance, so a non-null receiver
        /// compared with null returns 1.
        /// </summary>
        public int CompareTo(TransitionAction obj) {
            if (this == null) {
                if (obj != null) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
            else if (obj == null) {
                return 1;
            }
            else {
                // Both tags are read directly from the fields. The instances need not be the
                // cached singletons for the comparison to hold.
                int tag = _tag;
                int tag2 = obj._tag;
                if (tag == tag2) {
                    return 0;
                }
                else {
                    // The result is the signed difference, not just -1 or 1. HsStart (16) against
                    // AdhocDispose (0) returns 16. Tags run 0 to 22, so the result stays within
                    // -22 to 22 and cannot overflow.
                    return tag - tag2;
                }
            }
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException for any other type. A null argument casts
        /// to null, so the typed overload returns 1.
        /// </summary>
        public int CompareTo(object obj) {
            return CompareTo((TransitionAction)obj);
        }

        /// <summary>
        /// This is the structural comparison entry point. The comparer argument is never used,
        /// since a bare tag has no nested values to compare. It casts like the non-generic overload
        /// above and returns the same tag difference.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            TransitionAction transitionAction = (TransitionAction)obj;
            if (this == null) {
                if (transitionAction != null) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
            else if (transitionAction == null) {
                return 1;
            }
            else {
                int tag = _tag;
                int tag2 = transitionAction._tag;
                if (tag == tag2) {
                    return 0;
                }
                else {
                    return tag - tag2;
                }
            }
        }

        /// <summary>
        /// The hash is the tag itself, so HsEnd hashes to 14 and each case gets a distinct hash.
        /// The comparer argument is ignored. This matches Equals, which also looks only at the tag.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            if (this == null) {
                return 0;
            }
            else {
                return _tag;
            }
        }

        /// <summary>
        /// Routes through the structural overload with F#'s generic equality comparer. That
        /// comparer is ignored anyway, so the result is just _tag.
        /// </summary>
        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality: the comparer is ignored and two non-null instances are equal
        /// exactly when their tags match. A non-null receiver compared with null gives false.
        /// </summary>
        public bool Equals(TransitionAction obj, IEqualityComparer comp) {
            if (this == null) {
                if (obj != null) {
                    return false;
                }
                else {
                    return true;
                }
            }
            else if (obj == null) {
                return false;
            }
            else {
                int tag = _tag;
                int tag2 = obj._tag;
                return tag == tag2;
            }
        }

        /// <summary>
        /// Uses an 'as' cast rather than a hard cast. An argument of any other type, or null,
        /// yields false instead of throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp) {
            TransitionAction transitionAction = this;
            // The conversion happens before the tag check, so a null argument takes the else
            // branch and returns false.
            TransitionAction transitionAction2 = obj as TransitionAction;
            if (transitionAction2 != null) {
                return transitionAction.Equals(transitionAction2, comp);
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Typed equality by tag alone, matching GetHashCode so that cases work as dictionary and
        /// set keys. Two separately constructed instances with equal tags are equal even though
        /// they are different references.
        /// </summary>
        public bool Equals(TransitionAction obj) {
            if (this == null) {
                if (obj != null) {
                    return false;
                }
                else {
                    return true;
                }
            }
            else if (obj == null) {
                return false;
            }
            else {
                int tag = _tag;
                int tag2 = obj._tag;
                return tag == tag2;
            }
        }

        /// <summary>
        /// Overrides object equality with the same tag rule as the typed overload. Hash-based
        /// collections and Object.Equals therefore agree with IEquatable. Non-TransitionAction
        /// arguments and null return false.
        /// </summary>
        public sealed override bool Equals(object obj) {
            // The 'as' conversion fails for any other type, or for null, sending both to the false
            // branch.
            TransitionAction transitionAction = obj as TransitionAction;
            if (transitionAction != null) {
                // Delegates to the typed overload, so all three Equals entry points share a single
                // tag comparison.
                return Equals(transitionAction);
            }
            else {
                return false;
            }
        }
    }
}
