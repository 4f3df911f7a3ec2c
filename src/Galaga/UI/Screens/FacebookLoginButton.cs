/*
 * Drives a Facebook login button and keeps the saved player profile in step with the Facebook
 * account. A click logs in, or logs out if already logged in. After a successful login it asks for
 * publish permissions if they are missing, loads the user, friends and scores, and on a first-ever
 * social login shows the coin and warp capsule reward on the gacha screen. The reward is credited
 * and saved only when that screen closes. When the user information arrives, it merges the name,
 * id, picture and the higher score into the save data.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Implementation.GameAnalytic;
using Pelsara.Implementation.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
	public class FacebookLoginButton : MonoBehaviour
	{
		private ServiceReference<IFacebookService> facebookService;
		private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
		private ServiceReference<DeltaDnaGameAnalytic> gameAnalyticsService;
		private ServiceReference<ConfigService> configService;

		private Button button;

		private void Awake()
		{
			button = GetComponent<Button>();
			button.onClick.AddListener(OnClick);
		}

		private void OnEnable()
		{
			// Removing each handler before adding it keeps it registered once, however often the
			// object is enabled.
			facebookService.Reference.OnLocalUserLoadedSuccessEvent -= OnUserInformationLoaded;
			facebookService.Reference.OnLoginSuccessEvent -= OnLoginComplete;
			facebookService.Reference.OnLocalUserLoadedSuccessEvent += OnUserInformationLoaded;
			facebookService.Reference.OnLoginSuccessEvent += OnLoginComplete;
		}

		private void OnDestroy()
		{
			button.onClick.RemoveAllListeners();
			facebookService.CachedReference.OnLocalUserLoadedSuccessEvent -= OnUserInformationLoaded;
			facebookService.CachedReference.OnLoginSuccessEvent -= OnLoginComplete;
		}

		private void OnClick()
		{
			if (!facebookService.Reference.IsLoggedIn())
			{
				gameAnalyticsService.Reference.RecordUIEvent("highscoreFBConnect", "click", "button");
				facebookService.Reference.Login();
			}
			else
			{
				facebookService.Reference.Logout();
			}
		}

		private void OnLoginComplete()
		{
			// The handler unsubscribes itself, so it runs once per subscription; the next OnEnable
			// adds it again.
			facebookService.CachedReference.OnLoginSuccessEvent -= OnLoginComplete;

			// Check for publish permissions and request them half a second later.
			if (!facebookService.Reference.HasPublishPermissions())
			{
				Routine.WaitForSeconds(0.5f, facebookService.Reference.LoginWithPublishPermissions);
			}

			facebookService.Reference.LoadMyInfo();
			facebookService.Reference.LoadFriends();
			facebookService.Reference.LoadScores();

			PlayerSaveData saveData = playerSaveDataService.Reference.GetPlayerSaveData();

			if (!saveData.HasLoggedInOnSocialNetworkBefore())
			{
				GiveFirstLoginReward();
			}
		}

		private void GiveFirstLoginReward()
		{
			// These calls set the quantities the gacha screen displays for the two reward types;
			// the currency itself is added only in OnGachaClosed.
			configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.FacebookCoins).ForceQuantityTo(configService.Reference.Config.FacebookLoginCoinAmount);
			configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.FacebookWarpCapsules).ForceQuantityTo(configService.Reference.Config.FacebookLoginWarpCapsuleAmount);

			System.Collections.Generic.List<GachaItemType> gachaItems = new System.Collections.Generic.List<GachaItemType>(); 
			gachaItems.Add(GachaItemType.FacebookCoins);
			gachaItems.Add(GachaItemType.FacebookWarpCapsules);
			GachaScreen.Show(gachaItems, OnGachaClosed); 
		}

		private void OnGachaClosed()
		{
			PlayerSaveData saveData = playerSaveDataService.Reference.GetPlayerSaveData();
			// The first-login flag, both currency amounts and the save are all applied only after
			// the reward screen is closed.
			saveData.LoggedInOnSocialNetwork();
			saveData.Coins.AddAmount(configService.Reference.Config.FacebookLoginCoinAmount);
			saveData.WarpCapsules.AddAmount(configService.Reference.Config.FacebookLoginWarpCapsuleAmount);
			playerSaveDataService.Reference.Save();
		}

		private void OnUserInformationLoaded(FacebookUser facebookUser)
		{
			facebookService.CachedReference.OnLocalUserLoadedSuccessEvent -= OnUserInformationLoaded;

			UpdateLocalUserData();
		}
		 
		private void UpdateLocalUserData()
		{
			FacebookUser localUserData = playerSaveDataService.Reference.GetPlayerSaveData().PlayerUserData;
			FacebookUser facebookUserData = facebookService.Reference.CachedLocalUser;
			// Nothing is written or saved when the stored user already equals the Facebook user.
			if (!localUserData.Equals(facebookUserData))
			{
				// Update local user data with the updated facebook user data. 
				localUserData.Name = facebookUserData.Name;

				// Keeps the higher score in both places: a higher Facebook score overwrites the
				// local one, otherwise the local score is submitted. Local 500 and Facebook 300
				// submits 500; local 300 and Facebook 500 stores 500; equal scores are submitted.
				if (localUserData.Score < facebookUserData.Score)
				{
					localUserData.Score = facebookUserData.Score;
				}
				else
				{
					facebookService.Reference.SubmitHighscore(localUserData.Score);
				}

				localUserData.Id = facebookUserData.Id;
				localUserData.PictureUrl = facebookUserData.PictureUrl;
				playerSaveDataService.Reference.GetPlayerSaveData().SetUserData(localUserData);
				playerSaveDataService.Reference.Save();
			}
		}
	}
}
