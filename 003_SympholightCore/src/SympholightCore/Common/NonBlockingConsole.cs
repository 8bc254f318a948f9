/*
 * Moves console-style messages onto a background thread that sends them to a log4net logger, so
 * callers only enqueue. The static constructor starts that thread on first use of the class. Both
 * WriteLine overloads add to the shared queue, the thread takes and logs messages, and Shutdown
 * clears the flag the loop checks.
 */
using System;
using System.Collections.Concurrent;
using log4net;

namespace SympholightCore.Common
{
    public static class NonBlockingConsole
    {
        /// <summary>
        /// Created without a bound, so Add does not block callers.
        /// </summary>
        private static readonly BlockingCollection<string> _queue = new BlockingCollection<string>();
        private static bool _flag = true;
        private static readonly ILog Log = LogManager.GetLogger(typeof (NonBlockingConsole));

        /// <summary>
        /// Start a background thread
        /// </summary>
        static NonBlockingConsole()
        {
            // As a background thread, it does not keep the process alive at exit.
            var t = new System.Threading.Thread(delegate()
                {
                    while (_flag)
                    {
                        // Messages are taken and logged only on Unix; on other platforms they stay
                        // queued.
                        if (Environment.OSVersion.Platform != PlatformID.Win32NT && Environment.OSVersion.Platform == PlatformID.Unix)
                        {
                            // Take blocks until a message arrives.
                            Log.Debug(_queue.Take());
                        }
                    }
                }) { IsBackground = true };
            t.Start();
        }

        /// <summary>
        /// Kill the background thread.
        /// </summary>
        public static void Shutdown()
        {
            // The loop reads the flag only between iterations, so a thread waiting in Take keeps
            // waiting until one more message is added.
            _flag = false;
        }

        /// <summary>
        /// Calls are dropped at compile time unless the calling code defines DEBUG.
        /// </summary>
        [System.Diagnostics.ConditionalAttribute("DEBUG")]
        public static void WriteLine(string message)
        {
            _queue.Add(message);
        }

        [System.Diagnostics.ConditionalAttribute("NBCACTIVE")]
        public static void WriteLine(string message, string className, string threadName, string methodName, long transactionNumber = -1)
        {
            // Compiled in only when NBCACTIVE is defined. Method comes before Thread in the
            // output. For example, ("hi","A","T","M",5) gives "Class [A] Method [M] Thread [T]
            // Message [hi] Transaction: 5.", and -1 omits the transaction text.
            _queue.Add(string.Format("Class [{0}] Method [{1}] Thread [{2}] Message [{3}] {4}.", className, methodName, threadName, message, transactionNumber != -1 ? "Transaction: " + transactionNumber : string.Empty));
        }
    }
}
