namespace Pelsara.Galaga
{
    /// <summary>
    /// The game's physics and render layers. PLAYER, ENEMY, UI and SHIP_RENDER_UI are layer
    /// numbers (for GameObject.layer and Physics.IgnoreLayerCollision); PLAYER_MASK is the bit mask
    /// of the player layer, for LayerMask tests.
    /// </summary>
    public static class Layers
    {
        public const int UI = 5;
        public const int PLAYER = 8;
        public const int ENEMY = 9;
        public const int SHIP_RENDER_UI = 10;

        public const int PLAYER_MASK = 1 << PLAYER;
    }
}
