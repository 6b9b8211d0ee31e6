/*
 * Formats a byte count as text with two decimals, either in a unit the caller picks or in the
 * largest unit that leaves a value above 1, with the unit name appended.
 */
using System;

public static class IntExtensions
{

    public enum SizeUnits
    {
        Byte, KB, MB, GB, TB, PB, EB, ZB, YB
    }

    public static string ToSize(this Int64 value, SizeUnits unit)
    {
        return (value / (double)Math.Pow(1024, (Int64)unit)).ToString("0.00");
    }

    public static string ToSize(this Int64 value)
    {
        double fileSize = (double)value;
        SizeUnits sizeUnit = SizeUnits.Byte;
        foreach (var unit in (SizeUnits[])Enum.GetValues(typeof(SizeUnits)))
        {
            var valueUnit = value / (double)Math.Pow(1024, (Int64)unit);
            // Strictly greater than 1, so 1536 gives KB 1.5 and then "1.50 KB", but exactly 1024
            // stays "1024.00 Byte", and 0 or 1 stops at once with "0.00 Byte" or "1.00 Byte".
            if (valueUnit > 1)
            {
                fileSize = valueUnit;
                sizeUnit = unit;
                continue;
            }
            break;
        }

        string result = (value / (double)Math.Pow(1024, (Int64)sizeUnit)).ToString("0.00");
        string name = Enum.GetName(typeof(SizeUnits), sizeUnit);
        result += " "+ name;
        return result;
    }
}
