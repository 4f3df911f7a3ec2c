/*
 * Lets a pooled item restore its own state through ResetPoolItem.
 */
namespace Pelsara.Framework.Pooling
{
    public interface IPoolItemResettable
    {
        void ResetPoolItem();
    }
}
