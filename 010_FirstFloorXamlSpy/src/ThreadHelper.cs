using System;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides methods that help with multithreading.
    /// </summary>
    public static class ThreadHelper
    {
        // UI thread dispatcher
        private static CoreDispatcher dispatcher = Window.Current.Dispatcher;

        // UI thread scheduler
        private static TaskScheduler uiScheduler = CreateUIScheduler();

        // Creates a UI thread task scheduler
        private static TaskScheduler CreateUIScheduler()
        {
            // The task scheduler should be created on the UI thread
            CheckUIThread();

            // Capture UI thread task scheduler
            return TaskScheduler.FromCurrentSynchronizationContext();
        }

        /// <summary>
        /// Returns the UI thread task scheduler.
        /// </summary>
        public static TaskScheduler UIScheduler
        {
            // Static fields initialize on first use of ThreadHelper, so that first use must happen
            // on the UI thread. Otherwise Window.Current or CheckUIThread fails and the type
            // throws TypeInitializationException from then on.
            get { return uiScheduler; }
        }

        /// <summary>
        /// Returns a value indicating whether the current thread is the UI thread.
        /// </summary>
        public static Boolean IsUIThread
        {
            get { return dispatcher.HasThreadAccess; }
        }

        /// <summary>
        /// Ensures that the current thread is the UI thread.
        /// </summary>
        public static void CheckUIThread()
        {
            if (!IsUIThread)
            {
                throw new InvalidOperationException("Requested operation cannot be performed on a non-UI thread");
            }
        }

        /// <summary>
        /// Ensures that the current thread is not the UI thread.
        /// </summary>
        public static void CheckNonUIThread()
        {
            if (IsUIThread)
            {
                throw new InvalidOperationException("Requested operation cannot be performed on the UI thread");
            }
        }

        /// <summary>
        /// Executes the specified action either synchronously (if already on the UI thread)
        /// or asynchronously (if not on the UI thread).
        /// </summary>
        public static void BeginUIInvoke(Action action)
        {
            // On the UI thread the action finishes before this returns. Elsewhere it is only
            // queued.
            BeginUIInvoke(action, false);
        }
        
        /// <summary>
        /// Executes the specified action asynchronously on the UI thread.
        /// </summary>
        public static void BeginUIInvoke(Action action, Boolean enforceBeginInvoke)
        {
            // Validate arguments
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // If we've already on the UI thread,
            // invoke the delegate right away unless told otherwise
            if (IsUIThread && !enforceBeginInvoke)
            {
                // Runs inline, so exceptions reach the caller directly.
                action();
            }
            else
            {
                // RunAsync is not awaited, so the caller never sees when the action runs or
                // whether it throws.
                dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => action());
            }
        }

        /// <summary>
        /// Executes the specified function on the UI thread.
        /// </summary>
        internal static T Invoke<T>(Func<T> function, CoreDispatcher dispatcher)
        {
            // Uses the passed dispatcher, not the cached one. This never switches threads; it only
            // throws when called off that dispatcher's thread.
            if (!dispatcher.HasThreadAccess)
            {
                throw new InvalidOperationException();
            }

            return function();
        }
    }
}
