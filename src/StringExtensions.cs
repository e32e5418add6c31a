/*
 * String helpers. They parse JSON via JsonUtility and text to numbers, wrap a string in a one-item
 * list or array, match regexes, and add Unity rich-text tags for colour, size, bold and italic.
 * They also give a relative-time label for a count of seconds, format vectors, and convert
 * snake_case to camel case. Each returns a new value and leaves the input as it was.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;

public static class StringExtensions {
	/// <summary>
	/// JSONからObjectを生成する
	/// 配列のJSONには未対応
	/// </summary>
	public static T From<T>(this String self) {
		return UnityEngine.JsonUtility.FromJson<T>(self);
	}
	
	/// <summary>
	/// null or emptyを判定する
	/// </summary>
	public static bool IsNullOrEmpty(this String self) {
		return String.IsNullOrEmpty(self);
	}
	
	/// <summary>
	/// string.Formatを簡単につかう
	/// </summary>
	public static string Formats(this String format, params object[] values) {
		return String.Format(format, values);
	}

	/// <summary>
	/// stringをintに変換する
	/// </summary>
	public static int ToInt(this string source) {
		// int.Parse throws FormatException on non-numeric text and OverflowException outside the
		// int range.
		return int.Parse(source);
	}

	/// <summary>
	/// stringをdoubleに変換する
	/// </summary>	
	public static double ToDouble(this string source) {
		// double.Parse uses the current culture, so the accepted decimal separator depends on the
		// device locale.
		return double.Parse(source);
	}

	/// <summary>
	/// stringからListをつくる
	/// </summary>	
	public static List<string> ToList(this string source) {
		var list = new List<string>() {
			source
		};
		return list;
	}
	
	/// <summary>
	/// stringからArrayをつくる
	/// </summary>
	public static string[] ToArray(this string source) {
		var list = new string[]{
			source
		};
		return list;
	}
	
	/// <summary>
	/// 文字列を正規表現で一致した文字のみのstringを返す(subメソッドではないので状態は変わらない)
	/// </summary>
	public static string Match(this string self, string pattern) {
		// A new Regex is built on each call, and only the first match is returned, or an empty
		// string when nothing matches. For example, "a12b34" with pattern \d+ gives "12".
		var matches = new Regex(pattern).Matches(self);
		return matches.Count == 0 ? String.Empty : matches[0].Value;
	}
	
	/// <summary>
	/// 文字列が正規表現と一致しているかを判定する
	/// </summary>
	public static bool IsMatch(this string self, string pattern) {
		return new Regex(pattern).IsMatch(self);
	}

	/// <summary>
	/// 文字列に#FFFFFFなどのカラーコードの色をつける
	/// RichTextを使用しているTextのみ対応
	/// </summary>
	public static string Coloring (this string str, string color)
	{
		// The colour value is inserted as given, so anything the rich-text color tag accepts works
		// here, such as a #RRGGBB code or a name like green.
		return String.Format ("<color={0}>{1}</color>", color, str);
	}
	
	/// <summary>
	/// 文字列を白くする
	/// </summary>
	public static string White (this string str)
	{
		return Coloring(str, "#FFFFFF") ;
	}

	/// <summary>
	/// 文字列を黒くする
	/// </summary>
	public static string Black (this string str)
	{
		return Coloring(str, "#323232") ;
	}

	/// <summary>
	/// 文字列を灰色にする
	/// </summary>
	public static string Gray (this string str)
	{
		return Coloring(str, "#7C7C7C") ;
	}
	
	/// <summary>
	/// 文字列を赤色にする
	/// </summary>
	public static string Red (this string str)
	{
		return Coloring(str, "#F13333") ;
	}
	
	/// <summary>
	/// 文字列を緑色にする
	/// </summary>
	public static string Green (this string str)
	{
		return Coloring(str, "green") ;
	}

	/// <summary>
	/// 文字列の大きさを変更する
	/// </summary>
	public static string Resize (this string str, int size)
	{
		return String.Format("<size={0}>{1}</size>",size ,str);
	}

	/// <summary>
	/// 文字列を太くする
	/// </summary>
	public static string Bold (this string str)
	{
		return String.Format("<b>{0}</b>",str) ;
	}

	/// <summary>
	/// 文字列を斜めにする
	/// </summary>
	public static string Italic (this string str)
	{
		return String.Format("<i>{0}</i>",str);
	}

	/// <summary>
	/// intを時間に変換する
	/// </summary>
	public static string GetLimitTimeStr (this int limitTime)
	{
		// 1sec
		var newsSeconds = limitTime;
		// 60sec
		var newsMinutes = newsSeconds / 60;
		// 60min
		var newsHour = newsMinutes / 60;
		// 24hour -> 1days
		var newsDay = newsHour / 24;

		// Integer division truncates each unit, and the checks run from the largest unit down. For
		// example, 7200 seconds gives 120 minutes and 2 hours, so "2時間前"; 1000 seconds gives 16
		// minutes, so "30分以内". Anything under 300 seconds, including negative values, falls
		// through to "5分以内".
		if (newsDay >= 30) {
			return "30日以上前";
		} else if (newsDay >= 15) {
			return "15日以上前";
		} else if (newsDay >= 7) {
			return "7日以上前";
		} else if (newsDay > 0) {
			return String.Format ("{0:0}日前", newsDay);
		} else if (newsHour > 0) {
			return String.Format ("{0:0}時間前", newsHour);
		} else if (newsMinutes >= 30) {
			return "1時間以内";
		} else if (newsMinutes >= 15) {
			return "30分以内";
		} else if (newsMinutes >= 5) {
			return "15分以内";
		}

		return "5分以内";
	}

	/// <summary>
	/// Vector2をStringに変換
	/// </summary>    
	public static string ToStr(this Vector2 v) {
		return "x:" + v.x + " y:" + v.y;
	}

	/// <summary>
	/// Vector3をStringに変換
	/// </summary>
	public static string ToStr(this Vector3 v) {
		return "x:" + v.x + " y:" + v.y + " z:" + v.z;
	}

	/// <summary>
	/// snake_caseをUpperCamelCaseにする
	/// </summary>
	public static string SnakeToUpperCamel(this String self) {
		// Empty pieces are dropped, so repeated, leading or trailing underscores disappear:
		// "__user_id_" gives "UserId". Only the first letter of each piece is upper-cased, and the
		// rest keep their case.
		if (String.IsNullOrEmpty(self)) return self;
		return self
			.Split (new [] {
				'_'
			}, StringSplitOptions.RemoveEmptyEntries)
			.Select (s => char.ToUpperInvariant (s [0]) + s.Substring (1, s.Length - 1))
			.Aggregate (string.Empty, (s1, s2) => s1 + s2);
	}

	/// <summary>
	/// snake_caseをlowerCamelCaseにする
	/// </summary>
	public static string SnakeToLowerCamel(this String self) {
		if (String.IsNullOrEmpty(self)) return self;
		// The original first character is lower-cased and inserted at the front, then the
		// upper-cased copy at index 1 is removed. For example, "user_id" becomes "UserId", then
		// "uUserId", then "userId".
		return self.SnakeToUpperCamel().Insert(0,char.ToLowerInvariant (self [0]).ToString()).Remove(1,1);
	}
}
