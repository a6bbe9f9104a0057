/*
 * Checks PullingView's tree-pulling calculations, its running averager and its CRC-16 routine
 * against fixed worked values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PullingView;
using Xunit;

namespace Evtalix.Tests.PullingView
{
    public class PullingViewTests
    {
        [Fact]
        public void SafetyFactorOfATree()
        {
            // Rope at 10 m, anchor tree at 1 m and 30 m away; crown of 50 m² at 12 m in a 30 m/s wind.
            var alpha = CalcUtil.Alpha(10, 1, 30);
            var mmax = CalcUtil.M_max(20000, 10, alpha);
            var mwind = CalcUtil.M_wind(50, 30, 0.25, 12);

            Assert.Equal(0.291457, alpha, 6);
            Assert.Equal(191565.257, mmax, 3);
            Assert.Equal(81000, mwind, 6);
            // 2.365003 is 191565.257 / 81000, so SF here is the ratio mmax / mwind.
            Assert.Equal(2.365003, CalcUtil.SF(mmax, mwind), 6);
        }

        [Fact]
        public void FmaxIsRecoveredFromTheTiltReadings()
        {
            var fmax = Util.KgToN(1000) + 50 * 120;
            // Each reading pairs a load in kg with the tilt that CalcPhi gives for it under fmax;
            // CalcUtil.fmax must turn those pairs back into fmax, and an empty list gives 0.
            var readings = new[] { 200f, 400f, 600f, 800f, 1000f }
                .Select(kg => Tuple.Create(kg, (float)CalcUtil.CalcPhi(Util.KgToN(kg), fmax)))
                .ToList();

            Assert.Equal(fmax, CalcUtil.fmax(readings), 6);
            Assert.Equal(0, CalcUtil.fmax(new List<Tuple<float, float>>()));
        }

        [Fact]
        public void AveragerIsTheMeanOfTheNewestReadingsInItsWindow()
        {
            var averager = new Averager(4);
            averager.Add(8);
            Assert.Equal(8, averager.GetAverage());

            foreach (var value in new float[] { 1, 2, 3, 4, 5 })
                averager.Add(value);
            // The first average is 8 and not 8 / 4, so only the filled slots count; after five
            // more adds the window keeps the newest four, 2 to 5, whose mean is 3.5.
            Assert.Equal((2 + 3 + 4 + 5) / 4f, averager.GetAverage());
        }

        [Fact]
        public void Crc16OfAKnownVectorAndOfASlice()
        {
            var bytes = Encoding.ASCII.GetBytes("123456789");

            Assert.Equal(0x31C3, CRC16.ComputeChecksum(bytes, 0, bytes.Length));
            // The slice starts at index 2 and runs for 4 bytes, the characters 3456.
            Assert.Equal(0x02A5, CRC16.ComputeChecksum(bytes, 2, 4));
        }
    }
}
