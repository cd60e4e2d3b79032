/*
 * Holds a time as hours, minutes and seconds doubles; the constructor stores values unchecked, so
 * 90 minutes stays 90 rather than rolling over.
 */
namespace PolyImageProNet
{
    public struct GPSTime
    {
        public GPSTime(double dHours, double dMinutes, double dSeconds)
        {
            hours = dHours;
            minutes = dMinutes;
            seconds = dSeconds;
        }

        public double hours;
        public double minutes;
        public double seconds;
    }
}
