/*
 * Shows a turn number with digit sprites. It uses one digit slot for turns up to 9 and two slots
 * for larger ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.Cri;

using Core;
using Core.Battle;
using Core.Battle.Message;

using Shared;

namespace Scenes.Battle
{
  public class TurnRestrictionsCutIn : BattleBaseScript
  {
    [SerializeField]
    private List<Sprite> numbers;
    [SerializeField]
    private GameObject num1;
    [SerializeField]
    private SpriteRenderer num1_1;
    [SerializeField]
    private GameObject num2;
    [SerializeField]
    private SpriteRenderer num2_1;
    [SerializeField]
    private SpriteRenderer num2_2;

    public TurnRestrictionsCutIn()
    {
    }

    public void Init(int turn)
    {
      int num = turn;
      int[] digits = new int[2];
      // The ones and tens digits are taken with % 10, so turn 15 gives 5 and 1, and num2_1 shows 1
      // while num2_2 shows 5. Only two digits are kept, so 123 shows as 23. The numbers list needs
      // sprites for digits 0 to 9.
      digits[0] = num % 10;
      num /= 10;
      digits[1] = num % 10;
      num /= 10;
      if (turn > 9)
      {
        num1.SetActive(false);
        num2.SetActive(true);
        num2_1.sprite = numbers[digits[1]];
        num2_2.sprite = numbers[digits[0]];
      }
      else
      {
        num1.SetActive(true);
        num2.SetActive(false);
        num1_1.sprite = numbers[digits[0]];
      }
    }
  }
}
