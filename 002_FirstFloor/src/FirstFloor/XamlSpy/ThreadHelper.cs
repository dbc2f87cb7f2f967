using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides assertion helpers for ensuring the current thread, and runs work on the UI thread
    /// (public: the view models of 007 call it too).
    /// </summary>
    public class ThreadHelper
    {
        private const string UIThreadRequired = "Requested operation requires the UI thread";
        private const string NonUIThreadRequired = "Requested operation requires on a non-UI thread";

        /// <summary>
        /// Reference to the UI thread dispatcher.
        /// </summary>
        private static Dispatcher dispatcher;

        /// <summary>
        /// The UI thread's task scheduler, once asked for.
        /// </summary>
        private static TaskScheduler uiScheduler;

        #region Private methods

        private static Dispatcher GetDispatcher()
        {
            // The first dispatcher found is kept for good. Until an Application exists, the lookup
            // is retried on each call.
            if (dispatcher == null && Application.Current != null)
                dispatcher = Application.Current.Dispatcher;
            return dispatcher;
        }

        #endregion

        #region Public properties

        /// <summary>
        ///   Gets a value indicating whether the application use the UI thread.
        /// </summary>
        internal static bool HasUIThread { get { return GetDispatcher() != null; } }

        /// <summary>
        ///   Gets a value indicating whether the current thread is the UI thread.
        /// </summary>
        public static bool IsUIThread
        {
            get
            {
                var dispatcher = GetDispatcher();
                // With no dispatcher every thread counts as the UI thread, so RequireUIThread
                // passes and RequireNonUIThread throws.
                return dispatcher == null || dispatcher.CheckAccess();
            }
        }

        /// <summary>
        ///   Gets the task scheduler of the UI thread. It is taken from the UI thread's
        ///   synchronization context, so the first call must come from the UI thread.
        /// </summary>
        public static TaskScheduler UIScheduler
        {
            get
            {
                if (uiScheduler == null)
                {
                    RequireUIThread();
                    uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                }
                return uiScheduler;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        ///   Requires the current thread to be the UI thread.
        /// </summary>
        public static void RequireUIThread()
        {
            if (!IsUIThread)
                throw new InvalidOperationException(UIThreadRequired);
        }

        /// <summary>
        ///   Requires the current thread to be a non UI thread.
        /// </summary>
        public static void RequireNonUIThread()
        {
            if (IsUIThread)
                throw new InvalidOperationException(NonUIThreadRequired);
        }

        #endregion

        public static void BeginUIInvoke(Action action)
        {
            // Runs the action inline when the caller is already on the UI thread.
            BeginUIInvoke(action, false);
        }

        /// <summary>
        /// Invokes the specified method asynchronously on the UI thread.
        /// </summary>
        /// <param name="action">The method to invoke.</param>
        public static void BeginUIInvoke(Action action, bool enforceBeginInvoke)
        {
            // With no dispatcher, the action runs synchronously on the caller's thread. Passing
            // true for enforceBeginInvoke queues it even on the UI thread, so it runs after the
            // current work. The final BeginInvoke uses the field that GetDispatcher has just
            // filled.
            if (action == null)
                throw new ArgumentNullException("action");
            // if there's no UI, call the method directly
            if (GetDispatcher() == null)
            {
                action();
                return;
            }
            // if we're already on the UI thread, just call the method
            if (IsUIThread && !enforceBeginInvoke)
            {
                action();
                return;
            }
            // otherwise call the method on the UI thread
            dispatcher.BeginInvoke(action);
        }
    }
}
