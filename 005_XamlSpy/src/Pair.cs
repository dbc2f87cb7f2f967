using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 _first;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 _second;

	[DebuggerHidden]
	public Pair(T0 first, T1 second)
	{
		this._first = first;
		this._second = second;
	}

	public T0 First()
	{
		return this._first;
	}

	public T1 Second()
	{
		return this._second;
	}

	[DebuggerHidden]
	public override bool Equals(object obj)
	{
		Pair<T0, T1> other = obj as Pair<T0, T1>;
		return other != null && EqualityComparer<T0>.Default.Equals(this._first, other._first) && EqualityComparer<T1>.Default.Equals(this._second, other._second);
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		return ((-1051328678 + EqualityComparer<T0>.Default.GetHashCode(this._first)) * -1521134295) + EqualityComparer<T1>.Default.GetHashCode(this._second);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		return string.Format(null, "{{ First = {0}, Second = {1} }}", new object[]
		{
			this._first?.ToString(),
			this._second?.ToString()
		});
	}
}
