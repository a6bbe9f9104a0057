namespace PullingView
{
    static class Util
    {
        /// <summary>Standard gravity, m/s².</summary>
        const double g = 9.80665;

        /// <summary>A reading in kilograms-force as newtons.</summary>
        public static double KgToN(double kg)
        {
            return kg * g;
        }
    }
}
