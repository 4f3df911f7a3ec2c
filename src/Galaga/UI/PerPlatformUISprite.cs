/*
 * Picks the sprite and sizing for the running platform from a serialized list of per-platform
 * options. It applies them on Awake and from the inspector's Refresh menu item. ExecuteInEditMode
 * lets it run in the editor too, where Application.platform reports an editor platform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI
{
  [RequireComponent(typeof(Image))]
  [ExecuteInEditMode]
  public class PerPlatformUISprite : MonoBehaviour
  {
    [Serializable]
    private struct PlatformImageConfig
    {
      public RuntimePlatform Platform;
      public Sprite Sprite;
      public Vector2 overwriteSizeDelta;
      public bool setNativeSize;
    }

    [SerializeField]
    private PlatformImageConfig[] options;

    private Image image;
    private RuntimePlatform showingPlatform;

    private void Awake()
    {
      image = GetComponent<Image>();
      UpdateDisplay();
    }

    [ContextMenu("Refresh")]
    private void UpdateDisplay()
    {
      PlatformImageConfig textureForPlatform;
      if (GetTextureForCurrentPlatform(out textureForPlatform))
      {
        showingPlatform = Application.platform;
        image.sprite = textureForPlatform.Sprite;

        // Native size takes precedence over the override, and a zero overwriteSizeDelta keeps the
        // current RectTransform size.
        if (textureForPlatform.setNativeSize)
        {
          image.SetNativeSize();
        }
        else
        {
          if (textureForPlatform.overwriteSizeDelta != Vector2.zero)
          {
            image.rectTransform.sizeDelta = textureForPlatform.overwriteSizeDelta;
          }
        }
      }
    }

    private bool GetTextureForCurrentPlatform(out PlatformImageConfig config)
    {
      // The first option whose platform matches is used and later duplicates are ignored. When
      // nothing matches, a warning is logged and the image is left unchanged.
      for (int i = 0; i < options.Length; i++)
      {
        PlatformImageConfig imageConfig = options[i];
        if (imageConfig.Platform == Application.platform)
        {
          config = imageConfig;
          return true;
        }
      }

      Debug.LogWarning(string.Format("Can't found image for object {0} for platform {1}", gameObject, Application.platform), gameObject);
      config = default(PlatformImageConfig);
      return false;
    }
  }
}
