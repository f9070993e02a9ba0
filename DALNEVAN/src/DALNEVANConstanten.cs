/*
 * Application-wide defaults: the XData application name, default lengths and radius, the sampling
 * step for curve points, and the transition curve type.
 */
using DALNEVAN.Klothoiden;

namespace DALNEVAN
{
    public static class DALNEVANConstanten
    {
        public static string ApplicationName = "COD_GLEISKURVE";
        public static double VorgabeVorbogenLänge = 5;
        public static double VorgabeRadius = 15;
        public static double MaxSegmentLength = 0.5;
        public static KlothoideTyp KlothoideTyp = KlothoideTyp.Klothoide;
    }
}
