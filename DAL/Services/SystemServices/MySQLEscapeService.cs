/*
 * Backslash-escapes double quotes, % and _ so LIKE matches them literally; a null input throws, so
 * callers pass empty strings instead.
 */
using System;
using System.Linq;

namespace DAL.Services.SystemServices
{
    internal class MySQLEscapeService
    {
        public string Escape(string input)
        {
            if (input.Contains("\"")) input = input.Replace("\"", "\\\"");
            if (input.Contains("%")) input = input.Replace("%", "\\%");
            if (input.Contains("_")) input = input.Replace("_", "\\_");

            return input;
        }
    }
}
