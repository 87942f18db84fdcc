/*
 * Checks two Common helpers: DES encryption round-trips a mixed Chinese and ASCII string, and
 * CheckRandomCode returns codes of the length asked.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WhyAutoReg.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DesRoundTripsAndGivesEmptyForEmptyOrForeignValues()
        {
            var encrypted = Common.DESEncrypt("微会员 password 123");
            Assert.NotEqual("微会员 password 123", encrypted);
            Assert.Equal("微会员 password 123", Common.DESDecrypt(encrypted));

            Assert.Equal("", Common.DESEncrypt(""));
            Assert.Equal("", Common.DESDecrypt(""));
            // Text encrypted under another key decrypts to an empty string here, rather than to
            // garbage or an exception.
            Assert.Equal("", Common.DESDecrypt(Common.DESEncrypt("微会员 password 123", "otherkey")));
        }

        [Fact]
        public void CheckRandomCodeHasTheLengthAskedOfDigitsAndCapitals()
        {
            Assert.Matches(new Regex("^[0-9A-Z]{32}$"), Common.CheckRandomCode(32));
            // A length of zero gives an empty string.
            Assert.Equal("", Common.CheckRandomCode(0));
        }
    }
}
