/*
 * Pairs a version number with a saved-data string that defaults to empty.
 */
using System;

namespace SelsaVik.Common
{
    public class UserPreferences
    {
        public int Version { get; set; }

        public string SavedData { get; set; } = "";
    }
}
