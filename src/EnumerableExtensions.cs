/*
 * Two helpers: Each runs an action on every element as soon as it is called, and Join hands the
 * sequence to string.Join.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// IEnumerable拡張
/// </summary>
public static class EnumerableExtensions {
	/// <summary>
	/// 各要素に対してactionを実行する
	/// </summary>
	public static void Each<T>(this IEnumerable<T> self, Action<T> action) {
		foreach (var item in self) {
			action(item);
		}
	}

	/// <summary>
	/// 各要素をseparatorで連結した文字列を返す
	/// </summary>
	public static string Join<T>(this IEnumerable<T> self, string separator) {
		// string.Join writes each element with ToString and writes null elements as empty text.
		return string.Join(separator, self);
	}
}
