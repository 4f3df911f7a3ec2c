/*
 * Flashes a highlight on all registered player ship materials by driving the shader's _Highlight
 * value along an animation curve, with a chosen color. Ships add and remove their renderer
 * material. Highlight restarts a single routine that updates every material each frame and resets
 * them all when it ends. Disabling the component stops the routine and resets the materials.
 */
using Pelsara.Framework.Routines;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerShipMaterialControl : MonoBehaviour
{
    private const string HIGHLIGHT_PROPERTY_NAME = "_Highlight";
    private const string HIGHLIGHT_COLOR_PROPERTY_NAME = "_HighlightColor";
    [SerializeField] private AnimationCurve highlightCurve;

    /// <summary>
    /// Renderer.material returns a per-renderer instance, so the highlight affects only these
    /// ships.
    /// </summary>
    private List<Material> materials = new List<Material>();
    private Routine highlightRoutine;
    private float time;

    public void AddShip(Pelsara.Galaga.Gameplay.Ship.Player.PlayerShip playerShip)
    {
        materials.Add(playerShip.PlayerShipRenderer.material);
    }

    public void RemoveShip(Pelsara.Galaga.Gameplay.Ship.Player.PlayerShip playerShip)
    {
        // Reset before removal so a ship that leaves mid-flash keeps no tint.
        ResetMaterial(playerShip.PlayerShipRenderer.material);
        materials.Remove(playerShip.PlayerShipRenderer.material);
    }

    public void Highlight(Color color)
    {
        // Only one flash runs at a time; a new call starts again from the beginning of the curve.
        if (highlightRoutine != null)
            highlightRoutine.Stop();

        highlightRoutine = Routine.Start(HighlightRoutine(color), this);
    }

    private IEnumerator HighlightRoutine(Color color)
    {
        time = 0;
        float highlightValue;
        // Runs for at least one frame, then stops after one second or once the curve gives zero or
        // less. For example, a curve that reaches zero at 0.4 ends the flash at about 0.4 seconds.
        do
        {
            highlightValue = highlightCurve.Evaluate(time);
            UpdateHighlightParameter(highlightValue, color);
            time += Time.deltaTime;
            yield return null;
        }
        while (time < 1 && highlightValue > 0);

        // Writes 0 and white to every material once the loop exits.
        ResetMaterials();
    }

    private void UpdateHighlightParameter(float value, Color color)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].SetFloat(HIGHLIGHT_PROPERTY_NAME, value);
            materials[i].SetColor(HIGHLIGHT_COLOR_PROPERTY_NAME, color);
        }
    }

    private void ResetMaterials()
    {
        for (int i = 0; i < materials.Count; i++)
        {
            ResetMaterial(materials[i]);
        }
    }

    private void ResetMaterial(Material material)
    {
        material.SetFloat(HIGHLIGHT_PROPERTY_NAME, 0);
        material.SetColor(HIGHLIGHT_COLOR_PROPERTY_NAME, Color.white);
    }

    private void OnDisable()
    {
        // Stopping first keeps the routine from writing the highlight again after the reset.
        if (highlightRoutine != null)
            highlightRoutine.Stop();

        ResetMaterials();
    }
}
