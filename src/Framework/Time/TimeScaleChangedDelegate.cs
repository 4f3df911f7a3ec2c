/*
 * Handler type for time scale changes, receiving the controller and the scale value.
 */
namespace Pelsara.Framework.Time
{
    public delegate void TimeScaleChangedDelegate(ITimeScaleController timeScaleController, float timeScale);
}
