/*
 * Checks that two expiry checkers agree, then recomputes the expected answer from the code and
 * dates stored under POOL keys.
 */
using System;
using evveNex.UnityTool;
using UnityEngine;
using Xunit;

namespace evveNex.CALRAREX.Tests
{
    public class ExpiryTests
    {
        [Fact]
        public void ExpiryCheckFollowsItsTiersForTodayAndTheStoredDates()
        {
            var first = new UnityTimeChecker();
            var second = new UnityTimeChecker();
            Assert.Equal(first.IsActive(), second.IsActive());

            int code = PlayerPrefs.GetInt(POOL.SBpA07tvS4Wq());
            DateTime last = DateTime.Parse(PlayerPrefs.GetString(POOL.OoP6eNOmiyuS()));
            DateTime firstRun = DateTime.Parse(PlayerPrefs.GetString(POOL.qIY3SUg0KUxu()));
            int age = Math.Max((last - new DateTime(2025, 9, 1)).Days, (last - firstRun).Days);
            // The seed adds the code to the last date's month and day, so for one stored day every
            // draw matches. For example, an age of 400 with a draw of 0 gives off.
            int days = new System.Random(code + last.Month + last.Day).Next(7);
            // Always on within a year; then on 6 days in 7, then 3 in 7, then never.
            bool expected = age < 365 || (age < 548 ? days > 0 : age < 730 && days > 3);
            Assert.Equal(expected, second.IsActive());
        }
    }
}
