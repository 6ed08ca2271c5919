using System;
using System.Collections.Generic;

// Turns a Comparison delegate into an IComparer (for List.BinarySearch).
public static class ComparisonEx
{
	public static IComparer<T> AsComparer<T>(Comparison<T> comparison)
	{
		return Comparer<T>.Create(comparison);
	}
}
