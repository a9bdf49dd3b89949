/*
 * Declares two families of delegate calls, Invoke and BeginInvoke, with typed overloads up to
 * three arguments for Invoke and four for BeginInvoke, plus one untyped overload taking an
 * argument array.
 */
namespace SoldaTix
{
    using System;

    /// <summary>
    /// Null-safe synchronous and fire-and-forget delegate calls.
    /// </summary>
    public interface IDelegateHelper
    {
        void Invoke(Action del);
        void Invoke<T>(Action<T> del, T param);
        void Invoke<T1, T2>(Action<T1, T2> del, T1 param1, T2 param2);
        void Invoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3);
        /// <summary>
        /// The only member that returns the delegate's result.
        /// </summary>
        TResult Invoke<T1, T2, TResult>(Func<T1, T2, TResult> del, T1 param1, T2 param2);
        void BeginInvoke(Action del);
        void BeginInvoke<T>(Action<T> del, T param);
        void BeginInvoke<T1, T2>(Action<T1, T2> del, T1 param1, T2 param2);
        void BeginInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3);
        void BeginInvoke<T1, T2, T3, T4>(Action<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4);
        void Invoke(Delegate del, params object[] args);
    }
}
