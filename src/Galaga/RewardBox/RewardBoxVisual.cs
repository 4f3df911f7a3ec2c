/*
 * Drives a reward box model. It picks a material for a GachaVisual value, scrolls a reflection
 * texture on every mesh renderer each frame, plays the box's open and close clips, and parents an
 * item and a particle effect under the box. Update writes the texture offset through each
 * renderer's material, which makes per-renderer copies, and sets materialsInstanced.
 * AssignMaterial destroys those copies before assigning a shared material and clears the flag, and
 * both SetVisual and OnDestroy go through it. OpenAndShowItem and Close first hide whatever item
 * and effect were shown before.
 */
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay.Effect;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.RewardBox
{
    public class RewardBoxVisual : MonoBehaviour
    {
        /// <summary>
        /// Inspector pairing of one visual value with its material. GetMaterialFromVisual uses the
        /// first matching entry in list order.
        /// </summary>
        [Serializable]
        private class VisualToMaterialEntry
        {
            public GachaVisual gachaVisual;
            public Material material;
        }

        private const string CLOSED_IDLE_CLIP_NAME = "RewardBoxClosedIdle";
        private const string OPEN_IDLE_CLIP_NAME = "RewardBoxOpenIdle";
        private const string OPEN_ANIMATION = "RewardBoxOpen";
        private const string CLOSE_CLICK_ANIMATION = "RewardBoxClick";
        private const string REFLECTION_TEXTURE_NAME = "_ReflectionTexture";
        /// <summary>
        /// Scroll rates in texture units per real second. Each second the offset moves by -0.15 in
        /// x and 0.05 in y, whatever the time scale.
        /// </summary>
        private const float REFLECTION_SCROLL_X_SPEED = -0.15f;
        private const float REFLECTION_SCROLL_Y_SPEED = 0.05f;

        [SerializeField]
        private List<VisualToMaterialEntry> visualToMaterialEntries;
        [SerializeField]
        private Animation animation;
        [SerializeField]
        private Transform itemTransform;

        private GameObject shownItem;
        private ParticleController shownParticleController;

        /// <summary>
        /// Filled on the first read of MeshRenderers and never refreshed after that, so renderers
        /// added under the box later are not included.
        /// </summary>
        private MeshRenderer[] meshRenderers;
        private Vector2 textureOffset;
        /// <summary>
        /// True once Update has made per-renderer material copies that AssignMaterial must destroy.
        /// </summary>
        private bool materialsInstanced;

        private MeshRenderer[] MeshRenderers
        {
            get
            {
                if (this.meshRenderers == null)
                {
                    this.meshRenderers = GetComponentsInChildren<MeshRenderer>();
                }

                return this.meshRenderers;
            }
        }

        /// <summary>
        /// Instantiates the prefab and resets its local transform under the parent. The prefab
        /// needs a RewardBoxVisual on its root, or GetComponent returns null and the transform
        /// calls fail.
        /// </summary>
        public static RewardBoxVisual CreateInstance(GameObject rewardBoxPrefab, Transform parentTransform)
        {
            RewardBoxVisual instance = Instantiate(rewardBoxPrefab).GetComponent<RewardBoxVisual>();
            instance.transform.SetParent(parentTransform);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
            return instance;
        }

        public void SetVisual(GachaVisual gachaVisual)
        {
            // A visual with no entry yields null, and that null is assigned as it is.
            Material materialFromVisual = GetMaterialFromVisual(gachaVisual);

            AssignMaterial(materialFromVisual);
        }

        private Material GetMaterialFromVisual(GachaVisual gachaVisual)
        {
            for (int i = 0; i < visualToMaterialEntries.Count; i++)
            {
                if (visualToMaterialEntries[i].gachaVisual == gachaVisual)
                {
                    return visualToMaterialEntries[i].material;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets sharedMaterial, so any other object using that material asset changes too. The
        /// per-renderer copies Update made are destroyed first.
        /// </summary>
        private void AssignMaterial(Material material)
        {
            for (int i = 0; i < MeshRenderers.Length; i++)
            {
                if (this.materialsInstanced)
                {
                    Destroy(MeshRenderers[i].sharedMaterial);
                }
                MeshRenderers[i].sharedMaterial = material;
            }
            // Cleared after the loop, so the next Update marks the newly assigned materials as
            // copied again.
            this.materialsInstanced = false;
        }

        private void Update()
        {
            // The % 1 keeps the offset bounded. Because the x speed is negative, x stays in (-1,
            // 0]: after 10 seconds x is -1.5 % 1 = -0.5, while y is 0.5.
            textureOffset.x = (textureOffset.x + (Time.unscaledDeltaTime * REFLECTION_SCROLL_X_SPEED)) % 1f;
            textureOffset.y = (textureOffset.y + (Time.unscaledDeltaTime * REFLECTION_SCROLL_Y_SPEED)) % 1f;

            for (int i = 0; i < MeshRenderers.Length; i++)
            {
                // Reading .material creates a per-renderer copy on first access, so this offset
                // does not reach sharedMaterial, while later SetVisual calls destroy that copy and
                // replace the renderer's material.
                MeshRenderers[i].material.SetTextureOffset(REFLECTION_TEXTURE_NAME, textureOffset);
            }
            // Set every frame, telling AssignMaterial that the renderers now hold copies it must
            // destroy.
            this.materialsInstanced = true;
        }

        private void OnDestroy()
        {
            // Passing null destroys the per-renderer copies and leaves the renderers without a
            // material.
            AssignMaterial(null);
        }

        /// <summary>
        /// Playing and then sampling the closed idle clip applies its pose in the same frame,
        /// before the open idle clip is requested.
        /// </summary>
        public void OpenInstantly()
        {
            this.animation.Play(CLOSED_IDLE_CLIP_NAME);
            this.animation.Sample();
            this.animation.Play(OPEN_IDLE_CLIP_NAME, false, null);
        }

        public void CloseInstantly()
        {
            this.animation.Play(CLOSED_IDLE_CLIP_NAME, false, null);
        }

        /// <summary>
        /// Only the latest item is tracked. It is reparented to itemTransform, has its local
        /// transform reset and is shown before the open clip starts.
        /// </summary>
        public void OpenAndShowItem(GameObject item)
        {
            ResetItems();

            this.shownItem = item;
            this.shownItem.transform.SetParent(this.itemTransform);
            this.shownItem.transform.localPosition = Vector3.zero;
            this.shownItem.transform.localScale = Vector3.one;
            this.shownItem.transform.localRotation = Quaternion.identity;
            this.shownItem.SetActive(true);

            // When the open clip finishes, OpenAnimationFinished starts the open idle clip.
            Routine.Start(this.animation.Play(OPEN_ANIMATION, false, OpenAnimationFinished));
        }

        /// <summary>
        /// Only one effect is tracked. A later call replaces the reference, so ResetItems then
        /// hides only the newest effect.
        /// </summary>
        public void PlayEffect(ParticleController particleController)
        {
            this.shownParticleController = particleController;
            this.shownParticleController.transform.SetParent(this.transform);
            this.shownParticleController.transform.localPosition = Vector3.zero;
            this.shownParticleController.transform.localScale = Vector3.one;
            this.shownParticleController.transform.localRotation = Quaternion.identity;
            this.shownParticleController.gameObject.SetActive(true);
            this.shownParticleController.PlayUnscaled();
        }

        /// <summary>
        /// Hides the last item and effect but neither destroys nor unparents them, and the
        /// references are kept.
        /// </summary>
        private void ResetItems()
        {
            if (this.shownItem != null)
            {
                this.shownItem.SetActive(false);
            }

            if (this.shownParticleController != null)
            {
                this.shownParticleController.gameObject.SetActive(false);
            }
        }

        private void OpenAnimationFinished()
        {
            Routine.Start(this.animation.Play(OPEN_IDLE_CLIP_NAME, false, null));
        }

        /// <summary>
        /// Hides the item and effect before the click clip; onClosed runs when that clip finishes.
        /// </summary>
        public void Close(Action onClosed)
        {
            ResetItems();

            Routine.Start(this.animation.Play(CLOSE_CLICK_ANIMATION, false, onClosed));
        }
    }
}
