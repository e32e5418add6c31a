/*
 * Single-character special-skill cut-in. Show activates the object and runs ShowInternal as a
 * coroutine. ShowInternal copies the face sprite and layout from the prefab's Spface Image into
 * three renderers, sets the title, skill name and combo-number sprites, and builds the combined
 * skill name and text lines. It then waits for the animation, hides the object and runs the
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.Battle;
using Core.Battle.Message;

using Shared;

namespace Scenes.Battle
{
  public class SpSkillCutIn : MonoBehaviour
  {
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private SpriteRenderer _skillTitleRenderer;
    [SerializeField]
    private SpriteRenderer _skillNameRenderer;
    [SerializeField]
    private SpriteRenderer _charaRenderer;
    [SerializeField]
    private SpriteRenderer _charaShadowRenderer;
    [SerializeField]
    private SpriteRenderer _charaLRenderer;
    [SerializeField]
    private TextMesh _spCombineName;
    [SerializeField]
    private SpriteRenderer _combiTitle;
    [SerializeField]
    private SpriteRenderer _combiNum;
    [SerializeField]
    private TextMesh _serif;
    [SerializeField]
    private TextMesh _name;
    [SerializeField]
    private TextMesh _description;
        
    public SpSkillCutIn()
    {
    }

    public void Show(
      GameObject prefab,
      string playerName, AllyUnit unit,
      string serif,
      List<SpSlitName> spSplitNames,
      Sprite skillTitleSprite,
      Sprite skillNameSprite, Sprite combiNumSprite, System.Action callback)
    {
      // Activation comes first because a coroutine cannot be started on an inactive GameObject.
      gameObject.SetActive(true);

      StartCoroutine(ShowInternal(prefab, playerName, unit, serif, spSplitNames, skillTitleSprite, skillNameSprite, combiNumSprite, callback));
    }

    private IEnumerator ShowInternal(
      GameObject prefab,
      string playerName, AllyUnit unit,
      string serif,
      List<SpSlitName> spSplitNames,
      Sprite skillTitleSprite,
      Sprite skillNameSprite, Sprite combiNumSprite, System.Action callback)
    {
      // キャラクター画像周りの情報の変更
      var spFaceSprite = prefab.FindDeep<Image>("Spface");
      var spFaceRect = spFaceSprite.GetComponent<RectTransform>();
      _charaRenderer.sprite = spFaceSprite.sprite;
      var charaTrans = _charaRenderer.GetComponent<Transform>();
      // Image ⇒ SpriteRendererへの補正
      charaTrans.localScale = spFaceRect.localScale;
      // Position is divided by 100, so (250, -80) becomes (2.5, -0.8). The shadow and the third
      // renderer get the same scale and position.
      charaTrans.localPosition = new Vector2(spFaceRect.localPosition.x / 100f, spFaceRect.localPosition.y / 100f);        

      _charaShadowRenderer.sprite = spFaceSprite.sprite;
      var charaShadowTrans = _charaShadowRenderer.GetComponent<Transform>();
      charaShadowTrans.localScale = spFaceRect.localScale;
      charaShadowTrans.localPosition = new Vector2(spFaceRect.localPosition.x / 100f, spFaceRect.localPosition.y / 100f);

      _charaLRenderer.sprite = spFaceSprite.sprite;
      var charaLTrans = _charaLRenderer.GetComponent<Transform>();
      charaLTrans.localScale = spFaceRect.localScale;
      charaLTrans.localPosition = new Vector2(spFaceRect.localPosition.x / 100f, spFaceRect.localPosition.y / 100f);

      // 武器タイプ画像の変更
      _skillTitleRenderer.sprite = skillTitleSprite;

      // スキル名画像の変更
      _skillNameRenderer.sprite = skillNameSprite;

      // 2回目の奥義は奥義の番号画像も切り替え
      if (combiNumSprite == null)
      {
        _combiTitle.gameObject.SetActive(false);
        _combiNum.gameObject.SetActive(false);
      }
      else
      {
        _combiTitle.gameObject.SetActive(true);
        _combiNum.sprite = combiNumSprite;
        _combiNum.gameObject.SetActive(true);
      }

      // 合体奥義
      if (spSplitNames.Count > 1)
      {
        // Each part is stored at its index field, which must be below spSplitNames.Count, while
        // parts are visited by order. The part whose unit_id matches the acting unit is wrapped in
        // a colour tag and the loop stops there, so parts later in order stay null and add nothing
        // to the text. For example, parts A, B and C with index and order 0, 1, 2, where this unit
        // owns B, give A followed by a coloured B and no C.
        string[] flagments = new string[spSplitNames.Count];
        var spSplitNames2 = spSplitNames.OrderBy(n => n.order).ToList();
        foreach(SpSlitName n in spSplitNames2)
        {
          if (n.unit_id != unit.id)
          {
            flagments[n.index] = n.sp_split_name;
          }
          else
          {
            flagments[n.index] = "<color=#FFD548>" + n.sp_split_name + "</color>";
            break;
          }
        }
        _spCombineName.text = string.Empty;
        foreach(string str in flagments)
        {
          _spCombineName.text += str;
        }
      }
      else
      {
        // With one part or none, the combined name is left empty.
        _spCombineName.text = string.Empty;
      }

      // テキスト情報の変更
      _serif.text = serif;
      // A player name P and a unit name U give PのUが奥義発動！
      _name.text = playerName + "の" + unit.name + "が奥義発動！";
      _description.text = unit.sp_ability.description;

      // Hiding and the callback come only after the animation wait ends.
      yield return Wait();

      gameObject.SetActive(false);
      if (callback != null)
      {
        callback();
      }
    }

    /// <summary>
    /// Skips one frame, then waits on animator layer 0 until normalizedTime, which defaults to 1.
    /// The method is public, so other coroutines can also wait on this cut-in's animation.
    /// </summary>
    public IEnumerator Wait(float normalizedTime = 1f)
    {
      yield return null;

      yield return new WaitForAnimation(_animator, 0, normalizedTime);
    }
  }
}
