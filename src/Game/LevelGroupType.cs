/*
 * Exposes read-only level group indices Easy 0, Hard 1 and Activity 2, with MaxNum 3 as the count.
 */
using JaldeLio;
using JaldeLio.Table;
using UnityEngine;

namespace Game
{
    public static class LevelGroupType
    {
        /// <summary>
        /// No initializer is given, so this takes the int default of 0.
        /// </summary>
        private static int _Easy;
        private static int _Hard = 1;
        private static int _Activity = 2;
        private static int _MaxNum = 3;

        public static int Easy { get { return _Easy; } }
        public static int Hard { get { return _Hard; } }
        public static int Activity { get { return _Activity; } }
        public static int MaxNum { get { return _MaxNum; } }
    }
}
