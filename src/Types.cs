/*
 * These are small immutable containers with value equality: Pair holds two values, and Triple and
 * Triplet hold three. Each compares element by element with EqualityComparer.Default. The hash
 * codes fold the element hashes onto a seed from StateCodeProvider.Get, and ToString prints the
 * elements by property name. Triple and Triplet differ only in the seed argument, and because the
 * equality checks use the exact type, a Triple never equals a Triplet holding the same values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A (pragmatic) implementation of the C#7 tuple.
/// Pragmatic in the sense that it mainly serves serialization purposes and displays more consise
/// in the VS debugger. It does not influence code completion or compile time checking.
/// </summary>
internal sealed class Pair<T0, T1>
{
    /// <summary>
    /// DebuggerHidden makes the debugger step over this member rather than into it.
    /// </summary>
    [DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        _first = first;
        _second = second;
    }

    /// <summary>
    /// The backing fields are hidden so the debugger shows only the First and Second properties.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _second;
    public T0 First { get { return _first; } }
    public T1 Second { get { return _second; } }

    [DebuggerHidden]
    public override bool Equals(object value)
    {
        // The class is sealed, so this cast is null for null and for every other type.
        var other = value as Pair<T0, T1>;

        // EqualityComparer.Default treats two nulls as equal and a null and a non-null as unequal,
        // so null elements are allowed.
        return other != null
            && EqualityComparer<T0>.Default.Equals(_first, other._first)
            && EqualityComparer<T1>.Default.Equals(_second, other._second)
        ;
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // With seed s and element hashes a and b, the result is (s * -1521134295 + a) *
        // -1521134295 + b. In the default unchecked context, overflow wraps instead of throwing. A
        // null element hashes as 0.
        return (
                (
                    StateCodeProvider.Get(1) * -1521134295
                    + EqualityComparer<T0>.Default.GetHashCode(_first)
                ) * -1521134295
                + EqualityComparer<T1>.Default.GetHashCode(_second)
        );
    }
    [DebuggerHidden]
    public override string ToString()
    {
        // For new Pair<int, string>(1, "a"), this gives "{ First = 1, Second = a }". A null
        // element prints as nothing, as in "{ First = , Second = a }".
        return ($@"{{ {nameof(First)} = {_first}"
                + $@", {nameof(Second)} = {_second} }}")
        ;
    }
}

/// <summary>
/// A (pragmatic) implementation of the C#7 tuple.
/// </summary>
internal sealed class Triple<T0, T1, T2>
{
    [DebuggerHidden]
    public Triple(T0 first, T1 second, T2 third)
    {
        _first = first;
        _second = second;
        _third = third;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 _third;
    public T0 First { get { return _first; } }
    public T1 Second { get { return _second; } }
    public T2 Third { get { return _third; } }

    [DebuggerHidden]
    public override bool Equals(object value)
    {
        // A Triplet with the same values gives null here, so the two types never compare equal.
        var other = value as Triple<T0, T1, T2>;

        return other != null
            && EqualityComparer<T0>.Default.Equals(_first, other._first)
            && EqualityComparer<T1>.Default.Equals(_second, other._second)
            && EqualityComparer<T2>.Default.Equals(_third, other._third)
        ;
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The fold is the same as in Pair with one more step for the third element, and the seed
        // comes from StateCodeProvider.Get(5).
        return (
                (
                    (
                        StateCodeProvider.Get(5) * -1521134295
                        + EqualityComparer<T0>.Default.GetHashCode(_first)
                    ) * -1521134295
                    + EqualityComparer<T1>.Default.GetHashCode(_second)
                ) * -1521134295
                + EqualityComparer<T2>.Default.GetHashCode(_third)
        );
    }
    [DebuggerHidden]
    public override string ToString()
    {
        // For (1, 2, 3), this gives "{ First = 1, Second = 2, Third = 3 }".
        return ($@"{{ {nameof(First)} = {_first}"
                + $@", {nameof(Second)} = {_second}"
                + $@", {nameof(Third)} = {_third} }}")
        ;
    }
}

/// <summary>
/// A (pragmatic) implementation of the C#7 tuple.
/// </summary>
internal sealed class Triplet<T0, T1, T2>
{
    [DebuggerHidden]
    public Triplet(T0 first, T1 second, T2 third)
    {
        _first = first;
        _second = second;
        _third = third;
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 _third;
    public T0 First { get { return _first; } }
    public T1 Second { get { return _second; } }
    public T2 Third { get { return _third; } }

    [DebuggerHidden]
    public override bool Equals(object value)
    {
        // A Triple with the same values gives null here, so the result is false.
        var other = value as Triplet<T0, T1, T2>;

        return other != null
            && EqualityComparer<T0>.Default.Equals(_first, other._first)
            && EqualityComparer<T1>.Default.Equals(_second, other._second)
            && EqualityComparer<T2>.Default.Equals(_third, other._third)
        ;
    }
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // This matches Triple's fold except that the seed comes from StateCodeProvider.Get(7).
        return (
                (
                    (
                        StateCodeProvider.Get(7) * -1521134295
                        + EqualityComparer<T0>.Default.GetHashCode(_first)
                    ) * -1521134295
                    + EqualityComparer<T1>.Default.GetHashCode(_second)
                ) * -1521134295
                + EqualityComparer<T2>.Default.GetHashCode(_third)
        );
    }
    [DebuggerHidden]
    public override string ToString()
    {
        // The output format is identical to Triple's, so ToString alone cannot tell a Triple from
        // a Triplet.
        return ($@"{{ {nameof(First)} = {_first}"
                + $@", {nameof(Second)} = {_second}"
                + $@", {nameof(Third)} = {_third} }}")
        ;
    }
}
