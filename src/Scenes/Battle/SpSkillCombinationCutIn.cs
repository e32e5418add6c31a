/*
 * Plays a combined special-skill cut-in for several characters at once. Show copies each
 * character's face sprite and RectTransform layout from its prefab into the i-th character and
 * shadow renderers, sets the i-th background texture, then waits for the animator and hides
 * itself. UnitNum reports how many character slots the instance has, and the controller matches
 * that number against the character count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Core;

namespace Scenes.Battle
{
    public class SpSkillCombinationCutIn : BattleBaseScript
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private List<SpriteRenderer> _charaRenderers;
        [SerializeField]
        private List<SpriteRenderer> _charaShadowRenderers;
        [SerializeField]
        private List<MeshRenderer> _bgRenderers;
        
        public SpSkillCombinationCutIn()
        {
        }

        public IEnumerator Show(List<GameObject> prefabs, List<Sprite> bgSprites)
        {
            var cutInObject = gameObject;
            cutInObject.SetActive(true);
            // The i-th prefab, background and renderers are paired by index. _charaRenderers,
            // _charaShadowRenderers, _bgRenderers and bgSprites therefore each need at least
            // prefabs.Count entries.
            for (int i = 0; i < prefabs.Count; i++)
            {
                // キャラ顔
                var spface = prefabs[i].FindDeep<Image>("Spface");
                var spfaceRect = spface.GetComponent<RectTransform>();
                var characRenderer = _charaRenderers[i];
                characRenderer.sprite = spface.sprite;
                var charaTransform = characRenderer.GetComponent<Transform>();
                // Image ⇒ SpriteRendererへの補正
                charaTransform.localScale = spfaceRect.localScale;
                // Scale is copied unchanged and position is divided by 100, so a face at (250,
                // -80) in the prefab sits at (2.5, -0.8) on the renderer.
                charaTransform.localPosition = new Vector2(spfaceRect.localPosition.x / 100f, spfaceRect.localPosition.y / 100f);
                
                // キャラ顔(影)
                var characShadowRenderer = _charaShadowRenderers[i];
                characShadowRenderer.sprite = spface.sprite;
                var charaShadowTransform = characShadowRenderer.GetComponent<Transform>();
                // Image ⇒ SpriteRendererへの補正
                charaShadowTransform.localScale = spfaceRect.localScale;
                charaShadowTransform.localPosition = new Vector2(spfaceRect.localPosition.x / 100f, spfaceRect.localPosition.y / 100f);

                // 背景
                var bg = bgSprites[i];
                // Only the first material's _MainTex is replaced with the background sprite's
                // texture.
                _bgRenderers[i].materials[0].SetTexture("_MainTex", bg.texture);
            }
            
            // 演出の終了を待つ
            yield return new WaitForAnimation(_animator, 0, 1f);

            // Hiding happens only after the wait on animator layer 0 reaches normalized time 1.
            cutInObject.SetActive(false);
        }

        public int UnitNum()
        {
            return _charaRenderers.Count;
        }
    }
}
