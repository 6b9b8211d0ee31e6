/*
 * Converts a UTC instant to the "Romance Standard Time" zone, either for a value passed in or for
 * the current moment through Now. Each call looks the zone up again, and FindSystemTimeZoneById
 * throws TimeZoneNotFoundException where the host does not know that id.
 */
using System;

public static class DateTimeExtensions
{
    public static DateTime GetRomanceStandardTime(this DateTime horaUTC)
    {
        TimeZoneInfo zonaHorariaCentroEuropeo = TimeZoneInfo.FindSystemTimeZoneById("Romance Standard Time");
        // ConvertTimeFromUtc throws ArgumentException for a Local-kind value and treats
        // Unspecified as UTC.
        DateTime horaCasteCentroEuropeo = TimeZoneInfo.ConvertTimeFromUtc(horaUTC, zonaHorariaCentroEuropeo);
        return horaCasteCentroEuropeo;
    }
}

namespace System.IO
{
    public static class TALDALIORomanceDateTime
    {
        public static DateTime Now
        {
            get
            {
                TimeZoneInfo zonaHorariaCentroEuropeo = TimeZoneInfo.FindSystemTimeZoneById("Romance Standard Time");
                DateTime horaUTC = DateTime.UtcNow;
                DateTime horaCasteCentroEuropeo = TimeZoneInfo.ConvertTimeFromUtc(horaUTC, zonaHorariaCentroEuropeo);
                return horaCasteCentroEuropeo;
            }
        }
    }
}
