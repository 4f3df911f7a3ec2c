/*
 * Keeps the splash object alive across the load of the Main scene, then waits a minimum real time
 * and fades its graphics out. It then disables its collider and waits for the splash music to
 * finish. Last, it starts the menu music on the scene's StageAudio and destroys itself.
 */
using Pelsara.Framework.Routines;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private AudioSource splashMusic;
    [SerializeField]
    private float minimalLoadingTime = 3f;
    [SerializeField]
    private float fadeDuration = 0.3f;

    private void Awake()
    {
        DontDestroyOnLoad(this);
        Routine.Start(LoadingEnumerator(), this);
    }

    private IEnumerator LoadingEnumerator()
    {
        // Required to make sure everything is set in the new scene.
        yield return new WaitForSeconds(1);

        SceneManager.LoadScene("Main");

        yield return new WaitForRealSeconds(minimalLoadingTime);

        Graphic[] graphics = GetComponentsInChildren<Graphic>();

        for (int i = 0; i < graphics.Length; i++)
        {
            graphics[i].CrossFadeAlpha(0, fadeDuration, false);
        }

        // This wait uses scaled time, like the first wait, so the fade duration is measured in
        // game time.
        yield return new WaitForSeconds(fadeDuration);

        GetComponentInChildren<Collider>().enabled = false;

        while (splashMusic.isPlaying)
        {
            yield return null;
        }

        FindObjectOfType<Pelsara.Galaga.Audio.StageAudio>().PlayMenuMusic();
        Destroy(gameObject);
    }
}
