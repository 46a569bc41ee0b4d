/*
 * Turns timestamps into localized relative labels and computes elapsed time, after first shifting
 * each value by the saved seconds offset. ToRelativeTimeString picks seconds, minutes, hours,
 * "yesterday" or a full date from the elapsed interval, and gets each unit's word from
 * GetPluralForm with translated forms. Elapsed time is measured against local or UTC now, chosen
 * by the value's Kind.
 */
using System;
using System.Globalization;

namespace ZenreMex.Utils.Extensions
{
    public static class DateTimeExtension
    {
        public static string ToRelativeTimeString(this DateTime value, bool realOldDate = false)
        {
            try
            {
                // The offset is applied before any branch, so the realOldDate format also shows
                // the shifted time.
                value = value.AddSeconds(SettingsSaver.SecondsOffset);

                if (realOldDate)
                    return value.ToString("dd.MM.yyyy  HH:mm");

                // Any Kind other than Local, Unspecified included, is measured against UtcNow.
                var timeSpan = value.Kind == DateTimeKind.Local
                  ? DateTime.Now.Subtract(value)
                  : DateTime.UtcNow.Subtract(value);

                var totalSeconds = timeSpan.TotalSeconds;

                // Under a minute, the seconds component is shown. For example, 42 seconds gives
                // "42" plus the word form that GetPluralForm picks.
                if (totalSeconds < 60)
                {
                    var label = GetPluralForm(
                        timeSpan.Seconds,
                        TranslateExtension.ProvideValue("SecAgo"),
                        TranslateExtension.ProvideValue("Sec1Ago"),
                        TranslateExtension.ProvideValue("Sec2Ago"));
                    // A value in the future gives a negative span and so always lands in this
                    // branch; Math.Abs drops the sign from the printed number, while the word form
                    // is picked from the signed component.
                    return Math.Abs(timeSpan.Seconds) + " " + label;
                }

                if (totalSeconds < 3600)
                {
                    var label = GetPluralForm(
                        timeSpan.Minutes,
                        TranslateExtension.ProvideValue("MinAgo"),
                        TranslateExtension.ProvideValue("Min1Ago"),
                        TranslateExtension.ProvideValue("Min2Ago"));
                    return Math.Abs(timeSpan.Minutes) + " " + label;
                }

                // Hours are shown only while the span fits within the hours already passed today.
                // At 09:30 now, a value 5 hours back gives TotalHours 5 < 10 and prints hours,
                // while one 11 hours back falls through to the yesterday or date checks.
                var hour = value.Kind == DateTimeKind.Local
                    ? DateTime.Now.Hour
                    : DateTime.UtcNow.Hour;
                if (totalSeconds < 86400 && timeSpan.TotalHours < hour + 1)
                {
                    var label = GetPluralForm(
                        timeSpan.Hours,
                        TranslateExtension.ProvideValue("HourAgo"),
                        TranslateExtension.ProvideValue("Hour1Ago"),
                        TranslateExtension.ProvideValue("Hour2Ago"));

                    return Math.Abs(timeSpan.Hours) + " " + label;
                }

                // Yesterday is decided against the date of the value's own clock. The tolerance is
                // there because a double is compared with 1.
                if (Math.Abs(((value.Kind == DateTimeKind.Local ? DateTime.Now.Date : DateTime.UtcNow.Date) - value.Date).TotalDays - 1) < 0.000001) return TranslateExtension.ProvideValue("Yesterday") + " " + value.ToString("HH:mm");

                // Anything older than yesterday gets the full date. This format has one space
                // between date and time, the realOldDate format two.
                return value.ToString("dd.MM.yyyy HH:mm");
            }
            catch (Exception e)
            {
                // Any exception is logged with the value in invariant culture and then null is
                // returned, so callers must cope with a null label.
                Log.E(new object(), value.ToString(CultureInfo.InvariantCulture), e);
            }

            return null;
        }

        /// <summary>
        /// Uses the same offset and Kind-based clock choice as ToRelativeTimeString but returns the
        /// raw span; a positive span means the shifted value is in the past.
        /// </summary>
        public static TimeSpan GetAdjustedDifference(this DateTime value)
        {
            value = value.AddSeconds(SettingsSaver.SecondsOffset);

            return value.Kind == DateTimeKind.Local
                ? DateTime.Now.Subtract(value)
                : DateTime.UtcNow.Subtract(value);
        }

        /// <summary>
        /// Picks one of three word forms from the last digits: 1, 21, 31 take oneForm; 2–4, 22–24
        /// take fewForm; 0, 5–9 and 25 take manyForm.
        /// </summary>
        internal static string GetPluralForm(int count, string manyForm, string oneForm, string fewForm)
        {
            // A negative count gives a remainder of zero or below, so only a remainder of 0
            // reaches a case and any other remainder leaves the empty result.
            var lastDigit = count % 10;
            var result = string.Empty;
            // The teens 11–19 always take manyForm, even though they end in 1–4.
            if (count == 1 || count > 11 && lastDigit == 1)
            {
                result = oneForm;
            }
            else if (count > 10 && count < 20)
            {
                result = manyForm;
            }
            else
            {
                switch (lastDigit)
                {
                    case 1:
                        result = oneForm;
                        break;
                    case 2:
                    case 3:
                    case 4:
                        result = fewForm;
                        break;
                    case 0:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        result = manyForm;
                        break;
                }
            }

            return result;
        }
    }
}
