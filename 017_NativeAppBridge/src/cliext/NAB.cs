/*
 * Wraps managed dictionaries in iterator objects shaped like C++ begin/end iterators, for three
 * key/value pairings, and then defines C9OpusTranscode and C9DataProxy, which forward calls to
 * Module1 functions with native pointers. A map's begin builds an iterator that has already
 * stepped onto the first entry, while end builds one whose enumerator is null. op_Increment steps
 * forward and turns the enumerator null after the last entry, so a loop runs until the iterator
 * equals end. C9DataProxy turns native string callbacks into managed strings and hands them to its
 * OnSendToPeer and OnStatus subscribers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace cliext
{
	internal class StringFloatMap : IDisposable
	{
		internal IDictionary<String, float> _Mycont;

		public StringFloatMap(IDictionary<String, float> _Right)
		{	// construct from source object
			// Keeps a reference to the caller's dictionary, not a copy, so iterators made later
			// see its current contents.
			_Mycont = _Right;
		}

		public void begin(ref StringFloatIterator _Dest)
		{	// construct
			// Each call opens a fresh enumerator; on an empty dictionary the constructor's first
			// MoveNext fails, the enumerator becomes null and the result already equals end.
			_Dest = new StringFloatIterator(_Mycont, _Mycont.GetEnumerator());
		}

		public void end(ref StringFloatIterator _Dest)
		{	// construct
			// A null enumerator is the end position, the same state every iterator reaches once
			// its last MoveNext fails.
			_Dest = new StringFloatIterator(_Mycont);
		}

		/// <summary>
		/// Nothing to release: the map owns no resources and leaves the dictionary untouched.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Two iterators compare equal only when they hold the same enumerator reference or both hold
	/// null, so equality detects the end position rather than comparing entries.
	/// </summary>
	internal class StringFloatIterator
	{	// perform enumeration for map
		internal IDictionary<String, float> _Mycont;
		internal IEnumerator<KeyValuePair<String, float>> _Myenum;

		public StringFloatIterator(IDictionary<String, float> _Cont,
			IEnumerator<KeyValuePair<String, float>> _Enum)
		{	// construct
			_Mycont = _Cont;
			_Myenum = _Enum;

			// Steps onto the first entry at construction, so dereferencing a fresh begin iterator
			// yields the first pair without a separate increment.
			if (!_Myenum.MoveNext())
				_Myenum = null;
		}

		public StringFloatIterator(IDictionary<String, float> _Cont)
		{	// construct
			_Mycont = _Cont;
			_Myenum = null;
		}

		/// <summary>
		/// The copy shares the enumerator object, since _Myenum is an interface reference; MoveNext
		/// through one copy also moves the Current that the others see.
		/// </summary>
		public StringFloatIterator(StringFloatIterator _Right)
		{	// construct from _Right
			_Mycont = _Right._Mycont;
			_Myenum = _Right._Myenum;
		}

		[SpecialName]
		public static KeyValuePair<String, float> op_PointerDereference(StringFloatIterator _Left)
		{	// return designated value
			// At the end position _Myenum is null, so dereferencing there throws
			// NullReferenceException.
			return (_Left._Myenum.Current);
		}

		[SpecialName]
		public void op_Increment(ref StringFloatIterator p)
		{	// preincrement
			// Example on a two-entry dictionary: begin sits on entry one, the first increment
			// moves to entry two, and the second increment's MoveNext returns false, nulling
			// _Myenum so the iterator now equals end; one more increment throws
			// NullReferenceException.
			if (!_Myenum.MoveNext())
				_Myenum = null;
			// p receives a new iterator holding this one's container and enumerator references,
			// not a separate position.
			p = new StringFloatIterator(this); // return updated p
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Equality(StringFloatIterator _Right)
		{	// test for equality
			// Iterators from different containers, compared by reference, throw
			// InvalidOperationException instead of returning false.
			if (_Mycont != _Right._Mycont)
				throw new InvalidOperationException();
			return (_Myenum == _Right._Myenum);
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Inequality(StringFloatIterator _Right)
		{	// test for inequality
			return (!op_Equality(_Right));
		}
	}

	/// <summary>
	/// Same begin/end pattern as StringFloatMap, for int keys and String values.
	/// </summary>
	internal class IntStringMap : IDisposable
	{
		internal IDictionary<int, String> _Mycont;

		public IntStringMap(IDictionary<int, String> _Right)
		{	// construct from source object
			_Mycont = _Right;
		}

		public void begin(ref IntStringIterator _Dest)
		{	// construct
			_Dest = new IntStringIterator(_Mycont, _Mycont.GetEnumerator());
		}

		public void end(ref IntStringIterator _Dest)
		{	// construct
			_Dest = new IntStringIterator(_Mycont);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Same rules as StringFloatIterator: a null enumerator marks end, copies share the enumerator,
	/// and comparing across containers throws.
	/// </summary>
	internal class IntStringIterator
	{	// perform enumeration for map
		internal IDictionary<int, String> _Mycont;
		internal IEnumerator<KeyValuePair<int, String>> _Myenum;

		public IntStringIterator(IDictionary<int, String> _Cont,
			IEnumerator<KeyValuePair<int, String>> _Enum)
		{	// construct
			_Mycont = _Cont;
			_Myenum = _Enum;

			if (!_Myenum.MoveNext())
				_Myenum = null;
		}

		public IntStringIterator(IDictionary<int, String> _Cont)
		{	// construct
			_Mycont = _Cont;
			_Myenum = null;
		}

		public IntStringIterator(IntStringIterator _Right)
		{	// construct from _Right
			_Mycont = _Right._Mycont;
			_Myenum = _Right._Myenum;
		}

		[SpecialName]
		public static KeyValuePair<int, String> op_PointerDereference(IntStringIterator _Left)
		{	// return designated value
			return (_Left._Myenum.Current);
		}

		[SpecialName]
		public void op_Increment(ref IntStringIterator p)
		{	// preincrement
			if (!_Myenum.MoveNext())
				_Myenum = null;
			p = new IntStringIterator(this); // return updated p
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Equality(IntStringIterator _Right)
		{	// test for equality
			if (_Mycont != _Right._Mycont)
				throw new InvalidOperationException();
			return (_Myenum == _Right._Myenum);
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Inequality(IntStringIterator _Right)
		{	// test for inequality
			return (!op_Equality(_Right));
		}
	}

	/// <summary>
	/// Same begin/end pattern as StringFloatMap, for String keys and int values.
	/// </summary>
	internal class StringIntMap : IDisposable
	{
		internal IDictionary<String, int> _Mycont;

		public StringIntMap(IDictionary<String, int> _Right)
		{	// construct from source object
			_Mycont = _Right;
		}

		public void begin(ref StringIntIterator _Dest)
		{	// construct
			_Dest = new StringIntIterator(_Mycont, _Mycont.GetEnumerator());
		}

		public void end(ref StringIntIterator _Dest)
		{	// construct
			_Dest = new StringIntIterator(_Mycont);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Same rules as StringFloatIterator, with String keys and int values.
	/// </summary>
	internal class StringIntIterator
	{	// perform enumeration for map
		internal IDictionary<String, int> _Mycont;
		internal IEnumerator<KeyValuePair<String, int>> _Myenum;

		public StringIntIterator(IDictionary<String, int> _Cont,
			IEnumerator<KeyValuePair<String, int>> _Enum)
		{	// construct
			_Mycont = _Cont;
			_Myenum = _Enum;

			if (!_Myenum.MoveNext())
				_Myenum = null;
		}

		public StringIntIterator(IDictionary<String, int> _Cont)
		{	// construct
			_Mycont = _Cont;
			_Myenum = null;
		}

		public StringIntIterator(StringIntIterator _Right)
		{	// construct from _Right
			_Mycont = _Right._Mycont;
			_Myenum = _Right._Myenum;
		}

		[SpecialName]
		public static KeyValuePair<String, int> op_PointerDereference(StringIntIterator _Left)
		{	// return designated value
			return (_Left._Myenum.Current);
		}

		[SpecialName]
		public void op_Increment(ref StringIntIterator p)
		{	// preincrement
			if (!_Myenum.MoveNext())
				_Myenum = null;
			p = new StringIntIterator(this); // return updated p
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Equality(StringIntIterator _Right)
		{	// test for equality
			if (_Mycont != _Right._Mycont)
				throw new InvalidOperationException();
			return (_Myenum == _Right._Myenum);
		}

		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public bool op_Inequality(StringIntIterator _Right)
		{	// test for inequality
			return (!op_Equality(_Right));
		}
	}
}

namespace NativeAppBridge
{
	public partial class C9OpusTranscode : IDisposable
	{
		private int kBufferSize;
		private System.IO.Stream input_;
		private System.IO.Stream output_;
		private unsafe rtc.StreamInterface* sin_;
		private unsafe rtc.StreamInterface* sout_;
		private unsafe void* state_;
		/// <summary>
		/// Holds the last negative code returned by Transcode; a non-negative return leaves it as
		/// it was.
		/// </summary>
		private int result;
		private byte[] buffer_;
		private IntPtr nativebuf_;

		private void DisposeNative()
		{
			cyh();
		}

		/// <summary>
		/// Returns the stored code rather than the latest return value, so a later successful
		/// Transcode does not clear an earlier failure.
		/// </summary>
		public int GetResult() { return result; }

		public unsafe int Transcode()
		{
			int ret = Module1.C9OpusTranscodeStream(state_, sin_, sout_);
			// Only negative returns are recorded; the value is still returned to the caller either
			// way.
			if (ret < 0) result = ret;
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetApplication(int application)
		{
			int ret = Module1.C9OpusSetApplication(state_, application);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetBitRate(int bitrate)
		{
			int ret = Module1.C9OpusSetBitRate(state_, bitrate);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetVBR(int mode)
		{
			int ret = Module1.C9OpusSetVBR(state_, mode);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetFEC([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			// FEC and DTX reach native code as 1 or 0, whereas EnableLoudNormFilter and
			// EnableVadDetection pass the bool itself.
			int ret = Module1.C9OpusSetFEC(state_, enable ? 1 : 0);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetDTX([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			int ret = Module1.C9OpusSetDTX(state_, enable ? 1 : 0);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetComplexity(int complexity)
		{
			int ret = Module1.C9OpusSetComplexity(state_, complexity);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int SetMinDuration(int ms)
		{
			int ret = Module1.C9OpusSetMinDuration(state_, ms);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int EnableLoudNormFilter([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			int ret = Module1.C9OpusEnableLoudNormFilter(state_, enable);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe int EnableVadDetection([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			int ret = Module1.C9OpusEnableVadDetection(state_, enable);
			GC.KeepAlive(this);
			return ret;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Calls cyh() whether disposing is true or false.
			cyh();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public partial class C9DataProxy : IDisposable
	{
		/// <summary>
		/// Both events use this delegate: the first string is the type, the second the message or
		/// status text.
		/// </summary>
		public delegate void EventHandler(String type, String message);

		private EventHandler onSendToPeer_;
		private EventHandler onStatus_;
		private unsafe DataProxyFactory* nativeFactory_;
		private unsafe DataProxyCallback* nativeCallback_;

		private void DisposeNative()
		{
			cyl();
		}

		public event EventHandler OnSendToPeer
		{
			// Synchronized add and remove lock on this instance, so concurrent subscribers cannot
			// lose each other's Delegate.Combine result.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onSendToPeer_ = (EventHandler)Delegate.Combine(onSendToPeer_, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onSendToPeer_ = (EventHandler)Delegate.Remove(onSendToPeer_, value);
			}
		}

		[SpecialName]
		protected void raise_OnSendToPeer(String type, String message)
		{
			// Local copy guards against a concurrent remove nulling the field between the check
			// and the call.
			EventHandler handler = onSendToPeer_;
			if (handler != null)
			{
				handler(type, message);
			}
		}

		public event EventHandler OnStatus
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				onStatus_ = (EventHandler)Delegate.Combine(onStatus_, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				onStatus_ = (EventHandler)Delegate.Remove(onStatus_, value);
			}
		}

		[SpecialName]
		protected void raise_OnStatus(String type, String message)
		{
			EventHandler handler = onStatus_;
			if (handler != null)
			{
				handler(type, message);
			}
		}

		internal unsafe void OnNativeSendToPeer(std.de* type, std.de* message)
		{
			// Converts message before type through Module1.bpm but hands them on as (type,
			// message); with no subscriber the strings are still converted and then dropped.
			String s = Module1.bpm(message);
			String t = Module1.bpm(type);
			EventHandler handler = onSendToPeer_;
			if (handler != null)
			{
				handler(t, s);
			}
			GC.KeepAlive(this);
		}

		internal unsafe void OnNativeStatus(std.de* type, std.de* status)
		{
			// Same path as OnNativeSendToPeer, but delivers to OnStatus subscribers with the
			// status text as the second argument.
			String s = Module1.bpm(status);
			String t = Module1.bpm(type);
			EventHandler handler = onStatus_;
			if (handler != null)
			{
				handler(t, s);
			}
			GC.KeepAlive(this);
		}

		public unsafe void SetPortRange(int min_port, int max_port)
		{
			Module1.cxj(nativeFactory_, min_port, max_port);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool StartProxy(int channelId)
		{
			// Returns the native bool unchanged; channelId is not checked here.
			bool ret = Module1.cxm(nativeFactory_, channelId);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe void StopProxy()
		{
			Module1.cxn(nativeFactory_);
			GC.KeepAlive(this);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Calls cyl() whether disposing is true or false, matching DisposeNative.
			cyl();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
