/*
 * Runs an action on every element of any sequence; the second form also passes each element's
 * zero-based position.
 */
using System;
using System.Collections.Generic;

public static class IEnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> that, Action<T> func) { foreach (var element in that) { func(element); } }
    public static void ForEach<T>(this IEnumerable<T> that, Action<T, int> func) { int i = 0; foreach (var element in that) { func(element, i++); } }
}
