/*
 * Removes every character except ASCII letters, digits, spaces and hyphens, so "Niño-7!" becomes
 * "Nio-7", and returns null or empty input unchanged.
 */
using System;
using System.Text.RegularExpressions;

public static class StringExtensions
{
    public static String ToAlphaNumeric(this string data)
    {
        string cadenaLimpia = data;
        if (!String.IsNullOrEmpty(data))
        {
            var regex = new Regex("[^a-zA-Z0-9 -]");
            cadenaLimpia = regex.Replace(cadenaLimpia, "");
        }
        return cadenaLimpia;
    }
}
