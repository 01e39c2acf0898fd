/*
 * Pulls a COM port name out of free text.
 */
using System.Text.RegularExpressions;

namespace FenmeTec.CP
{
    public class cp_lib
    {
        public static string ExtractComPort(string input)
        {
            // For example, "USB Serial (COM12)" gives "COM12"; with no match the method returns a
            // fixed message, not null.
            Regex regex = new Regex(@"COM\d+");
            Match match = regex.Match(input);

            if (match.Success)
            {
                return match.Value;
            }
            else
            {
                return "No COM port found.";
            }
        }
    }
}
