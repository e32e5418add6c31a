/*
 * Parses episode line text: splits content into plain text runs and brace-delimited commands,
 * turns a command into key/value pairs, overlays those pairs on defaults, and strips or
 * substitutes text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Core;
using UnityEngine;

namespace Scenes.Episode
{
  public static class EpisodeUtil
  {
    /// <summary>
    /// 全セリフを配列で返す
    /// </summary>
    /// <returns>各セリフ・コマンドの文字列リスト</returns>
    public static List<string> ParseLineContent(string voContent)
    {
      var parsedContent = new List<string>();

      // Consumes voContent from the front, one segment per pass; e.g. "Hi {show:a}there" yields
      // "Hi ", "{show:a}" and "there". voContent must not be null.
      while (true)
      {
        // 残りのtextが無くなったら終了
        if (voContent == string.Empty) break;

        if (IsCommandContent(voContent))
        {
          // The lazy match stops at the first closing brace, so a command ends at its first '}'.
          Regex regex = new Regex(@"{.*?}");
          var match = regex.Match(voContent);
          var cmd = match.Captures[0].ToString();

          parsedContent.Add(cmd);

          voContent = regex.Replace(voContent, string.Empty, 1);
        }
        else
        {
          string[] texts = Regex.Split(voContent, @"\{.*?\}");
          string text = texts[0];

          parsedContent.Add(text);

          // Escaping makes text with regex symbols match literally; the first match is the leading
          // run just taken.
          Regex regex = new Regex(Regex.Escape(text));

          voContent = regex.Replace(voContent, string.Empty, 1);
        }
      }

      return parsedContent;
    }

    /// <summary>
    /// contentに渡された文字列がコマンドかどうか
    /// </summary>
    /// <returns><c>true</c>, if command content was ised, <c>false</c> otherwise.</returns>
    public static bool IsCommandContent(string content)
    {
      if (content.StartsWith("{"))
        return true;
      else
        return false;
    }

    #region コマンドテキスト処理

    /// <summary>
    /// 引数のコマンドテキストをパースする
    /// </summary>
    /// <returns>The command content.</returns>
    /// <param name="content">Content.</param>
    public static List<KeyValuePair<string, string>> ParseCommandContent(string content)
    {
      var parsedContent = new List<KeyValuePair<string, string>>();

      // コマンド中の"{","}"の除去
      Regex regex = new Regex("{");
      // Only the first '{' and the first '}' are removed.
      content = regex.Replace(content, string.Empty, 1);
      regex = new Regex("}");
      content = regex.Replace(content, string.Empty, 1);

      // コマンド中の" "の除去
      regex = new Regex(" ");
      // All spaces are dropped, so values cannot hold spaces: "{show: bg, x: 1}" becomes
      // [("show","bg"), ("x","1")].
      content = regex.Replace(content, string.Empty);

      // パース ","でコンテントを分割した上で":"でkey,valueの配列に格納する
      var data = content.Split(',');

      foreach (var d in data)
      {
        var keyValue = d.Split(':');
        // Every comma-separated piece needs a ':' or the indexing fails; text after a second ':'
        // is dropped.
        parsedContent.Add(new KeyValuePair<string, string>(keyValue[0], keyValue[1]));
      }

      return parsedContent;
    }

    /// <summary>
    /// キーと値の辞書を返す
    /// </summary>
    public static Dictionary<string, string> ParseArgs(Dictionary<string, string> results, List<KeyValuePair<string, string>> args)
    {
      // Mutates and returns the given dictionary; unknown keys are ignored, and a repeated key
      // keeps its last value.
      foreach (var arg in args)
      {
        if (results.ContainsKey(arg.Key))
          results[arg.Key] = arg.Value;
      }

      return results;
    }

    /// <summary>
    /// エピソード中の特殊文字などをリプレース処理する
    /// "(player)" を ユーザー名に置き換える等々...
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="content">Text.</param>
    public static string NormalizeText(string content)
    {
      // Every "(player)" is replaced with the current player's name.
      content = content.Replace("(player)", App.core.player.name);
      return content;
    }

    /// <summary>
    /// {コマンド和文}による生成文を除いた文字列を返す
    /// </summary>
    /// <returns>The content.</returns>
    public static string ExtractText(string rawData)
    {
      string text = string.Empty;

      // パース
      var contents = ParseLineContent(rawData);

      // {コマンド和文}による生成文を除いたtextを計算する
      foreach (var line in contents)
      {
        // E.g. "Hi {show:a}there" gives "Hi there".
        if (!EpisodeUtil.IsCommandContent(line))
          text += line;
      }

      return text;
    }
    #endregion
  }
}
