/*
 * Linearly rescales a value from one range to another.
 */
namespace FenmeTec.CP
{
    public static class CP_Math
    {
        // 매핑 함수
        public static double smap(double val, double imin, double imax, double omin, double omax)
        {
            // For example, smap(5, 0, 10, 0, 100) gives 50.
            return (val - imin) * (omax - omin) / (imax - imin) + omin;
        }
    }

}
