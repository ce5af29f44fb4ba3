// Stand-in for the maker's core library Ixsato.Core (not available here): its text helpers.
// Only the two extensions the licence control (Ixsato.Licence.UI.WPF) calls.
using System;

namespace Ixsato.Core.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Trims the text; null, empty or blank text gives null.
        /// </summary>
        public static string TrimSafe(this string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : text.Trim();
        }

        /// <summary>
        /// Time left until the date, in whole days ("12 days left"), or "expired" once it is past.
        /// </summary>
        public static string ToRemainingText(this DateTime date)
        {
            TimeSpan remaining = date - DateTime.Now;
            if (remaining < TimeSpan.Zero)
                return "expired";
            return remaining.Days == 1 ? "1 day left" : $"{remaining.Days} days left";
        }
    }
}
