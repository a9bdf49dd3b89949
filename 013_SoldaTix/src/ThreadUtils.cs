/*
 * Retries an action up to tryTimes times, sleeping waitTime milliseconds on the calling thread
 * between failed attempts and rethrowing the last exception. With the defaults, a persistent
 * failure costs four 5-second sleeps before the fifth exception propagates.
 */
using System;
using System.Threading;

namespace SoldaTix
{
    public static class ThreadUtils
    {
        /// <summary>
        /// A tryTimes of 0 or less never runs the action.
        /// </summary>
        public static void RunActionWaitIfException(Action doThis, int tryTimes = 5, int waitTime = 5000)
        {
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    doThis();
                }
                catch (Exception)
                {
                    if (i + 1 < tryTimes)
                    {
                        Thread.Sleep(waitTime);
                        continue;
                    }

                    // A bare throw keeps the original exception and its stack trace.
                    throw;
                }
                break;
            }
        }

        /// <summary>
        /// The function's return value is discarded.
        /// </summary>
        public static void RunActionWaitIfException<T>(Func<T> doThis, int tryTimes = 5, int waitTime = 5000)
        {
            for (var i = 0; i < tryTimes; i++)
            {
                try
                {
                    doThis();
                }
                catch (Exception)
                {
                    if (i + 1 < tryTimes)
                    {
                        Thread.Sleep(waitTime);
                        continue;
                    }

                    throw;
                }
                break;
            }
        }
    }
}
