/*
 * Animates a pooled floating score label. OnEnable clears the text, sets it to white and flattens
 * its scale to zero height. Show then counts the number up, bounces the scale open, drifts the
 * label upward and fades it out, and the end of the fade despawns it back to the pool.
 */
using DG.Tweening;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI
{
  public class FloatScore : MonoBehaviour
  {
    private Text text;
    private int currentValue;
    private RectTransform rectTransform;

    private void Awake()
    {
      text = GetComponent<Text>();
      rectTransform = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
      text.text = string.Empty;
      transform.localScale = new Vector3(1, 0, 1);
      currentValue = 0;
      text.color = Color.white;

      DOTween.Kill(this);
      DOTween.Kill(transform);
      DOTween.Kill(text);
    }

    private void OnDisable()
    {
      DOTween.Kill(this);
      DOTween.Kill(rectTransform);
      DOTween.Kill(text);
    }

    public void Show(int value)
    {
      // A zero value starts no tweens, so the label stays blank and is not despawned by this
      // class.
      if (value == 0)
        return;

      DOTween.To(() => currentValue, x => currentValue = x, value, 0.5f)
        .SetTarget(this).OnUpdate(UpdateValueDisplay);

      transform.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBounce);
      rectTransform.DOAnchorPosY(50, 0.5f).SetRelative().SetDelay(0.3f);
      // The fade begins at 0.75 s, after the 0.5 s count and scale have finished. Its completion
      // is the only route back to the pool.
      text.DOFade(0, 0.2f).SetDelay(0.75f).OnComplete(ReturnToPool);
    }

    private void ReturnToPool()
    {
      SimplePool.Despawn(gameObject);
    }

    private void UpdateValueDisplay()
    {
      text.text = $"{currentValue}";
    }
  }
}
