/*
 * Carries only a version number, without the saved data of UserPreferences.
 */
using System;

namespace SelsaVik.Common
{
    public class UserPreferencesVersion
    {
        public int Version { get; set; }
    }
}
