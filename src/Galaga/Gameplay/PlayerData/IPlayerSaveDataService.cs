/*
 * Loads, saves, exposes and resets PlayerSaveData, and raises an event when new player data is
 * created.
 */
namespace Pelsara.Galaga.Gameplay.PlayerData
{
    public interface IPlayerSaveDataService
    {
        event VoidDelegate OnNewPlayerDataCreatedEvent;
        void Load();
        void Save();
        PlayerSaveData GetPlayerSaveData();
        void ResetPlayerData();
    }

    public delegate void VoidDelegate();
}
