/*
 * Keeps one PlayerSaveData in memory and stores it in PlayerPrefs under a single key, as JSON run
 * through an AES encryptor whose key is a constant joined to the device name. GetPlayerSaveData
 * loads lazily on its first call. Load reads, decrypts and parses the stored string, and puts
 * fresh data in its place when the string is absent, unreadable or of another version. Fresh data
 * is saved at once, and OnNewPlayerDataCreatedEvent tells listeners that it replaced what was
 * stored. Callers change the returned object in place and call Save to write it back.
 */
using Pelsara.Framework.External;
using System.Text;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
    public class PlayerSaveDataPlayerPrefsService : IPlayerSaveDataService
    {
        /// <summary>
        /// Raised after fresh data has replaced stored data, either in Load or when parsing fails;
        /// the field is already set by then, so handlers can call GetPlayerSaveData safely.
        /// </summary>
        public event VoidDelegate OnNewPlayerDataCreatedEvent;

        private const string PLAYER_PREF_SAVE_KEY = "PLAYER_DATA_KEY";
        private const string ENCRYPT_KEY = "ENCRYPT_KEY_PLACEHOLDER";

        private PlayerSaveData playerSaveData;
        /// <summary>
        /// Built on first use by DataEncryptor, never set directly.
        /// </summary>
        private IDataEncryptor dataEncryptor;

        /// <summary>
        /// The key includes SystemInfo.deviceName, so data saved under one device name is decrypted
        /// with a different key if that name changes; such failures land in the catch of
        /// LoadPlayerSaveDataFromPlayerPrefs.
        /// </summary>
        private IDataEncryptor DataEncryptor
        {
            get
            {
                if (dataEncryptor == null)
                {
                    dataEncryptor = new AESDataEncryptor(ENCRYPT_KEY + SystemInfo.deviceName);
                }
                return dataEncryptor;
            }
        }

        /// <summary>
        /// Loads only while nothing is cached; after that every caller gets the same object, so
        /// changes made through it reach storage on the next Save.
        /// </summary>
        public PlayerSaveData GetPlayerSaveData()
        {
            if (playerSaveData == null)
                Load();
            return playerSaveData;
        }

        /// <summary>
        /// Replaces the cached data on every call, even when data is already loaded.
        /// </summary>
        public void Load()
        {
            bool isNewPlayerData = false;
            if (PlayerPrefs.HasKey(PLAYER_PREF_SAVE_KEY))
            {
                playerSaveData = LoadPlayerSaveDataFromPlayerPrefs();
                // Parse failures are already handled inside the loader, which creates and
                // announces fresh data itself; this branch covers a null result that gets past it.
                if(playerSaveData == null)
                {
                    isNewPlayerData = true;
                    playerSaveData = CreateNewPlayerSaveData();
                }
            }
            else
            {
                isNewPlayerData = true;
                playerSaveData = CreateNewPlayerSaveData();
            }
            // Any saved version other than the current one is discarded, so progress is lost on
            // every version bump. This reset raises the new-data event too.
            if (playerSaveData.VersionNumber != PlayerSaveData.CURRENT_VERSION)
            {
                Debug.LogFormat("PlayerSaveData version changed from {0} to {1}, resetting PlayerSaveData", playerSaveData.VersionNumber, PlayerSaveData.CURRENT_VERSION);
                isNewPlayerData = true;
                playerSaveData = CreateNewPlayerSaveData();
            }
            // One dispatch covers all three replacement paths above: a missing key, a null load
            // and a version mismatch.
            if (isNewPlayerData)
                DispatchOnNewPlayerDataCreated();
        }

        /// <summary>
        /// Returns parsed data or, on any exception or unsuccessful parse, fresh data that has
        /// already been saved and announced.
        /// </summary>
        private PlayerSaveData LoadPlayerSaveDataFromPlayerPrefs()
        {
            var playerSaveData = default(PlayerSaveData);
            var playerDataString = PlayerPrefs.GetString(PLAYER_PREF_SAVE_KEY);
            try
            {
                playerDataString = DataEncryptor.DecryptString(playerDataString);
                // FromJson fills playerSaveData through ref and reports success; decryption
                // failures throw and go to the catch instead.
                bool success = JsonWrapper.FromJson(playerDataString, ref playerSaveData);
                if (!success)
                {
                    Debug.LogError("Could not load player data from player prefs, creating new");
                    playerSaveData = CreateNewPlayerSaveData();
                    DispatchOnNewPlayerDataCreated();
                }
            }
            catch
            {
                Debug.LogError("Could not load player data from player prefs, creating new");
                playerSaveData = CreateNewPlayerSaveData();
                DispatchOnNewPlayerDataCreated();
            }
            return playerSaveData;
        }

        /// <summary>
        /// Unlike Load, this raises no new-data event. CreateNewPlayerSaveData already saves, so
        /// the Save below writes the same data again.
        /// </summary>
        public void ResetPlayerData()
        {
            playerSaveData = CreateNewPlayerSaveData();
            Save();
        }

        /// <summary>
        /// The field is set before Save because Save serializes the field, not a parameter; without
        /// it the previous data would be written back.
        /// </summary>
        private PlayerSaveData CreateNewPlayerSaveData()
        {
            var playerSaveData = new PlayerSaveData();
            this.playerSaveData = playerSaveData;
            Save();
            return playerSaveData;
        }

        private void DispatchOnNewPlayerDataCreated()
        {
            if (OnNewPlayerDataCreatedEvent != null)
                OnNewPlayerDataCreatedEvent();
        }

        /// <summary>
        /// Writes the cached field, not a copy, so it needs data loaded or created first.
        /// </summary>
        public void Save()
        {
            string saveDataJson = JsonWrapper.ToJson(playerSaveData, true);
            saveDataJson = DataEncryptor.EncryptString(saveDataJson);

            PlayerPrefs.SetString(PLAYER_PREF_SAVE_KEY, saveDataJson);
        }
    }
}
