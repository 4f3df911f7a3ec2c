/*
 * Switches a set of cheats on and off from one UI button. The first click makes the player
 * invulnerable and calls Cheat.IncreaseShots five times, and the next click only makes the player
 * vulnerable again. Clicks keep alternating from there.
 */
using Pelsara.Galaga.Gameplay.Cheat;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exposure for cheats.
/// </summary>
public class CheatButton : MonoBehaviour
{
    private Button button;
    private bool cheatOn = false;

    private void Awake()
    {
        this.button = GetComponent<Button>();
        this.button.onClick.AddListener(OnClickButton);
    }

    private void OnDestroy()
    {
        // Removes every listener on the button's click event, not only the one Awake added.
        this.button.onClick.RemoveAllListeners();
    }

    private void OnClickButton()
    {
        if (!this.cheatOn)
        {
            Cheat.MakePlayerInvulnerable();
            Cheat.IncreaseShots();
            Cheat.IncreaseShots();
            Cheat.IncreaseShots();
            Cheat.IncreaseShots();
            Cheat.IncreaseShots();
            this.cheatOn = true;
        }
        else
        {
            Cheat.MakePlayerVulnerable();
            this.cheatOn = false;
        }
    }
}
