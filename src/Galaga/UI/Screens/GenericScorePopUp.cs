/*
 * Shows an integer score as plain text on the assigned label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public class GenericScorePopUp : MonoBehaviour
    {
        [SerializeField] private Text scoreLabel;

        public void ShowScore(int score)
        {
            scoreLabel.text = score.ToString();
        }
    }
}
