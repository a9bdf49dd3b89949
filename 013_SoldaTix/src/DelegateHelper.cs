/*
 * Wraps delegate invocation so that a null delegate is simply skipped, with each delegate shape
 * covered by its own overload. Invoke runs the delegate synchronously on the caller's thread.
 * BeginInvoke splits a multicast delegate into its targets and starts each one on the thread pool
 * with the asynchronous BeginInvoke pattern, ending it in a callback that logs any exception. The
 * Func overload returns default(TResult) for a null delegate.
 */
using log4net;

namespace SoldaTix
{
    using System;

    
    /// <summary>
    /// a DelegateHelper class
    /// </summary>
    /// <remarks>Purpose: To facilitate improved robustness when invoking this Action and other delegates.<br/>
    /// Also a class that can be mokced or abstracted out</remarks>
    public class DelegateHelper : IDelegateHelper
    {
        /// <summary>
        /// Used only by the BeginInvoke callbacks to record exceptions raised when ending an
        /// asynchronous call.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DelegateHelper));

        /// <summary>
        /// delegate action, internal class  function
        /// </summary>
        /// <param name="del"></param>
        public void Invoke(Action del)
        {
            var del2 = del;
            // Runs synchronously, so an exception from one subscriber of a multicast delegate
            // reaches the caller and the remaining subscribers are not run.
            if (del2 != null) del2();
        }


        public void Invoke<T>(Action<T> del, T param)
        {
            var del2 = del;
            if (del2 != null) del2(param);
        }

        public void Invoke<T1, T2>(Action<T1, T2> del, T1 param1, T2 param2)
        {
            var del2 = del;
            if (del2 != null) del2(param1, param2);
        }

        public void Invoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
        {
            var del2 = del;
            if (del2 != null) del2(param1, param2, param3);
        }

        public TResult Invoke<T1, T2, TResult>(Func<T1, T2, TResult> del, T1 param1, T2 param2)
        {
            var del2 = del;
            // For a multicast Func only the last subscriber's return value comes back.
            return del2 != null ? del2(param1, param2) : default(TResult);
        }

        public void BeginInvoke(Action del)
        {
            var del2 = del;
            if (del2 == null) return;
            // The callback receives the single-target delegate through AsyncState, which is how
            // EndInvoke is called on the same delegate that began the call.
            AsyncCallback callBack = ar =>
                {
                    var d = (Action)ar.AsyncState;
                    try
                    {
                        d.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        // EndInvoke rethrows the subscriber's exception; it is logged here, as
                        // nothing on the pool thread could catch it.
                        Log.ErrorFormat("Error ending invocation of delegate:{0}{1}", Environment.NewLine, ex);
                    }
                };
            // Delegate.BeginInvoke accepts only a single target, so the invocation list is walked
            // and each subscriber is started separately; they then run concurrently in no fixed
            // order. This pattern is supported only on .NET Framework.
            foreach (Action d in del2.GetInvocationList())
                d.BeginInvoke(callBack, d);
        }

        public void BeginInvoke<T>(Action<T> del, T param)
        {
            var del2 = del;
            if (del2 == null) return;
            AsyncCallback callBack = ar =>
                {
                    var d = (Action<T>)ar.AsyncState;
                    try
                    {
                        d.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorFormat("Error ending invocation of delegate:{0}{1}", Environment.NewLine, ex);
                    }
                };
            foreach (Action<T> d in del2.GetInvocationList())
                d.BeginInvoke(param, callBack, d);
        }

        public void BeginInvoke<T1, T2>(Action<T1, T2> del, T1 param1, T2 param2)
        {
            var del2 = del;
            if (del2 == null) return;
            AsyncCallback callBack = ar =>
            {
                var d = (Action<T1, T2>)ar.AsyncState;
                try
                {
                    d.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Error ending invocation of delegate:{0}{1}", Environment.NewLine, ex);
                }
            };
            foreach (Action<T1, T2> d in del2.GetInvocationList())
                d.BeginInvoke(param1, param2, callBack, d);
        }

        public void BeginInvoke<T1, T2, T3>(Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
        {
            var del2 = del;
            if (del2 == null) return;
            AsyncCallback callBack = ar =>
                {
                    var d = (Action<T1, T2, T3>)ar.AsyncState;
                    try
                    {
                        d.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        Log.ErrorFormat("Error ending invocation of delegate:{0}{1}", Environment.NewLine, ex);
                    }
                };
            foreach (Action<T1, T2, T3> d in del2.GetInvocationList())
                d.BeginInvoke(param1, param2, param3, callBack, d);
        }

        /// <summary>
        /// Same pattern as the one-argument form, with four arguments handed to each subscriber,
        /// followed by the callback and the delegate as state.
        /// </summary>
        public void BeginInvoke<T1, T2, T3, T4>(Action<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            var del2 = del;
            if (del2 == null) return;
            AsyncCallback callBack = ar =>
            {
                var d = (Action<T1, T2, T3, T4>)ar.AsyncState;
                try
                {
                    d.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("Error ending invocation of delegate:{0}{1}", Environment.NewLine, ex);
                }
            };
            foreach (Action<T1, T2, T3, T4> d in del2.GetInvocationList())
                d.BeginInvoke(param1, param2, param3,param4, callBack, d);
        }

        /// <summary>
        /// DynamicInvoke binds the arguments by reflection at run time; a wrong count or type fails
        /// with an exception, and a subscriber's own exception arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        public void Invoke(Delegate del, params object[] args)
        {
            if (del != null)
                del.DynamicInvoke(args);
        }
    }
}
