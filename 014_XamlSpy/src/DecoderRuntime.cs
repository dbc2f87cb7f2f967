using System;
using System.Diagnostics;

/// <summary>
/// Helpers of ResourceStringDecoder: the tick source and the seeded int sequence it mixes into its
/// session key. No resource data for the decoder ships with this assembly (README).
/// </summary>
internal static class TickCounter
{
    public static long aje()
    {
        return Stopwatch.GetTimestamp();
    }
}

internal abstract class SeedableEnumerator<T>
{
    public abstract EnumeratorBase<T> jg();
}

internal static class SeedFactory
{
    /// <summary>
    /// Yields count values, each derived from the previous one, starting from the seed yy.
    /// </summary>
    internal sealed class SeedState : SeedableEnumerator<int>
    {
        private readonly int count;

        public int yy;

        public SeedState(int count)
        {
            this.count = count;
        }

        public override EnumeratorBase<int> jg()
        {
            return new Sequence(count, yy);
        }

        private sealed class Sequence : EnumeratorBase<int>
        {
            private readonly int count;
            private readonly int seed;
            private int index;
            private int current;

            public Sequence(int count, int seed)
            {
                this.count = count;
                this.seed = seed;
                Reset();
            }

            public override bool MoveNext()
            {
                if (index >= count)
                {
                    return false;
                }
                index++;
                current = current * 1103515245 + 12345;
                return true;
            }

            public override int no()
            {
                return current;
            }

            public override void Reset()
            {
                index = 0;
                current = seed;
            }
        }
    }
}

/// <summary>
/// An int sequence read with MoveNext (IIntSequence.no) and no() for the current value.
/// </summary>
internal abstract class EnumeratorBase<T> : IIntSequence
{
    public abstract bool MoveNext();

    public abstract T no();

    public abstract void Reset();

    object IIntSequence.GetCurrent()
    {
        return no();
    }

    public void __ndae5be88c49f24f4b64c24d9()
    {
        Reset();
    }
}

internal static class IntSequenceExtensions
{
    /// <summary>
    /// The decoder's name for MoveNext.
    /// </summary>
    public static bool no(this IIntSequence sequence)
    {
        return sequence.MoveNext();
    }
}
