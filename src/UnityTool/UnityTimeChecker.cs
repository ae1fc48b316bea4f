/*
 * Decides whether the program stays active based on how long it has been in use, keeping first-run
 * time, last-run time and a random code in PlayerPrefs. The constructor reads or seeds these
 * values through LoadTime, then GuessTime compares elapsed days against three limits, and IsActive
 * returns the stored result. Between the first and last limit, activity depends on a seeded random
 * draw; past the last limit it is always false.
 */
using evveNex;
using System;
using UnityEngine;
using POOL = evveNex.UnityTool.POOL;

namespace evveNex.UnityTool
{
    public class UnityTimeChecker
    {
        private readonly DateTime now;
        private DateTime first_runtime;
        private DateTime previous_runtime;
        readonly DateTime expireTime = new(2025, 9, 1);
        /// <summary>
        /// Day thresholds, in ascending order, for the stages checked in GuessTime.
        /// </summary>
        readonly int[] count_limit = new[] { 365, 548, 730 };
        private bool active;
        /// <summary>
        /// This is the sum of year and month rather than a combined date; the constructor compares
        /// it with the value stored under key_y_m.
        /// </summary>
        int YearMonth => expireTime.Year + expireTime.Month;

        readonly string key_hash_1 = POOL.SBpA07tvS4Wq();
        readonly string key_last_runtime = POOL.OoP6eNOmiyuS();
        readonly string key_f_runtime = POOL.qIY3SUg0KUxu();
        readonly string key_y_m = POOL.Fh5FQOOGe0uO();
        public UnityTimeChecker()
        {
            // firstUse is true only when a stored value exists and is lower than the current
            // YearMonth; in that case LoadTime skips the saved times and starts fresh.
            var firstUse = PlayerPrefs.HasKey(key_y_m) && PlayerPrefs.GetInt(key_y_m) < YearMonth;
            PlayerPrefs.SetInt(key_y_m, YearMonth);
            now = DateTime.Now;
            LoadTime(out var prefsValue, !firstUse);
            GuessTime(prefsValue);
            PlayerPrefs.Save();
        }

        private void GuessTime(int random)
        {
            // max takes the larger of the days past expireTime and the days since first run, so
            // either one can reach the limits.
            int d1 = previous_runtime.Subtract(expireTime).Days;
            int d2 = previous_runtime.Subtract(first_runtime).Days;
            var max = Math.Max(d1, d2);

            // The seed combines the stored code with the last run's month and day, so the draw of
            // 0 to 6 stays the same within one day. Between limits 0 and 1, activity fails only on
            // 0; between limits 1 and 2, it fails on 0 to 3.
            var days = new System.Random(random + previous_runtime.Month + previous_runtime.Day).Next(7);

            Debug.Log(POOL.pX2Hm8xxjT0U() + d1 + POOL.WCTyNJhIcihs() + d2 + POOL.rvpGOSAFgBMw() + days + POOL.PquZrWITk10u() + ((YearMonth - 2000) / 10.0f));

            if (max < count_limit[0])
            {
                active = true;
            }
            else if (max < count_limit[1])
            {
                active = days > 0;
            }
            else if (max < count_limit[2])
            {
                active = days > 3;
            }
            else
            {
                active = false; //永久停止
            }

        }

        private void LoadTime(out int code, bool load = true)
        {
            if (load && PlayerPrefs.HasKey(key_hash_1))
            {
                previous_runtime = TimeDeserialize(PlayerPrefs.GetString(key_last_runtime));
                first_runtime = TimeDeserialize(PlayerPrefs.GetString(key_f_runtime));
                code = PlayerPrefs.GetInt(key_hash_1);

                // Only moves the last-run time forward, so a clock set earlier does not reduce the
                // elapsed days.
                UpdatePrevResentTime();

                Debug.Log(POOL.EvxSWdBBfFGf() + code);
            }
            else
            {
                previous_runtime = now;
                first_runtime = now;
                // On a fresh start the code is the hash of a random double, and it is stored for
                // later seeding.
                code = new System.Random().NextDouble().GetHashCode();
                PlayerPrefs.SetString(key_last_runtime, TimeSerialize(previous_runtime));
                PlayerPrefs.SetString(key_f_runtime, TimeSerialize(first_runtime));
                PlayerPrefs.SetInt(key_hash_1, code);
                Debug.Log(POOL.sYQYUzqoJNzA() + code);
            }
        }

        private void UpdatePrevResentTime()
        {
            if (now > previous_runtime)
            {
                previous_runtime = now;
                var tt = TimeSerialize(now);
                PlayerPrefs.SetString(key_last_runtime, tt);
            }

        }
        private string TimeSerialize(DateTime value) => value.ToString(POOL.fCInaQ1Rnl9M());
        /// <summary>
        /// DateTime.Parse uses the current culture and throws if the stored string cannot be
        /// parsed.
        /// </summary>
        private DateTime TimeDeserialize(string value) => DateTime.Parse(value);

        public bool IsActive() => active;
    }
}
