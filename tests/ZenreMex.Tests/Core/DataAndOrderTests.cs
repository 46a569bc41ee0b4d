/*
 * Checks the static map data: metro line outlines, closed sub-district rings, and a distinct Order
 * on every Metro member.
 */
using System;
using System.Linq;
using System.Reflection;
using Bravetec.Common.Core.Attributes;
using Bravetec.Common.Core.Data;
using Bravetec.Common.Core.Entities;
using Xunit;

namespace ZenreMex.Tests.Core
{
    public class DataAndOrderTests
    {
        [Fact]
        public void MetroLines_HaveOutlines_AndStationsHaveNone()
        {
            // GetLength(0) counts the points of an outline: 27 for one line, 29 for the other,
            // none for a station.
            Assert.Equal(27, MetroData.GetPolygonForMetroLine(Metro.RedLine).GetLength(0));
            Assert.Equal(29, MetroData.GetPolygonForMetroLine(Metro.BlueLine).GetLength(0));
            Assert.Equal(0, MetroData.GetPolygonForMetroLine(Metro.Nemiga).GetLength(0));
        }

        [Fact]
        public void SubDistricts_AreClosedRings_AndDefaultIsEmpty()
        {
            foreach (MinskSubDistrict district in Enum.GetValues(typeof(MinskSubDistrict)))
            {
                var polygon = SubDistrictsData.GetPolygonForDistrict(district);
                if (district == MinskSubDistrict.Default)
                {
                    Assert.Equal(0, polygon.GetLength(0));
                    continue;
                }
                // last > 2 needs at least four points: three corners and the first point repeated.
                var last = polygon.GetLength(0) - 1;
                Assert.True(last > 2, district.ToString());
                // Both columns of the first and last point must match, so the ring is closed.
                Assert.Equal(polygon[0, 0], polygon[last, 0]);
                Assert.Equal(polygon[0, 1], polygon[last, 1]);
            }
        }

        [Fact]
        public void OrderAttribute_GivesEveryMetroStationADistinctPosition()
        {
            // Every public static field of an enum is a member; a member without OrderAttribute
            // gives null and the test throws.
            var orders = typeof(Metro).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => f.GetCustomAttribute<OrderAttribute>().Order).ToList();
            Assert.Equal(orders.Count, orders.Distinct().Count());
        }
    }
}
