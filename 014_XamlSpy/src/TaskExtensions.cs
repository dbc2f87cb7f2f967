/*
 * Attaches a continuation to a task on the default scheduler. The continuation's delegate is
 * created once and cached in ContinuationCache. The continuation task itself is discarded.
 */
using System;
using System.Threading.Tasks;

internal static partial class TaskExtensions
{
	public static void ObserveFaults(this Task task)
	{
		task.ContinueWith(ContinuationCache.ObserveAction ?? (ContinuationCache.ObserveAction = new Action<Task>(ContinuationCache.Instance.sx)), TaskScheduler.Default);
	}

	[Serializable]
	private sealed partial class ContinuationCache
	{
		public static Action<Task> ObserveAction;

		public static readonly ContinuationCache Instance = new ContinuationCache();
	}
}
