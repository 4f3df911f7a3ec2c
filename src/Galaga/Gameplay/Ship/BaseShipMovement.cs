/*
 * Declares an empty component type with no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Pelsara.Galaga.Gameplay.Ship
{
    public class BaseShipMovement : MonoBehaviour
    {
    }
}
