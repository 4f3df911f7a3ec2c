/*
 * Shows the player ships as a looping horizontal carousel that the next and previous buttons
 * rotate. OnScreenInitialize wires the buttons and builds one item per configured ship: the
 * serialized item is reused for the first ship and cloned at fixed spacing for the rest. Show
 * refreshes each item, picks the ship to focus and snaps the carousel to it. Each click then
 * tweens the shared parent by one spacing, and UpdateItemPositions moves any item that drifts past
 * half the row to the other end, so the row never runs out. The player object is hidden while the
 * screen is shown.
 */
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Core;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.UI.Widgets;
using Pelsara.Implementation.Ads;
using Pelsara.Implementation.GameAnalytic;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.ShipSelect
{
    using DeltaDNA;
    public class PlayerShipSelectScreen : UIBaseScreen, IOnScreenInitialize
    {
        /// <summary>
        /// Local distance between neighbouring items along x, and also how far the carousel root
        /// moves per click.
        /// </summary>
        private const float SHIP_GRID_SPACING = 2000f;
        private const float GRID_MOVEMENT_DURATION = 0.8f;

        [SerializeField] private Button menuButton;
        [SerializeField] private MenuCurrencyDisplay menuCoinDisplay;
        [SerializeField] private ShipSelectData shipSelectData;
        [SerializeField] private Button nextShipButton;
        [SerializeField] private Button previousShipButton;

        private readonly ServiceReference<UIManager> uiManagerService = new ServiceReference<UIManager>();
        private readonly ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();
        private readonly ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();
        
        private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        
        private readonly ServiceReference<DeltaDnaGameAnalytic> gameAnalyticsService = new ServiceReference<DeltaDnaGameAnalytic>();
        private readonly ServiceReference<InAppPurchaseController> inAppService = new ServiceReference<InAppPurchaseController>();

        private int currentShipIndex;
        private readonly List<ShipSelectData> selectionItems = new List<ShipSelectData>();

        /// <summary>
        /// Carousel offset in item steps. Clicks keep growing or shrinking it and it is never
        /// wrapped, because the items wrap instead.
        /// </summary>
        private int selectionIndexUnclamped;
        private Tweener carouselTween;
        private Transform selectionItemsRoot;
        /// <summary>
        /// World position of the root when the items were built; UpdateItemPositions measures items
        /// against it.
        /// </summary>
        private Vector3 originalRootPosition;
        /// <summary>
        /// Width of the whole loop, item count times spacing. An item shifted by this amount lands
        /// at the far end with the same spacing to its neighbours.
        /// </summary>
        private float rowLength;

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            menuButton.onClick.AddListener(OnClickMenu);
            nextShipButton.onClick.AddListener(OnNextShipClick);
            previousShipButton.onClick.AddListener(OnPreviousShipClick);
            
            CreateShopItems();
        }

        private void CreateShopItems()
        {
            selectionItemsRoot = shipSelectData.transform.parent;
            originalRootPosition = selectionItemsRoot.position;

            var playerShips = configService.Reference.Config.PlayerShipsConfig.PlayerShipConfigs;
            for (var i = 0; i < playerShips.Count; i++)
            {
                ShipSelectData selectionItem = null;

                // Index 0 reuses the serialized item, so no clone is made for it. Every other ship
                // gets a clone placed i spacings to the right; for example, the third ship sits at
                // +4000 local x.
                if (i != 0)
                {
                    selectionItem = Instantiate(shipSelectData);
                    selectionItem.transform.SetParent(selectionItemsRoot);
                    selectionItem.transform.localPosition =
                        shipSelectData.transform.localPosition + Vector3.right * (SHIP_GRID_SPACING * i);
                    selectionItem.transform.localScale = shipSelectData.transform.localScale;
                }
                else
                {
                    selectionItem = shipSelectData;
                }

                selectionItems.Add(selectionItem);
            }

            for (var i = 0; i < selectionItems.Count; i++)
            {
                // Items and ship configs share indices, so item i shows config i.
                selectionItems[i].ShowShipData(playerShips[i]);
            }

            rowLength = selectionItems.Count * SHIP_GRID_SPACING;

            UpdateItemPositions();
        }

        public override void Show()
        {
            base.Show();
            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleAll);
            // Hidden while ships are browsed; Hide turns it back on.
            gameplayController.Reference.Player.gameObject.SetActive(false);
            
            for (var i = 0; i < selectionItems.Count; i++)
            {
                selectionItems[i].OnShow();
            }

            TrackScreenOpen();

            for (var i = 0; i < selectionItems.Count; i++)
            {
                selectionItems[i].EnableSelectionOrBuyButton();
            }

            inAppService.Reference.InitProducts();
            
            // The integer value of the ship type is used as the item index.
            currentShipIndex = (int) gameDataController.Reference.GameData.SelectedPlayerShip.PlayerShipType;
            selectionIndexUnclamped = 0;

            var playerShipConfigs = configService.Reference.Config.PlayerShipsConfig.PlayerShipConfigs;
            // If any configured ship's purchase ID is not owned yet, the focus goes to the first
            // such ship instead of the selected one.
            for (var i = 0; i < playerShipConfigs.Count; i++)
            {
                if (!inAppService.Reference.HasInAppPurchase(playerShipConfigs[i].PurchaseID))
                {
                    currentShipIndex = (int)playerShipConfigs[i].PlayerShipType;
                    break;
                }
            }

            // Negated so the root moves left by that many spacings. For index 2 the root goes to x
            // -4000, which lines item 2 (local 4000) up at x 0 in the root's parent.
            SetSelectionIndexInstant(-currentShipIndex);
        }

        public override void Hide(bool dispatchEvents = true)
        {
            base.Hide(dispatchEvents);
            gameplayController.Reference.Player.gameObject.SetActive(true);
        }

        private void TrackScreenOpen()
        {
            //Record analytics
            var gameEvent = new GameEvent("uiInteraction");
            gameEvent.AddParam("UIName", "selectShipShipSurrent");
            gameEvent.AddParam("UIAction", "flag");
            gameEvent.AddParam("UIType", "flag");
            gameEvent.AddParam("shipID", gameDataController.Reference.GameData.SelectedPlayerShip.PlayerShipType.ToString());
            gameAnalyticsService.Reference.RecordEvent(gameEvent);
        }

        private void OnClickMenu()
        {
            GoingToMenu();
                
            uiManagerService.Reference.ChangeScreenTo(ScreenName.Menu);
        }

        private void GoingToMenu()
        {
            gameAnalyticsService.Reference.RecordUIEvent("selectShipHome", "click", "button");
        }

        /// <summary>
        /// Back navigation records the same analytics event as the menu button, but only when the
        /// target is the menu.
        /// </summary>
        public override void OnBackPressed(string targetScreenName)
        {
            if (targetScreenName == ScreenName.Menu)
            {
                GoingToMenu();
            }
        }

        private void OnNextShipClick()
        {
            currentShipIndex++;
            
            // Going past the last item wraps to the first, matching the endless carousel.
            if (currentShipIndex >= selectionItems.Count)
            {
                currentShipIndex = 0;
            }
            
            // Moving to the next ship slides the row left by one spacing.
            UpdateSelectionIndex(-1);
            SelectionChange();
        }

        private void OnPreviousShipClick()
        {
            currentShipIndex--;
            
            if (currentShipIndex < 0)
            {
                currentShipIndex = selectionItems.Count - 1;
            }

            UpdateSelectionIndex(1);
            SelectionChange();
        }

        private void UpdateSelectionIndex(int indexChange)
        {
            selectionIndexUnclamped += indexChange;
            var unclampedScrollPosition = selectionIndexUnclamped * SHIP_GRID_SPACING;

            // Killing the running tween lets a quick second click retarget from the current
            // position instead of waiting for the first move to finish.
            carouselTween.Kill();
            // UpdateItemPositions runs on every tween update, so items wrap while the row is
            // moving rather than only at the end.
            carouselTween = selectionItemsRoot
                .DOLocalMoveX(unclampedScrollPosition, GRID_MOVEMENT_DURATION)
                .OnUpdate(UpdateItemPositions);

            // OutBack overshoots the target slightly before settling.
            carouselTween.SetEase(Ease.OutBack);
        }

        private void SetSelectionIndexInstant(int index)
        {
            carouselTween.Kill();
            selectionIndexUnclamped = index;
            var unclampedScrollPosition = selectionIndexUnclamped * SHIP_GRID_SPACING;
            var rootPosition = selectionItemsRoot.localPosition;
            rootPosition.x = unclampedScrollPosition;
            selectionItemsRoot.localPosition = rootPosition;
            // Items go back to their plain layout before wrapping again, which undoes wrap shifts
            // from earlier movement.
            for (var i = 0; i < selectionItems.Count; i++)
            {
                selectionItems[i].transform.localPosition = Vector3.right * (SHIP_GRID_SPACING * i);
            }

            UpdateItemPositions();
        }

        private void UpdateItemPositions()
        {
            var halfLength = rowLength / 2;
            for (var i = 0; i < selectionItems.Count; i++)
            {
                var current = selectionItems[i];
                // World distance from the root's starting point, divided by the item's world scale
                // so it can be compared with rowLength.
                var dif = current.transform.position.x - originalRootPosition.x;
                dif /= current.transform.lossyScale.x;

                // The extra 1 unit keeps an item sitting exactly half a row away from flipping
                // back and forth. Example with 4 ships: rowLength is 8000 and half is 4000. An
                // item at 4500 moves to -3500, while an item at 4000 stays where it is.
                if (dif > halfLength + 1f)
                {
                    current.transform.localPosition += Vector3.left * rowLength;
                }
                else if (dif < -halfLength - 1f)
                {
                    current.transform.localPosition += Vector3.right * rowLength;
                }
            }
        }

        private void SelectionChange()
        {
            for (var i = 0; i < selectionItems.Count; i++)
            {
                // Only the item at currentShipIndex is told it is selected.
                selectionItems[i].OnSelectionChange(i == currentShipIndex);
            }
        }

        private void OnDestroy()
        {
            menuButton.onClick.RemoveAllListeners();
            nextShipButton.onClick.RemoveAllListeners();
            previousShipButton.onClick.RemoveAllListeners();
        }
    }
}
