/*
 * Callback an object implements to react when it is despawned.
 */
namespace Pelsara.Galaga.Pooling
{
    public interface IOnDespawn
    {
        void OnDespawn();
    }
}
