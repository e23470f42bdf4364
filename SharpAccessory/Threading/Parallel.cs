using System;
using System.Runtime.ExceptionServices;

namespace SharpAccessory.Threading
{
    /// <summary>
    /// Provides parallel loops.
    /// </summary>
    public static class Parallel
    {
        #region Methods

        /// <summary>
        /// Runs the iterations of a loop in parallel and returns when all of them are done. An exception
        /// of a single iteration is thrown as it is.
        /// </summary>
        /// <param name="fromInclusive">The first index.</param>
        /// <param name="toExclusive">The index after the last one.</param>
        /// <param name="body">The body, called once per index.</param>
        public static void For(int fromInclusive, int toExclusive, Action<int> body)
        {
            Accessory.EnsureNotNull("body", body);
            try
            {
                System.Threading.Tasks.Parallel.For(fromInclusive, toExclusive, body);
            }
            catch (AggregateException e) when (e.InnerExceptions.Count == 1)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        #endregion
    }
}
