using System;
using System.Collections.Generic;

namespace Jalberia.e_Invoice.Shared
{
    /// <summary>
    /// Writes an amount in leva in Bulgarian words, as it stands on an invoice.
    /// </summary>
    public class NumbersToTextUtils
    {
        private static readonly string[] Ones = { "", "един", "два", "три", "четири", "пет", "шест", "седем", "осем", "девет" };
        private static readonly string[] FeminineOnes = { "", "една", "две" };
        private static readonly string[] Teens = { "десет", "единадесет", "дванадесет", "тринадесет", "четиринадесет", "петнадесет", "шестнадесет", "седемнадесет", "осемнадесет", "деветнадесет" };
        private static readonly string[] Tens = { "", "", "двадесет", "тридесет", "четиридесет", "петдесет", "шестдесет", "седемдесет", "осемдесет", "деветдесет" };
        private static readonly string[] Hundreds = { "", "сто", "двеста", "триста", "четиристотин", "петстотин", "шестстотин", "седемстотин", "осемстотин", "деветстотин" };

        /// <summary>
        /// The whole leva in words, then "лев" or "лева", then " и NN ст." with the stotinki of the
        /// amount rounded to two places, e.g. 21.05 gives "двадесет и един лева и 05 ст.".
        /// </summary>
        public string BGCurrencyToBGText(double aAmount)
        {
            decimal amount = Math.Round((decimal)aAmount, 2, MidpointRounding.AwayFromZero);
            long leva = (long)decimal.Truncate(amount);
            int stotinki = (int)((amount - leva) * 100);
            string words = leva == 0 ? "нула" : WholeNumberToText(leva);
            return words + (leva == 1 ? " лев" : " лева") + " и " + stotinki.ToString("00") + " ст.";
        }

        /// <summary>
        /// Millions, thousands and the rest, each a group of up to three digits. The last group
        /// takes "и" before it when it is a single word, e.g. "хиляда и един", "две хиляди и петстотин".
        /// </summary>
        private static string WholeNumberToText(long aNumber)
        {
            long millions = aNumber / 1000000, thousands = aNumber / 1000 % 1000, rest = aNumber % 1000;
            List<string> groups = new List<string>();
            List<string> lastParts = null;
            if (millions > 0)
            {
                lastParts = GroupParts(millions, false);
                groups.Add(millions == 1 ? "един милион" : JoinParts(lastParts) + " милиона");
            }
            if (thousands > 0)
            {
                lastParts = GroupParts(thousands, true);
                groups.Add(thousands == 1 ? "хиляда" : JoinParts(lastParts) + " хиляди");
            }
            if (rest > 0)
            {
                lastParts = GroupParts(rest, false);
                groups.Add(JoinParts(lastParts));
            }
            if (groups.Count > 1 && lastParts.Count == 1)
            {
                groups[groups.Count - 1] = "и " + groups[groups.Count - 1];
            }
            return string.Join(" ", groups);
        }

        /// <summary>
        /// The words of a number from 1 to 999: hundreds, tens and ones, a teen being one word.
        /// </summary>
        private static List<string> GroupParts(long aNumber, bool aFeminine)
        {
            List<string> parts = new List<string>();
            long tensAndOnes = aNumber % 100, ones = aNumber % 10;
            if (aNumber >= 100) parts.Add(Hundreds[aNumber / 100]);
            if (tensAndOnes >= 10 && tensAndOnes < 20)
            {
                parts.Add(Teens[ones]);
                return parts;
            }
            if (tensAndOnes >= 20) parts.Add(Tens[tensAndOnes / 10]);
            if (ones > 0) parts.Add(aFeminine && ones <= 2 ? FeminineOnes[ones] : Ones[ones]);
            return parts;
        }

        /// <summary>
        /// Joins the words of a group with "и" before the last one, e.g. "сто двадесет и един".
        /// </summary>
        private static string JoinParts(List<string> aParts)
        {
            if (aParts.Count == 1) return aParts[0];
            return string.Join(" ", aParts.GetRange(0, aParts.Count - 1)) + " и " + aParts[aParts.Count - 1];
        }
    }
}
