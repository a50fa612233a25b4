/*
 * Adds a dictionary extension that is true only when the key exists and its Option reports
 * HasValue; a missing key gives false instead of throwing.
 */
using System.Collections.Generic;

namespace CreateModule
{
    static class Extenders
    {
        internal static bool HasValue(
            this Dictionary<string, Option> options, string option)
        {
            return options.ContainsKey(option) && options[option].HasValue;
        }

    }
}
