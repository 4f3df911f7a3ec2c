/*
 * Draws a row of image blocks as an upgrade progress bar and places two particle effects on it.
 * SetBlockAmount rebuilds the blocks by cloning a template object and then recreates the effects;
 * the blocks exist only after it has been called. SetProgress, SetProjectedProgress and Blink each
 * store one value and repaint every block through UpdateProgress, so they can be called in any
 * order. ShowReadyEffect and ShowUpgradeEffect move an effect onto the last projected or last
 * filled block and restart it.
 */
#region Using Directives

using System.Collections.Generic;
using Pelsara.Galaga.Gameplay.Effect;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Pelsara.Galaga.UI.Screens
{
    public class UpgradeProgressDisplayUI : MonoBehaviour
    {
        [SerializeField] private GameObject spriteObject;
        [SerializeField] private Sprite defaultSprite;
        [SerializeField] private Sprite defaultLightSprite;
        [SerializeField] private Sprite progressSprite;
        [SerializeField] private Sprite projectedProgressSprite;
        [SerializeField] private ParticleController upgradeEffectPrefab;
        [SerializeField] private ParticleController readyEffectPrefab;
        
        private int blockAmount = 10;
        private List<Image> blocks = new List<Image>();
        
        /// <summary>
        /// These are counts of blocks, not indices: block i counts as filled when i &lt; progress,
        /// and as projected when i &lt; projectedProgress.
        /// </summary>
        private int progress;
        private int projectedProgress;
        
        /// <summary>
        /// When true, the blocks between progress and projectedProgress show the projected sprite.
        /// When false they show their default sprite, so toggling this value makes them flash.
        /// </summary>
        private bool blink;

        private ParticleController upgradeEffect;
        private ParticleController readyEffect;

        private void CreateBlocks()
        {
            spriteObject.SetActive(true); // turn it temporarely on don't be disabled in editor)
            
            for (int i = 0; i < blockAmount; i++)
            {               
                // Clones are made while the template is active, so they start active; the template
                // itself is switched off again below. SetParent with false keeps the template's
                // local layout values instead of its world position.
                GameObject clone = Instantiate(spriteObject);
                clone.transform.SetParent(transform, false);
                blocks.Add(clone.GetComponent<Image>());
                blocks[blocks.Count - 1].sprite = defaultSprite;
            }

            // A rebuild starts from zero, so callers must set progress again after changing the
            // block amount. New blocks all get defaultSprite until UpdateProgress applies the
            // alternating light sprite.
            progress = 0;
            projectedProgress = 0;

            spriteObject.SetActive(false);
            
            // Effects are created again on every rebuild; CreateEffects destroys the previous pair.
            CreateEffects();
        }

        private void CreateEffects()
        {
            if (upgradeEffect != null) Destroy(upgradeEffect.gameObject);
            if (readyEffect != null) Destroy(readyEffect.gameObject);

            upgradeEffect = Instantiate(upgradeEffectPrefab).GetComponent<ParticleController>();
            readyEffect = Instantiate(readyEffectPrefab).GetComponent<ParticleController>();
            
            upgradeEffect.transform.SetParent(transform, false);
            readyEffect.transform.SetParent(transform, false);

            upgradeEffect.Stop();
            readyEffect.Stop();
        }

        public void ShowReadyEffect()
        {
            readyEffect.Stop();
            // Expects projectedProgress from 1 up to the block count, since it indexes
            // blocks[projectedProgress - 1]. The effect becomes a child of that block, so it
            // follows the block's layout position.
            readyEffect.transform.SetParent(blocks[projectedProgress - 1].transform, false);
            readyEffect.Play();
        }

        public void ShowUpgradeEffect()
        {
            upgradeEffect.Stop();
            // Uses the same placement, but on the last filled block at index progress - 1.
            upgradeEffect.transform.SetParent(blocks[progress - 1].transform, false);
            upgradeEffect.Play();
        }

        private void DeleteBlocks()
        {
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                Destroy(blocks[i].gameObject);
            }
            
            blocks.Clear();
        }

        public void SetBlockAmount(int amount)
        {
            blockAmount = amount;
            // Old blocks are removed before new ones are made, so the list holds only the new set.
            DeleteBlocks();
            CreateBlocks();
        }

        public void SetProgress(int progress)
        {
            this.progress = progress;
            UpdateProgress();
        }
        
        public void SetProjectedProgress(int progress)
        {
            projectedProgress = progress;
            UpdateProgress();
        }

        public void Blink(bool blink)
        {
            this.blink = blink;
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            // Example with 10 blocks, progress 3 and projected 5: blocks 0 to 2 get
            // progressSprite, blocks 3 and 4 flash between projectedProgressSprite and their
            // default, and blocks 5 to 9 keep their default. If projectedProgress is not above
            // progress, the first branch never matches.
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                if (i <= projectedProgress - 1 && i > progress - 1)
                {
                    if (blink)
                    {
                        blocks[i].sprite = projectedProgressSprite;
                    }
                    else
                    {
                        blocks[i].sprite = GetDefaultSprite(i);
                    }
                }
                else if (i <= progress - 1)
                {
                    blocks[i].sprite = progressSprite;
                }
                else
                {
                    blocks[i].sprite = GetDefaultSprite(i);
                }
            }
        }

        private Sprite GetDefaultSprite(int index)
        {
            // Odd indices use the light sprite, so the empty blocks alternate: index 3 gets
            // defaultLightSprite and index 4 gets defaultSprite.
            return index % 2 == 1 ? defaultLightSprite : defaultSprite;
        }
    }
}
