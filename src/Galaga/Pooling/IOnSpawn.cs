/*
 * Callback an object implements to react when it is spawned.
 */
namespace Pelsara.Galaga.Pooling
{
    public interface IOnSpawn
    {
        void OnSpawn();
    }
}
