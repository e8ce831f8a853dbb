/*
 * Checks BGCurrencyToBGText against fixed amounts, each of which exercises one rule of the
 * Bulgarian wording.
 */
using Xunit;

namespace Jalberia.e_Invoice.Shared.Tests
{
    public class NumbersToTextUtilsTests
    {
        /// <summary>
        /// 0.5 gives нула leva; 1 gives the singular лев; 21000 gives the feminine една before
        /// хиляди; 3200000 gives an и before a one-word last group; and 10.999 rounds to 11.00,
        /// which is written as a teen.
        /// </summary>
        [Theory]
        [InlineData(0.5, "нула лева и 50 ст.")]
        [InlineData(1, "един лев и 00 ст.")]
        [InlineData(2, "два лева и 00 ст.")]
        [InlineData(21.05, "двадесет и един лева и 05 ст.")]
        [InlineData(101, "сто и един лева и 00 ст.")]
        [InlineData(120, "сто и двадесет лева и 00 ст.")]
        [InlineData(315, "триста и петнадесет лева и 00 ст.")]
        [InlineData(1001, "хиляда и един лева и 00 ст.")]
        [InlineData(2500, "две хиляди и петстотин лева и 00 ст.")]
        [InlineData(21000, "двадесет и една хиляди лева и 00 ст.")]
        [InlineData(12345.67, "дванадесет хиляди триста четиридесет и пет лева и 67 ст.")]
        [InlineData(1000000, "един милион лева и 00 ст.")]
        [InlineData(3200000, "три милиона и двеста хиляди лева и 00 ст.")]
        [InlineData(10.999, "единадесет лева и 00 ст.")]
        public void BGCurrencyToBGTextWritesTheAmountInWords(double amount, string words)
        {
            Assert.Equal(words, new NumbersToTextUtils().BGCurrencyToBGText(amount));
        }
    }
}
