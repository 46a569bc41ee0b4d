/*
 * Checks the text helpers for phones, prices, addresses, metro names, source ids, markup and
 * coordinates, with the culture fixed.
 */
using System;
using System.Globalization;
using System.Threading;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using Xunit;

namespace ZenreMex.Tests.Core
{
    public class StringExtensionsTests
    {
        public StringExtensionsTests()
        {
            // xUnit builds a new instance per test, so each test runs with the invariant culture
            // and number parsing does not follow the machine's.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Theory]
        [InlineData("8 (029) 123-45-67", "+375 29 123-45-67")]
        [InlineData("+375 44 765-43-21", "+375 44 765-43-21")]
        [InlineData("8 (099) 123-45-67", null)]
        [InlineData("8029123", null)]
        public void FormatPhone_NormalisesBelarusianMobiles(string input, string expected)
        {
            Assert.Equal(expected, input.FormatPhone());
        }

        [Fact]
        public void ConvertPrice_KeepsDigitsAndRoundsHalfToEven()
        {
            // Only digits and the point count: 1250.5 rounds to even 1250, and 1251.5 to even
            // 1252; text without digits gives 0.
            Assert.Equal(1250f, "1 250.5 $".ConvertPrice());
            Assert.Equal(1252f, "1251.5".ConvertPrice());
            Assert.Equal(0f, "договорная".ConvertPrice());
        }

        [Fact]
        public void CleanAndFormatAddress_NormaliseStreetAndMoveCityFirst()
        {
            Assert.Equal("Минск, Ленина, 5", "г. Минск, улица Ленина, д. 5".CleanAddress());
            Assert.Equal("Минск, пр-т Независимости, 5", "Минск, проспект Независимости, 5".CleanAddress());
            Assert.Equal("Минск, Независимости пр-т, 5", "Минск, Независимости просп., 5".CleanAddress());
            // The trailing comma is dropped; the next line checks that ZenreMex's own CleanAddress
            // gives the same.
            Assert.Equal("Минск,Ленина", "Минск,Ленина,".CleanAddress(insertCommaBeforeHouse: true));
            Assert.Equal("Минск,Ленина", ZenreMex.Utils.Extensions.StringExtensions.CleanAddress("Минск,Ленина,", insertCommaBeforeHouse: true));
            // The city moves to the front and the street prefix is dropped.
            Assert.Equal("Минск, Ленина 5", "ул. Ленина 5, Минск".FormatAddress());
            Assert.Equal(MinskDistrict.Frunzenskiy, "Минск, Фрунзенский район, ул. Ленина 5".GetDistrictFromAddress());
        }

        [Fact]
        public void ConvertToMetro_ReadsNamesAndCodes_AndRefusesUnknown()
        {
            Assert.Equal(Metro.Nemiga, "  Немига ".ConvertToMetro());
            // A numeric code is read as well as a name.
            Assert.Equal(Metro.PlLenina, "21".ConvertToMetro());
            Assert.Throws<NotSupportedException>(() => "Нет такой".ConvertToMetro());
        }

        [Fact]
        public void GetRegionFromId_PicksCityBySource()
        {
            // The city follows the prefix before the underscore.
            Assert.Equal(Region.Warsaw, "Otodom_123".GetRegionFromId());
            Assert.Equal(Region.Tbilisi, "MyHome_5".GetRegionFromId());
            Assert.Equal(Region.Minsk, "Kufar_77".GetRegionFromId());
        }

        [Fact]
        public void Clean_StripsTagsAndCollapsesSpaces()
        {
            Assert.Equal("Hello world x", "<p>Hello&nbsp; <b>world</b>\n[x]</p>".Clean());
            // The comma decimal is read and rounded to four places: 53.902496 becomes 53.9025.
            Assert.Equal(53.9025, "53,902496".FormatCoordinate());
        }
    }
}
