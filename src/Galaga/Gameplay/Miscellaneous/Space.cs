/*
 * Scrolls this renderer's material texture downward at speed units per second by lowering the
 * texture offset each frame. Renderer.material gives this object its own material instance, so
 * other objects sharing the material are not scrolled.
 */
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Miscellaneous
{
    public class Space : MonoBehaviour
    {
        private Material material;
        private Vector2 offset;
        [SerializeField] private float speed = 1f;
        private void Start()
        {
            material = GetComponent<Renderer>().material;
        }

        private void Update()
        {
            offset.y -= speed * Time.deltaTime;
            material.mainTextureOffset = offset;
        }
    }
}
