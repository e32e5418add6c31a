/*
 * Shows a catalog detail page and moves between entries with two arrow buttons. Init supplies the
 * scene and a loader callback, and SetData the ordered codes and the assets; both must run before
 * SetArrowButton. An arrow tap plays a page sound and runs an outgoing page animation. It then
 * calls the loader for the neighbouring code, waits until the scene reports it is ready and runs
 * the incoming animation, with the arrows disabled throughout. The protected helpers place, pose
 * and clear the character illustration.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog
{
  public class CatalogDetailView : BaseScript
  {

    [SerializeField]
    Button DetailRightArrow;
    [SerializeField]
    Button DetailLeftArrow;
    [SerializeField]
    protected ScrollRect descriptionScrool;
    [SerializeField]
    protected GameObject characterImage;
    [SerializeField]
    protected Text description;

    protected CatalogScene scene;

    protected SceneAssets assets;

    protected List<int> catalogCodes;

    protected Shared.IllustrationView illustrationView;

    protected UnityAction<int, bool> loadAssets;

    /// <summary>
    /// Looked up with GetComponent on every access, not stored.
    /// </summary>
    private Animator animator
    {
      get
      {
        return GetComponent<Animator>();
      }
    }

    public void Init(CatalogScene scene, UnityAction<int, bool> loadAssets)
    {
      this.scene = scene;
      this.loadAssets = loadAssets;
    }

    public void SetData(List<int> catalogCodes, SceneAssets assets)
    {
      this.catalogCodes = catalogCodes;
      this.assets = assets;
    }

    /// <summary>
    /// Indices wrap at both ends: with codes [5, 8, 9] and 5 selected, left goes to 9 and right to
    /// 8. A code not in the list leaves both indices at 0, so both arrows go to the first code.
    /// </summary>
    protected void SetArrowButton(int selectedCode)
    {
      int beforeNum = 0;
      int afterNum = 0;

      for (int i = 0; i < catalogCodes.Count; i++)
      {
        if (catalogCodes[i] == selectedCode)
        {
          beforeNum = (i - 1) >= 0 ? i - 1 : catalogCodes.Count - 1;
          afterNum = (i + 1) < catalogCodes.Count ? i + 1 : 0;
          break;
        }
      }

      DetailLeftArrow.SetListener(() =>
      {
        // Animstart takes 0 for the left arrow and 1 for the right one; any other value plays no
        // animation.
        StartCoroutine(Animstart(0, catalogCodes[beforeNum]));
      });

      DetailRightArrow.SetListener(() =>
      {
        StartCoroutine(Animstart(1, catalogCodes[afterNum]));
      });
    }

    IEnumerator Animstart(int nextPage, int nextUnitCode)
    {
      scene.criSource.Play((int)Jalriren.Cri.CriConsts.SeSystem.Page);

      App.layer.modal.ShowBlankModal();
      // アニメーション中(一旦タップ中は操作できないように)
      ChangeButtonsActive(false);

      // 前に戻る / 次に送る 等のアニメーションをリセットから開始する必要がある
      if (nextPage == 0)
      {
        // Starting at normalized time 0 restarts the clip, and one frame passes before waiting on
        // it.
        animator.Play("CurrentPageToRight", 0, 0);
        yield return null;
        yield return new WaitForAnimation(animator, 0, 1.0f);
      }
      else if (nextPage == 1)
      {
        animator.Play("CurrentPageToLeft", 0, 0);
        yield return null;
        yield return new WaitForAnimation(animator, 0, 1.0f);
      }

      // The loader gets false as its second argument. The loop then polls readyToShow each frame,
      // so the incoming animation starts only after the new page is loaded. Until then the
      // coroutine keeps waiting with the arrows disabled.
      loadAssets(nextUnitCode, false);
      // カタログページの読み込みが終わるまでwaitをかける
      while (!scene.readyToShow)
      {
        yield return null;
      }

      App.layer.modal.ShowBlankModal();
      // 前に戻る / 次に送る 等のアニメーションをリセットから開始する必要がある
      if (nextPage == 0)
      {
        animator.Play("NextPageFromLeft", 0, 0);
        yield return null;
        yield return new WaitForAnimation(animator, 0, 1.0f);
      }
      else if (nextPage == 1)
      {
        animator.Play("NextPageFromRight", 0, 0);
        yield return null;
        yield return new WaitForAnimation(animator, 0, 1.0f);
      }
      App.layer.modal.HideBlankModal();

      // アニメーション後(一旦読み込み後は操作できるように)
      ChangeButtonsActive(true);
    }

    void ChangeButtonsActive(bool isActive)
    {
      DetailLeftArrow.interactable = isActive;
      DetailRightArrow.interactable = isActive;
    }

    protected void SetIllustration(string illustrationPath)
    {
      var illustration = characterImage.AddPrefab(assets.Find<GameObject>(illustrationPath));
      this.illustrationView = illustration.AddComponent<Shared.IllustrationView>();
      this.illustrationView.Init();
    }

    protected void ShowCenter()
    {
      illustrationView.ShowCenter(IllustrationView.FaceType.None);
    }

    protected void ShowCatalog()
    {
      illustrationView.ShowCatalog(IllustrationView.FaceType.None);
    }

    /// <summary>
    /// Destroys every child of the character holder, including any illustration added by
    /// SetIllustration.
    /// </summary>
    protected void IllustrationClear()
    {
      foreach (Transform child in characterImage.transform)
      {
        Destroy(child.gameObject);
      }
    }

    public void ShowArrowButton()
    {
      DetailRightArrow.SetActive(true);
      DetailLeftArrow.SetActive(true);
    }

    public void HideArrowButton()
    {
      DetailRightArrow.SetActive(false);
      DetailLeftArrow.SetActive(false);
    }

    /// <summary>
    /// Virtual so that a subclass can clear more. This version removes the illustration and empties
    /// the description.
    /// </summary>
    public virtual void Clear()
    {
      IllustrationClear();
      description.text = string.Empty;
    }
  }
}
