 /*
  * Represents a connection state as one of 22 fixed cases, each held as a single shared instance
  * and identified only by an integer tag from 0 to 21. Callers get a case through its static
  * property and test it with the matching Is property, Tag, or the Tags constants. Outside this
  * assembly no new values can be built, because the constructor is internal. The nine
  * IConnectionState flags fold the cases into coarser groups by checking the tag, and equality,
  * ordering and hashing all reduce to comparing or returning that same tag. Text for ToString and
  * the debugger comes from FSharp.Core's %A formatting.
  */
 using System;
 using System.Collections.Generic;
 using System.Diagnostics.CodeAnalysis;
 
 using Microsoft.FSharp.Core;
 
 namespace C9StateMachine
 {
   using Microsoft.FSharp.Collections;
   using Microsoft.FSharp.Core;
   using Microsoft.FSharp.Core.CompilerServices;
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Diagnostics;
   using System.Runtime.InteropServices;
 
   /// <summary>
   /// DebuggerDisplay calls __DebugDisplay, and the nq specifier shows its string without
   /// surrounding quotes. CompilationMapping with SumType marks the class as a union for
   /// FSharp.Core reflection and printing, which read the case mappings on the properties below.
   /// </summary>
   [Serializable]
   [StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = CharSet.Auto)]
   [DebuggerDisplay("{__DebugDisplay(),nq}")]
   [CompilationMapping(SourceConstructFlags.SumType)]
   public sealed class CdtState : global::System.IEquatable<CdtState>, global::System.Collections.IStructuralEquatable, global::System.IComparable<CdtState>, global::System.IComparable, global::System.Collections.IStructuralComparable, global::C9StateMachine.IConnectionState
   {
     /// <summary>
     /// Holds the case number, 0 to 21, fixed at construction. Every Is property, interface flag,
     /// comparison, hash and equality check reads only this value, so it is the whole identity of a
     /// state.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal readonly int _tag;
 
     /// <summary>
     /// Each case has one preallocated instance, created when the type initializes, and the static
     /// properties hand out these same objects. States taken from the properties are therefore the
     /// same object for the same case. The int passed here must match the case's UnionCase number
     /// and its Tags constant.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_Active = new CdtState(0);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_AllBusy = new CdtState(1);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_AllHeld = new CdtState(2);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_AllHold = new CdtState(3);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_GRing = new CdtState(4);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_IBusy = new CdtState(5);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_IConferenceHold = new CdtState(6);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_Idle = new CdtState(7);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_IHold = new CdtState(8);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_Initiated = new CdtState(9);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_Invalid = new CdtState(10);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_IRing = new CdtState(11);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_ITransferHold = new CdtState(12);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_Offline = new CdtState(13);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_PeerInitiated = new CdtState(14);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_PeerPreRing = new CdtState(15);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_PeerRing = new CdtState(16);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_PreRing = new CdtState(17);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_UBusy = new CdtState(18);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_UConferenceHold = new CdtState(19);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_URing = new CdtState(20);
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     internal static readonly CdtState _unique_UTransferHold = new CdtState(21);
 
     /// <summary>
     /// Stores the case number without any range check, so a tag outside 0 to 21 would match no Is
     /// property and no Tags constant. DynamicDependency keeps this type's fields, properties and
     /// nested types when the app is trimmed, because reflection over the type, as in %A printing,
     /// needs them.
     /// </summary>
     [global::System.Diagnostics.CodeAnalysis.DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::C9StateMachine.CdtState))]
     [DebuggerNonUserCode]
     internal CdtState(int _tag)
     {
       // The field is readonly, so a state never changes case after it is created.
       this._tag = _tag;
     }
 
     /// <summary>
     /// Each case property returns its shared instance. Its CompilationMapping number ties the
     /// property to that case's tag, which is 0 for Active.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState Active
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_Active;
       }
     }
 
     /// <summary>
     /// Each Is property compares Tag with a literal that must equal the case's Tags constant, here
     /// 0. Exactly one Is property is true for any instance built with a tag in range.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsActive
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 0;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState AllBusy
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_AllBusy;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsAllBusy
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 1;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState AllHeld
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_AllHeld;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsAllHeld
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 2;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState AllHold
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_AllHold;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsAllHold
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 3;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState GRing
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_GRing;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsGRing
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 4;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState IBusy
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_IBusy;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsIBusy
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 5;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState IConferenceHold
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_IConferenceHold;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsIConferenceHold
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 6;
       }
     }
 
     /// <summary>
     /// Idle has tag 7. IsIdle is true only for this case, but the interface flag
     /// IsConnectionStateIdle is also true for Active.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState Idle
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 7)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_Idle;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsIdle
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 7;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState IHold
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 8)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_IHold;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsIHold
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 8;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState Initiated
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 9)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_Initiated;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsInitiated
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 9;
       }
     }
 
     /// <summary>
     /// Invalid is an ordinary case with tag 10. No member here treats it specially, and all nine
     /// interface flags report false for it.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState Invalid
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 10)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_Invalid;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsInvalid
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 10;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState IRing
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 11)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_IRing;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsIRing
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 11;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState ITransferHold
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 12)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_ITransferHold;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsITransferHold
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 12;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState Offline
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 13)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_Offline;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsOffline
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 13;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState PeerInitiated
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 14)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_PeerInitiated;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsPeerInitiated
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 14;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState PeerPreRing
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 15)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_PeerPreRing;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsPeerPreRing
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 15;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState PeerRing
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 16)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_PeerRing;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsPeerRing
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 16;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState PreRing
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 17)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_PreRing;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsPreRing
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 17;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState UBusy
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 18)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_UBusy;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsUBusy
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 18;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState UConferenceHold
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 19)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_UConferenceHold;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsUConferenceHold
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 19;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState URing
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 20)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_URing;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsURing
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 20;
       }
     }
 
     /// <summary>
     /// UTransferHold has the highest tag, 21, which sets the upper end of the range that CompareTo
     /// and GetHashCode work over.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public static CdtState UTransferHold
     {
       [CompilationMapping(SourceConstructFlags.UnionCase, 21)]
       [DebuggerNonUserCode]
       get
       {
         return _unique_UTransferHold;
       }
     }
 
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public bool IsUTransferHold
     {
       [DebuggerNonUserCode]
       get
       {
         return Tag == 21;
       }
     }
 
     /// <summary>
     /// Exposes the stored case number for switch statements. It is the same value every Is
     /// property and interface flag below reads.
     /// </summary>
     [DebuggerBrowsable(DebuggerBrowsableState.Never)]
     [DebuggerNonUserCode]
     public int Tag
     {
       [DebuggerNonUserCode]
       get
       {
         return _tag;
       }
     }

     /// <summary>The tag numbers of the cases, for switches on Tag.</summary>
     public static class Tags
     {
       /// <summary>
       /// These constants repeat the ints given to the constructor for the shared instances.
       /// Changing one without the other would make a switch on Tag pick the wrong case.
       /// </summary>
       public const int Active = 0;
       public const int AllBusy = 1;
       public const int AllHeld = 2;
       public const int AllHold = 3;
       public const int GRing = 4;
       public const int IBusy = 5;
       public const int IConferenceHold = 6;
       public const int Idle = 7;
       public const int IHold = 8;
       public const int Initiated = 9;
       public const int Invalid = 10;
       public const int IRing = 11;
       public const int ITransferHold = 12;
       public const int Offline = 13;
       public const int PeerInitiated = 14;
       public const int PeerPreRing = 15;
       public const int PeerRing = 16;
       public const int PreRing = 17;
       public const int UBusy = 18;
       public const int UConferenceHold = 19;
       public const int URing = 20;
       public const int UTransferHold = 21;
     }
 
     /// <summary>
     /// Each interface flag below is decided by Tag alone. Twelve cases make all nine flags false:
     /// AllHeld, AllHold, IConferenceHold, Initiated, Invalid, ITransferHold, PeerInitiated,
     /// PeerPreRing, PeerRing, PreRing, UConferenceHold and UTransferHold. Code that sees only
     /// IConnectionState cannot tell those cases apart.
     /// </summary>
     bool IConnectionState.IsConnectionStateOffline
     {
       get
       {
         if (Tag == 13)
         {
           return true;
         }
         return false;
       }
     }
     /// <summary>
     /// Two cases count as idle here, Active (0) and Idle (7). So for Active, IsIdle is false while
     /// IsConnectionStateIdle is true.
     /// </summary>
     bool IConnectionState.IsConnectionStateIdle
     {
       get
       {
         switch (Tag)
         {
           case 0:
           case 7:
             return true;
         }
         return false;
       }
     }
     /// <summary>
     /// True only for IBusy (5). UBusy and AllBusy each have their own flag, so the three busy
     /// flags never overlap.
     /// </summary>
     bool IConnectionState.IsConnectionStateIBusy
     {
       get
       {
         if (Tag == 5)
         {
           return true;
         }
         return false;
       }
     }
     bool IConnectionState.IsConnectionStateUBusy
     {
       get
       {
         if (Tag == 18)
         {
           return true;
         }
         return false;
       }
     }
     bool IConnectionState.IsConnectionStateAllBusy
     {
       get
       {
         if (Tag == 1)
         {
           return true;
         }
         return false;
       }
     }
     /// <summary>
     /// Covers GRing (4) and IRing (11). PeerRing, PreRing and PeerPreRing are not included, and
     /// URing is reported by IsConnectionStateRung instead.
     /// </summary>
     bool IConnectionState.IsConnectionStateRing
     {
       get
       {
         switch (Tag)
         {
           case 4:
           case 11:
             return true;
         }
         return false;
       }
     }
     /// <summary>
     /// True only for URing (20), so no case is both Ring and Rung.
     /// </summary>
     bool IConnectionState.IsConnectionStateRung
     {
       get
       {
         if (Tag == 20)
         {
           return true;
         }
         return false;
       }
     }
     /// <summary>
     /// True only for IHold (8). AllHold, AllHeld and the conference and transfer hold cases all
     /// return false.
     /// </summary>
     bool IConnectionState.IsConnectionStateIHold
     {
       get
       {
         if (Tag == 8)
         {
           return true;
         }
         return false;
       }
     }
     /// <summary>
     /// Returns false for every case whatever the tag, so no state of this type reports this flag.
     /// </summary>
     bool IConnectionState.IsConnectionStateUHold
     {
       get
       {
         return false;
       }
     }
     /// <summary>
     /// Called through the DebuggerDisplay attribute. It formats with %+0.8A through FSharp.Core
     /// and builds a new format object on each call.
     /// </summary>
     [DebuggerNonUserCode]
     [System.Runtime.CompilerServices.SpecialName]
     internal object __DebugDisplay()
     {
       return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CdtState, string>>(new PrintfFormat<FSharpFunc<CdtState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
     }
     /// <summary>
     /// Formats with %+A, which prints the case name for a case without fields. The text therefore
     /// comes from FSharp.Core printing and not from any table in this class.
     /// </summary>
     public override string ToString()
     {
       return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CdtState, string>>(new PrintfFormat<FSharpFunc<CdtState, string>, Unit, string, string, CdtState>("%+A")).Invoke(this);
     }
     /// <summary>
     /// Orders cases by tag, so Active sorts first and UTransferHold last. For example, AllBusy (1)
     /// against IHold (8) gives 1 - 8 = -7, and only the sign should be relied on. The subtraction
     /// cannot overflow because both tags lie in 0 to 21. A null argument yields 1, so null sorts
     /// before any case.
     /// </summary>
     public int CompareTo(CdtState obj)
     {
       return ((this != null) ? ((obj != null) ? ((_tag == obj._tag) ? 0 : (_tag - obj._tag)) : 1) : ((obj != null) ? (-1) : 0));
     }
     /// <summary>
     /// Casts without a type check. A non-null object that is not a CdtState throws
     /// InvalidCastException, while null passes through and yields 1.
     /// </summary>
     public int CompareTo(object obj)
     {
       return CompareTo((CdtState)obj);
     }
     /// <summary>
     /// The comparer argument is not used. The result is the same tag difference as
     /// CompareTo(CdtState), and the cast throws for other types in the same way.
     /// </summary>
     public int CompareTo(object obj, IComparer comp)
     {
       CdtState unionCase = (CdtState)obj;
       return ((this != null) ? (((CdtState)obj != null) ? ((_tag == unionCase._tag) ? 0 : (_tag - unionCase._tag)) : 1) : (((CdtState)obj != null) ? (-1) : 0));
     }
     /// <summary>
     /// The hash is the tag itself, 0 to 21, so distinct cases never collide and equal cases hash
     /// alike. The comparer argument is not used.
     /// </summary>
     public int GetHashCode(IEqualityComparer comp)
     {
       return (this != null) ? _tag : 0;
     }
     /// <summary>
     /// Delegates to the comparer overload, which ignores the comparer, so the result is simply
     /// Tag.
     /// </summary>
     public sealed override int GetHashCode()
     {
       return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
     }
     /// <summary>
     /// The comparer is ignored and equality is tag equality. A null argument is unequal to an
     /// instance.
     /// </summary>
     public bool Equals(CdtState obj, IEqualityComparer comp)
     {
       return ((obj != null) ? ((this != null) ? (_tag == obj._tag) : false) : (this == null));
     }
     /// <summary>
     /// Uses as, so a null or non-CdtState argument returns false instead of throwing, unlike
     /// CompareTo(object).
     /// </summary>
     public bool Equals(object obj, IEqualityComparer comp)
     {
       CdtState obj2;
       return ((obj2 = (obj as CdtState)) != null) && Equals(obj2, comp);
     }
     /// <summary>
     /// Uses the same tag test as the comparer overload. Both stay consistent with GetHashCode,
     /// which returns that tag, so equal states always hash alike.
     /// </summary>
     public bool Equals(CdtState obj)
     {
       return (obj != null) ? ((this != null) ? (_tag == obj._tag) : false) : (this == null);
     }
 
     /// <summary>
     /// Returns false for null or other types, then compares tags through Equals(CdtState). The
     /// cast after the as check cannot fail because the type was already confirmed.
     /// </summary>
     public sealed override bool Equals(object obj)
     {
       return (obj as CdtState) != null && Equals((CdtState)obj);
     }
   }
 
 }
