/*
 * Draws numbers and short symbol strings as a row of Image slots that take sprites from numList.
 * Digits index numList directly at 0 to 9, and NumIndex maps the symbols to slots 10 to 17. SetNum
 * and SetNumStr fill the slots from the left, show the used ones and hide the rest. SetTimerNum
 * pads single digits with a leading zero. Colors arrive as uint values in 0xRRGGBBAA form and are
 * converted with ToColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Shared
{
  public class Number : BaseScript
  {
    /// <summary>
    /// Gives the position in numList of each glyph, so numList has to be ordered digits first, then
    /// these symbols.
    /// </summary>
    private enum NumIndex
    {
      zero = 0,
      one = 1,
      two = 2,
      three = 3,
      four = 4,
      five = 5,
      six = 6,
      seven = 7,
      eight = 8,
      nine = 9,
      colon = 10,
      minus = 11,
      plus = 12,
      slash = 13,
      arrow = 14,
      question = 15,
      percent = 16,
      dot = 17,
    }

    /// <summary>
    /// Needs at least 18 sprites, in the order set by NumIndex.
    /// </summary>
    [SerializeField]
    private List<Sprite> numList;

    /// <summary>
    /// Display slots, left to right; their count caps how many characters can be shown.
    /// </summary>
    [SerializeField]
    private List<Image> imageList;

    [SerializeField]
    private Image criticalImage;

    [SerializeField]
    private Image coopDamageImage;

    /// <summary>
    /// Packed as 0xRRGGBBAA, the same layout the Color32 overload of SetNum builds.
    /// </summary>
    public const uint white = 0xFFFFFFFF;
    public const uint yellow = 0xFFCB5DFF;
    public const uint gray = 0x828282FF;
    public const uint damage = 0xF0F0F0FF;
    public const uint multi_damage = 0xFFA337FF;
    public const uint critical_damage = 0xFFDE00FF;
    public const uint heal = 0xA4FF29FF;
    public const uint sp = 0x6FC3FFFF;
    public const uint sp_damage = 0xF0F0F0FF;
    public const uint curse_damage = 0xF0F0F0FF;

    // 色のパターン(SetNumの色に渡す)
    public static class Pattern
    {
      public const uint Default = white;
    }

    // 数字を設定する
    // @return 数字の桁数
    public int SetNum(int num, uint uColor = white, int startIndex = 0)
    {
      // A negative number leaves every slot untouched and reports zero digits.
      if (num < 0)
      {
        return 0;
      }

      Color32 color = uColor.ToColor();
      char[] numChars = num.ToString().ToCharArray();
      int numCharLength = numChars.Length;

      // Slots before startIndex are never touched. For example 42 with startIndex 1 and four slots
      // shows '4' in slot 1 and '2' in slot 2, hides slot 3, and returns 2.
      for (int i = startIndex; i < imageList.Count; i++)
      {
        Image image = imageList[i];

        if (i < startIndex + numCharLength)
        {
          image.gameObject.SetActive(true);
          int number = int.Parse(numChars[i - startIndex].ToString());
          image.sprite = numList[number];
          image.color = color;
          image.SetNativeSize();
        }
        else
        {
          image.gameObject.SetActive(false);
        }
      }

      return numCharLength;
    }

    // 色をColor32で指定する(0xRRGGBBAAにしてSetNumへ)
    public int SetNum(int num, Color32 color, int startIndex = 0)
    {
      // Packs the channels into 0xRRGGBBAA; for example (255, 0, 0, 255) becomes 0xFF0000FF.
      return SetNum(num, (uint)(color.r << 24 | color.g << 16 | color.b << 8 | color.a), startIndex);
    }

    // 時間表記の場合（"0"の表示が必ず行われる）
    public int SetTimerNum(int num, uint uColor = white, int startIndex = 0)
    {
      if (num < 0)
      {
        return 0;
      }

      Color32 color = uColor.ToColor();
      char[] numChars = num.ToString().ToCharArray();
      int numCharLength = numChars.Length;
      // A single digit is shifted to slot 1 and slot 0 gets the zero sprite, so 7 reads as "07".
      if (numCharLength == 1)
      {
        startIndex = 1;
        imageList[0].sprite = numList[0];
        imageList[0].SetNativeSize();
      }

      // Unlike SetNum, this loop only sets slots and never hides the ones it does not use.
      for (int i = startIndex; i < imageList.Count; i++)
      {
        Image image = imageList[i];

        if (i < startIndex + numCharLength)
        {
          image.gameObject.SetActive(true);
          int number = int.Parse(numChars[i - startIndex].ToString());
          image.sprite = numList[number];
          image.color = color;
          image.SetNativeSize();
        }
      }

      return numCharLength;
    }

    public void SetGrayColor()
    {
      imageList.ForEach(i => i.color = Color.gray);
    }

    public void SetWhiteColor()
    {
      imageList.ForEach(i => i.color = Color.white);
    }

    // 記号を含む文字で設定する。
    public void SetNumStr(string numStr, uint uColor = white)
    {
      Color32 color = uColor.ToColor();
      char[] numChars = numStr.ToCharArray();
      int numCharLength = numChars.Length;

      // Always starts at slot 0 and hides every slot past the end of the string.
      for (int i = 0; i < imageList.Count; i++)
      {
        Image image = imageList[i];

        if (i < numCharLength)
        {
          SetCharStr(image, numChars[i]);
          image.gameObject.SetActive(true);
          image.color = color;
        }
        else
        {
          image.gameObject.SetActive(false);
        }
      }
    }

    private void SetCharStr(Image image, char c)
    {
      switch (c)
      {
        case ':':
          image.sprite = numList[(int)NumIndex.colon];
          break;

        case '-':
          image.sprite = numList[(int)NumIndex.minus];
          break;

        case '+':
          image.sprite = numList[(int)NumIndex.plus];
          break;

        case '/':
          image.sprite = numList[(int)NumIndex.slash];
          break;

        case '>':
          image.sprite = numList[(int)NumIndex.arrow];
          break;

        case '?':
          image.sprite = numList[(int)NumIndex.question];
          break;

        case '%':
          image.sprite = numList[(int)NumIndex.percent];
          break;

        case '.':
          image.sprite = numList[(int)NumIndex.dot];
          break;

        // Anything that is not one of the symbols above has to be a digit; any other character
        // makes int.Parse throw a FormatException.
        default:
          int number = int.Parse(c.ToString());
          image.sprite = numList[number];
          break;
      }

      image.SetNativeSize();
    }

    public void Reset()
    {
      // Hides every slot and puts each one back to white.
      imageList.ForEach(image =>
      {
        image.color = white.ToColor();
        image.gameObject.SetActive(false);
      });
    }
  }
}
