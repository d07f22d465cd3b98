/*
 * Adapts .NET delegates into FSharpFunc values for code that expects F# functions, such as the
 * send parameter of NextState. Each ToFSharpFunc overload stores the delegate in a small wrapper
 * class whose Invoke forwards the arguments to it. The two- and three-argument wrappers derive
 * from OptimizedClosures, so F# can call them with all arguments at once, while partial
 * application still works through the curried Invoke inherited from that base.
 */
using System;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static partial class FSharpFuncInterop
{
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class FSharpFuncUtil
    {
        /// <summary>Converts a Converter&lt;T, TResult&gt; delegate into an FSharpFunc.</summary>
        public static FSharpFunc<T, TResult> ToFSharpFunc<T, TResult>(Converter<T, TResult> func)
        {
            return new ConverterFunc<T, TResult>(func);
        }

        /// <summary>Converts a Func&lt;T, TResult&gt; lambda into an FSharpFunc.</summary>
        public static FSharpFunc<T, TResult> ToFSharpFunc<T, TResult>(Func<T, TResult> func)
        {
            return new FuncWrapper<T, TResult>(func);
        }

        /// <summary>
        /// The result is curried: applying it to one argument yields a function awaiting T2, and
        /// the delegate runs only once both are supplied; for example, applying it to 2 and then 3
        /// runs func(2, 3).
        /// </summary>
        public static FSharpFunc<T1, FSharpFunc<T2, TResult>> ToFSharpFunc<T1, T2, TResult>(Func<T1, T2, TResult> func)
        {
            return new TwoArgFunc<T1, T2, TResult>(func);
        }

        public static FSharpFunc<T1, FSharpFunc<T2, FSharpFunc<T3, TResult>>> ToFSharpFunc<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func)
        {
            return new ThreeArgFunc<T1, T2, T3, TResult>(func);
        }
    }

    internal sealed partial class ConverterFunc<T, TResult> : FSharpFunc<T, TResult>
    {
        public Converter<T, TResult> func;

        internal ConverterFunc(Converter<T, TResult> func)
        {
            this.func = func;
        }

        public override TResult Invoke(T arg)
        {
            return func(arg);
        }
    }

    internal sealed partial class FuncWrapper<T, TResult> : FSharpFunc<T, TResult>
    {
        public Func<T, TResult> func;

        internal FuncWrapper(Func<T, TResult> func)
        {
            this.func = func;
        }

        public override TResult Invoke(T arg)
        {
            return func(arg);
        }
    }

    internal sealed partial class TwoArgFunc<T1, T2, TResult> : OptimizedClosures.FSharpFunc<T1, T2, TResult>
    {
        public Func<T1, T2, TResult> func;

        internal TwoArgFunc(Func<T1, T2, TResult> func)
        {
            this.func = func;
        }

        /// <summary>
        /// Overriding only this form is enough, since the base class builds the single-argument
        /// curried Invoke on top of it.
        /// </summary>
        public override TResult Invoke(T1 arg1, T2 arg2)
        {
            return func(arg1, arg2);
        }
    }

    internal sealed partial class ThreeArgFunc<T1, T2, T3, TResult> : OptimizedClosures.FSharpFunc<T1, T2, T3, TResult>
    {
        public Func<T1, T2, T3, TResult> func;

        internal ThreeArgFunc(Func<T1, T2, T3, TResult> func)
        {
            this.func = func;
        }

        public override TResult Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            return func(arg1, arg2, arg3);
        }
    }
}
