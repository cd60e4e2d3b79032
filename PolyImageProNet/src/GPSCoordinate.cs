/*
 * Holds an angle as degrees, minutes and seconds doubles; the constructor stores each argument as
 * given, with no range check or normalising.
 */
namespace PolyImageProNet
{
    public struct GPSCoordinate
    {
        public GPSCoordinate(double dDegrees, double dMinutes, double dSeconds)
        {
            degrees = dDegrees;
            minutes = dMinutes;
            seconds = dSeconds;
        }

        public double degrees;
        public double minutes;
        public double seconds;
    }
}
