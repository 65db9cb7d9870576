// Stand-in for Enviro's time and location settings: the date, clock and place the game sets, and the sun's height they give.
using System;

[Serializable]
public class EnviroTime
{
    private const double Deg = Math.PI / 180.0;

    public int Years;
    public int Days;
    public int Hours;
    public int Minutes;
    public int Seconds;
    public int DaysInYear = 365;
    public int utcOffset;
    public float Latitude;
    public float Longitude;

    // The sun's altitude for this date, clock and place: 0 straight below, 0.5 on the horizon, 1 straight above.
    public float solarTime
    {
        get
        {
            double clock = Hours + Minutes / 60.0 + Seconds / 3600.0;
            double hourAngle = (clock - utcOffset + Longitude / 15.0 - 12.0) * 15.0 * Deg;
            double declination = -23.44 * Deg * Math.Cos(2.0 * Math.PI * (Days + 10) / DaysInYear);
            double latitude = Latitude * Deg;
            double sinAltitude = Math.Sin(latitude) * Math.Sin(declination)
                + Math.Cos(latitude) * Math.Cos(declination) * Math.Cos(hourAngle);
            return (float)(Math.Asin(sinAltitude) / Math.PI + 0.5);
        }
    }
}
