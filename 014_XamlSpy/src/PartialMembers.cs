using System.Threading.Tasks;

internal static partial class XamlInfoExtensions
{
	private sealed partial class DelegateCache
	{
		internal int ru(TypeMetadata type)
		{
			return type.GetId();
		}
	}
}

internal static partial class TaskExtensions
{
	private sealed partial class ContinuationCache
	{
		/// <summary>
		/// Reads the exception so a faulted task is observed.
		/// </summary>
		internal void sx(Task task)
		{
			var exception = task.Exception;
		}
	}
}

internal abstract partial class DistinctByBase
{
	public abstract void Dispose();
}

internal sealed partial class ValueSourceHost
{
	/// <summary>
	/// Mirrors the element's dependency properties on this host, one registered property each, and
	/// returns the properties set.
	/// </summary>
	private System.Collections.Generic.IEnumerable<System.Windows.DependencyProperty> bca(System.Windows.FrameworkElement e)
	{
		foreach (MemberInfoEntry member in TypeMemberCollector.GetMembers(e.GetType(), true))
		{
			if (member.GetDependencyProperty() == null || member.IsReadOnly())
			{
				continue;
			}
			System.Windows.DependencyProperty property = GetOrRegisterProperty(member);
			SetValue(property, e.GetValue(member.GetDependencyProperty()));
			yield return property;
		}
	}
}
