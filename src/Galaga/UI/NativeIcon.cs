/*
 * On each enable, shows the assigned sprite at its native pixel size, or disables the Image
 * entirely when no sprite is set, so no empty rectangle is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI
{
  [RequireComponent(typeof(Image))]
  public class NativeIcon : MonoBehaviour
  {
    [SerializeField]
    private Sprite androidIcon;

    [SerializeField] 
    private Sprite iOSIcon;

    private Image image;

    private void Awake()
    {
      image = GetComponent<Image>();
    }

    private void OnEnable()
    {
      image.sprite = androidIcon;

      if (image.sprite == null)
      {
        image.enabled = false;
        return;
      }

      image.enabled = true;
      image.SetNativeSize();
    }
  }
}
