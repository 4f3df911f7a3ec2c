using System.Globalization;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// A spline point that changes the speed of the ships passing it, read from "point:modifier",
    /// such as "3:1.5" for one and a half times the speed from point 3 on.
    /// </summary>
    public struct SpeedEventPointInfo
    {
        private int pointIndex;
        private float speedModifier;

        public SpeedEventPointInfo(string pointAndModifier)
        {
            string[] parts = pointAndModifier.Split(':');
            pointIndex = int.Parse(parts[0].Trim());
            speedModifier = parts.Length > 1 ? float.Parse(parts[1].Trim(), CultureInfo.InvariantCulture) : 1f;
        }

        public int PointIndex
        {
            get { return pointIndex; }
        }

        public float SpeedModifier
        {
            get { return speedModifier; }
        }
    }
}
