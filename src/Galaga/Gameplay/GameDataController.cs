/*
 * Exposes the GameData asset assigned to this component in the Unity inspector through a read-only
 * property.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay {
    public class GameDataController : MonoBehaviour {
        [SerializeField]
        private GameData gameData = default;
        public GameData GameData {
            get {
                return gameData;
            }
        }
    }
}
