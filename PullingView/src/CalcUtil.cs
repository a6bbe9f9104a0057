/*
 * Turns pulling-test figures into a safety factor: Alpha gives the rope angle, M_max the moment of
 * the peak pull, M_wind a wind moment, and SF their ratio. fmax fits the one free parameter of the
 * CalcPhi curve to recorded pairs of force in kilograms and a second value.
 */
using System;
using System.Collections.Generic;

namespace PullingView
{
    class CalcUtil
    {
        public static double Alpha(double rope_height, double anchtree_level, double anchtree_distance)
        {
            return Math.Atan((rope_height - anchtree_level) / anchtree_distance);
        }

        public static double RadToDeg(double rad)
        {

            double deg = (rad / Math.PI) * 180;
            // Wraps negative angles into the 0 to 360 range: -π/2 gives -90, then 270.
            if (deg < 0)
            {
                deg += 360;
            }
            return deg;
        }

        public static double M_max(double fmax, double rope_height, double alpha)
        {
            return fmax * rope_height * Math.Cos(alpha);
        }

        public static double M_wind(double crownarea, double windspeed, double dragfactor, double crown_center_height)
        {
            double rho = 1.2;
            return crownarea * (rho / 2) * windspeed * windspeed * dragfactor * crown_center_height;
        }

        public static double SF(double mmax, double mwind)
        {
            return mmax / mwind;
        }

        public static double fmax(List<Tuple<float, float>> dl)
        {
            if (dl.Count == 0) return 0;

            // The search starts at the last reading's force in newtons and steps upward by 50, so
            // 40000 tries span the start to start plus 1,999,950; smaller values are never tried.
            var init_fmax = Util.KgToN(dl[dl.Count - 1].Item1);
            var delta = 50;
            var best_fmax = init_fmax;
            var minerr = ErrorWhenFmaxIs(dl, init_fmax);

            for (var i = 0; i < 40000; i++)
            {
                var err = ErrorWhenFmaxIs(dl, init_fmax);
                // Strict less-than keeps the earliest candidate on ties, and the first pass equals
                // the initial score, so it changes nothing.
                if (err < minerr)
                {
                    best_fmax = init_fmax;
                    minerr = err;
                }
                init_fmax += delta;
            }

            return best_fmax;
        }

        public static double ErrorWhenFmaxIs(List<Tuple<float, float>> dl, double fmax)
        {
            double error = 0;
            for (var i = 0; i < dl.Count; i++)
            {
                var phi = CalcPhi(Util.KgToN(dl[i].Item1), fmax);
                // The score is the summed absolute gap between the curve at each force and that
                // reading's second value.
                error += Math.Abs(phi - dl[i].Item2);
            }
            return error;
        }

        public static double CalcPhi(double f, double fmax)
        {
            return 1.0 / 3.0 * Math.Tan((1.359064963305246 * (f / fmax))) + 0.5 * (f / fmax) * (f / fmax) - 0.1 * (f / fmax);
        }
    }
}
