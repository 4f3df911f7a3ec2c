/*
 * Plays the reward reveal screen: a closed chest that opens to show each granted item in turn.
 * Callers use the static Show, which fetches and shows the screen, stores the close callback and
 * queues the items. The first tap or back press opens the chest. Each item then runs a timed
 * routine of sound, chest opening, particles and text. After that, a tap reopens the chest for the
 * next item or, once the queue is empty, closes the chest and hides the screen, which calls the
 * callback. The back button is blocked while an item animates and allowed again once it can be
 * dismissed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.RewardBox;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public class GachaScreen : UIBaseScreen, IOnScreenInitialize
    {
        /// <summary>
        /// Wait after the item's texts appear before a tap or back press is taken again.
        /// </summary>
        private const float SAFE_PRESS_DELAY = 0.5f;

        private ServiceReference<ConfigService> configService;
        private ServiceReference<UIManager> uiManagerService;
        /// <summary>
        /// Items still to reveal; each Init refills it, and ShowGachaItem removes one per reveal.
        /// </summary>
        private Queue<GachaItemType> gachaItemQueue;
        /// <summary>
        /// One model per item type, built once in OnScreenInitialize and kept inactive until the
        /// chest shows it.
        /// </summary>
        private Dictionary<GachaItemType, GameObject> gachaModelDictionary = new Dictionary<GachaItemType, GameObject>();
        /// <summary>
        /// Holds only types whose config has an open particle effect; other types play no
        /// particles.
        /// </summary>
        private Dictionary<GachaItemType, ParticleController> gachaParticleDictionary = new Dictionary<GachaItemType, ParticleController>();

        [SerializeField]
        private Button gachaButton;
        [SerializeField]
        private Text tapToOpenText;
        [SerializeField]
        private Text gachaText;
        [SerializeField]
        private Text gachaDescriptionText;
        [SerializeField]
        private Transform rewardChestTransform;
        [SerializeField]
        private GameObject rewardBoxPrefab;

        /// <summary>
        /// Waited with WaitForRealSeconds: openFXDelay applies to the first item and reopenFXDelay
        /// to later ones, then textDelay passes before the texts appear.
        /// </summary>
        [SerializeField]
        private float textDelay = 0.5f;
        [SerializeField]
        private float openFXDelay = 1.5f;
        [SerializeField]
        private float reopenFXDelay = 0.75f;
        /// <summary>
        /// Sound delay for the first item only; later items play their sound at once.
        /// </summary>
        [SerializeField]
        private double firstGachaSoundDelay = 0.5;

        private RewardBoxVisual rewardBoxVisual;

        /// <summary>
        /// Set by each static Show and invoked from Hide(bool) whenever the screen hides.
        /// </summary>
        private System.Action onCloseCallback;

        #region routines

        private Routine showGachaItemRoutine;
        private Routine gachaAnimationRoutine;
        #endregion routines

        /// <summary>
        /// True from Init until the first item's open delay ends; it selects the first-item sound
        /// delay and the longer open delay.
        /// </summary>
        private bool openingFirstItem = false;

        #region IOnScreenInitialize

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            rewardBoxVisual = RewardBoxVisual.CreateInstance(rewardBoxPrefab, rewardChestTransform);


            // Builds one model, and optionally one particle effect, per enum value; Dictionary.Add
            // throws if two enum names share a value.
            foreach (GachaItemType gachaType in Enum.GetValues(typeof(GachaItemType)))
            {
                GachaItemConfig gachaItemConfig = configService.Reference.Config.GachaItemsConfig.GetGachaConfig(gachaType);
                GameObject gachaModelObject = Instantiate(gachaItemConfig.GachaVisualPrefab);

                gachaModelDictionary.Add(gachaType, gachaModelObject);
                gachaModelObject.transform.SetParent(transform);
                gachaModelObject.transform.localPosition = Vector3.zero;
                gachaModelObject.transform.localScale = Vector3.one;
                gachaModelObject.transform.localRotation = Quaternion.identity;
                // Models start inactive; the reward box receives the matching model when its item
                // is revealed.
                gachaModelObject.SetActive(false);

                if (gachaItemConfig.OpenParticleController != null)
                {
                    ParticleController gachaParticleController = Instantiate(gachaItemConfig.OpenParticleController.gameObject).GetComponent<ParticleController>();
                    gachaParticleDictionary.Add(gachaType, gachaParticleController);
                    gachaParticleController.transform.SetParent(transform);
                    gachaParticleController.transform.localPosition = Vector3.zero;
                    gachaParticleController.transform.localScale = Vector3.one;
                    gachaParticleController.transform.localRotation = Quaternion.identity;
                    gachaParticleController.Stop();
                    gachaParticleController.gameObject.SetActive(false);
                }
            }
        }
        #endregion IOnScreenInitialize

        #region public functions

        /// <summary>
        /// Looks the screen up by its registered name, shows it and casts it; both Show overloads
        /// do this before Init.
        /// </summary>
        private static GachaScreen GetAndShowGachaScreen()
        {
            ServiceReference<UIManager> uiManager = new ServiceReference<UIManager>();
            var screen = uiManager.Reference.GetScreenByName("GachaScreen");
            uiManager.Reference.ShowScreen(screen);
            return screen as GachaScreen;
        }

        /// <summary>
        /// Wraps the single item in a list and then follows the same path as the list overload.
        /// </summary>
        public static void Show(GachaItemType gachaType, System.Action onCloseCallback)
        {
            var screen = GetAndShowGachaScreen();
            screen.onCloseCallback = onCloseCallback;
            List<GachaItemType> gachaItems = new List<GachaItemType>();
            gachaItems.Add(gachaType);
            screen.Init(gachaItems);
        }

        public static void Show(List<GachaItemType> gachaTypes, System.Action onCloseCallback)
        {
            GachaScreen screen = GetAndShowGachaScreen();
            screen.onCloseCallback = onCloseCallback;
            screen.Init(gachaTypes);
        }
         
        private void Init(List<GachaItemType> gachaTypes)
        {
            gachaText.gameObject.SetActive(false);
            gachaDescriptionText.gameObject.SetActive(false);
            tapToOpenText.gameObject.SetActive(true);

            gachaItemQueue = new Queue<GachaItemType>(gachaTypes); 
            openingFirstItem = true;
            ResetAnimationRoutine();

            // The chest's look comes from the first item's config, so an empty list throws here.
            GachaItemConfig gachaItemConfig = configService.Reference.Config.GachaItemsConfig.GetGachaConfig(gachaTypes[0]);
            rewardBoxVisual.SetVisual(gachaItemConfig.GachaVisual); 
            rewardBoxVisual.CloseInstantly(); 
            
            // A tap and a back press both lead to OnFirstClickButton, which removes this listener
            // and blocks back before the first reveal.
            gachaButton.onClick.AddListener(OnFirstClickButton);
            uiManagerService.Reference.SetOnBackButtonPressed(OnFirstClickButton);
        }

        private void OnFirstClickButton()
        {
            gachaButton.onClick.RemoveAllListeners();
            uiManagerService.Reference.ClearOnBackButtonPressedEvent();
            uiManagerService.Reference.BlockBackButton();

            tapToOpenText.gameObject.SetActive(false);
            ShowGachaItem();
        }

        private void ReopenChest()
        {
            ResetAnimationRoutine();
            ShowGachaItem();
        }

        #endregion public functions

        #region private functions

        private IEnumerator ShowGachaItemEnumerator(GachaItemType gachaType)
        {
            GachaItemConfig gachaItemConfig = configService.Reference.Config.GachaItemsConfig.GetGachaConfig(gachaType);
           

            // Picks one of the item's sounds at random; the int overload of Random.Range excludes
            // its upper bound, so any index it returns is valid when GachaSounds is not empty.
            AudioContext gachaSound = gachaItemConfig.GachaSounds[UnityEngine.Random.Range(0,gachaItemConfig.GachaSounds.Length)];
            if (openingFirstItem)
            {
                audioService.Reference.PlaySound(gachaSound, firstGachaSoundDelay);
            }
            else
            {
                audioService.Reference.PlaySound(gachaSound, 0);
            }

            // The quantity prefixes the name only when it is above 1: quantity 50 gives "50 "
            // followed by the localized name, while quantity 1 shows the name alone.
            if (gachaItemConfig.Quantity > 1)
            {
                gachaText.text = gachaItemConfig.Quantity.ToString() + " ";
            }
            else
            {
                gachaText.text = string.Empty;
            }

            gachaText.text += localizationService.Reference.GetString(gachaItemConfig.NameKey);


            if (!string.IsNullOrEmpty(gachaItemConfig.OptionalDescriptionKey))
            {
                gachaDescriptionText.text = localizationService.Reference.GetString(gachaItemConfig.OptionalDescriptionKey);
            }
            else
            {
                gachaDescriptionText.text = string.Empty;
            }

            GameObject gachaVisual = gachaModelDictionary[gachaItemConfig.GachaType]; 
            rewardBoxVisual.OpenAndShowItem(gachaVisual);

             
         
            // openingFirstItem stays true through the first delay and is cleared only after it, so
            // every later item gets the shorter reopen delay.
            if (openingFirstItem)
            {
                yield return new WaitForRealSeconds(openFXDelay);
                openingFirstItem = false;
            }
            else
            {
                yield return new WaitForRealSeconds(reopenFXDelay);
            }
            ParticleController gachaParticleController;
            if (gachaParticleDictionary.TryGetValue(gachaItemConfig.GachaType, out gachaParticleController))
            {
                rewardBoxVisual.PlayEffect(gachaParticleController); 
            }
            yield return new WaitForRealSeconds(textDelay);

            gachaText.gameObject.SetActive(true);
            gachaDescriptionText.gameObject.SetActive(true);
            yield return new WaitForRealSeconds(SAFE_PRESS_DELAY);

            // The click and back handlers are added only at the end, so a tap during the animation
            // does nothing; OnGachaButtonClick removes both again.
            gachaButton.onClick.AddListener(OnGachaButtonClick);
            uiManagerService.Reference.SetOnBackButtonPressed(OnGachaButtonClick);
            uiManagerService.Reference.AllowBackButton();
        }

        public override void Show()
        {
            base.Show(); 
        }

        private void OnGachaButtonClick()
        {
            gachaText.gameObject.SetActive(false);
            gachaDescriptionText.gameObject.SetActive(false);

            gachaButton.onClick.RemoveAllListeners();

            uiManagerService.Reference.ClearOnBackButtonPressedEvent();
            uiManagerService.Reference.BlockBackButton();
            // Another queued item reopens the chest; an empty queue closes the chest and passes
            // Hide to run once closing finishes.
            if (gachaItemQueue.Count > 0)
            {
                ReopenChest();
            }
            else
            {
                rewardBoxVisual.Close(Hide);
            }
        }

        /// <summary>
        /// Re-allows the back button blocked by the last tap, then hides with events, which also
        /// runs the close callback.
        /// </summary>
        private void Hide()
        {
            uiManagerService.Reference.AllowBackButton();
            Hide(true);
        }

        private void ShowGachaItem()
        {
            // A reveal still running is stopped before the next starts, so only one reveal drives
            // the texts at a time.
            if (showGachaItemRoutine != null)
            {
                showGachaItemRoutine.Stop();
            }
            // Dequeue throws on an empty queue; callers reach this point only after Init filled
            // the queue or after checking that Count is above zero.
            showGachaItemRoutine = Routine.Start(ShowGachaItemEnumerator(gachaItemQueue.Dequeue()));
        }

        public override void Hide(bool dispatchEvents)
        {
            base.Hide(dispatchEvents);

            // The callback runs whatever dispatchEvents is; callers use it to grant rewards or to
            // change screens.
            if (onCloseCallback != null)
            {
                onCloseCallback();
            }
        }

        private void ResetAnimationRoutine()
        {
            if (gachaAnimationRoutine != null)
            {
                gachaAnimationRoutine.Stop();
            }
        }
        #endregion private functions
    }
}
