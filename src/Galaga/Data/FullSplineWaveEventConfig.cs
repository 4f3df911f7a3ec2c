/*
 * Declares a WaveEventConfig subtype that adds no members of its own.
 */
namespace Pelsara.Galaga.Data
{
    public class FullSplineWaveEventConfig : WaveEventConfig
    {
    }
}
