/*
 * Keeps app settings on the device between runs through Xamarin.Essentials Preferences: the
 * speaker flag, the last content configuration address, configuration JSON, credits left and
 * favourites. Most getters write their default when the key is missing, so later reads find it
 * stored. Favourites live both as a '|'-joined string in Preferences and as a dictionary that
 * GetFavorites loads lazily. The add and remove methods edit that dictionary and rewrite the
 * string, so GetFavorites must run before them.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace SelsaVik.Common
{
    // This class will have the data access layer to the local device to save data for this application
    static public class LocallySavedData
    {
        /// <summary>
        /// Starting credit used only when no CreditLeft value is stored yet; later changes to this
        /// field leave a stored count untouched.
        /// </summary>
        public static int MaxCreditAllowed = 10;

        private const string SavedData_IsSpeakerOn = "SavedData_IsSpeakerOn";
        private const string SavedData_LastContentConfigurationUrl = "SavedData_LastContentConfigurationUrl";
        private const string SavedData_ContentConfigurationRootJson = "SavedData_ContentConfigurationRootJson";
        private const string SavedData_CreditLeft = "SavedData_CreditLeft";
        private const string SavedData_FavoriteList = "SavedData_FavoriteList";

        public static void ClearLocallySavedData()
        {
            // This setter writes an empty string, and the Remove below then removes that key as
            // well.
            FavoriteList = "";
            Preferences.Remove(SavedData_FavoriteList);
            Preferences.Remove(SavedData_LastContentConfigurationUrl);
            Preferences.Remove(SavedData_ContentConfigurationRootJson);
            // CreditLeft is not removed here, so the credit count survives a clear.
            Preferences.Remove(SavedData_IsSpeakerOn);
            // The favourites read into memory go too, so the next GetFavorites reads the cleared list.
            FavoriteListInMemory = null;
        }

        static public bool IsSpeakerOn
        {
            get
            {
                if (!Preferences.ContainsKey(SavedData_IsSpeakerOn))
                {
                    // Writing true first makes the stored value match the default read below.
                    Preferences.Set(SavedData_IsSpeakerOn, true);
                }
                return Preferences.Get(SavedData_IsSpeakerOn, defaultValue: true);
            }
            set
            {
                Preferences.Set(SavedData_IsSpeakerOn, value);
            }
        }

        static public string LastContentConfigurationUrl
        {
            get
            {
                if (!Preferences.ContainsKey(SavedData_LastContentConfigurationUrl))
                {
                    Preferences.Set(SavedData_LastContentConfigurationUrl, "");
                }
                return Preferences.Get(SavedData_LastContentConfigurationUrl, defaultValue: "");
            }
            set
            {
                Preferences.Set(SavedData_LastContentConfigurationUrl, value);
            }
        }

        static public string ContentConfigurationRootJson
        {
            get
            {
                if (!Preferences.ContainsKey(SavedData_ContentConfigurationRootJson))
                {
                    Preferences.Set(SavedData_ContentConfigurationRootJson, "");
                }
                return Preferences.Get(SavedData_ContentConfigurationRootJson, defaultValue: "");
            }
            set
            {
                Preferences.Set(SavedData_ContentConfigurationRootJson, value);
            }
        }

        static public int CreditLeft
        {
            get
            {
                if (!Preferences.ContainsKey(SavedData_CreditLeft))
                {
                    Preferences.Set(SavedData_CreditLeft, MaxCreditAllowed);
                }
                return Preferences.Get(SavedData_CreditLeft, defaultValue: MaxCreditAllowed);
            }
            set
            {
                Preferences.Set(SavedData_CreditLeft, value);
            }
        }

        /// <summary>
        /// Null until GetFavorites fills it; values are always true, so only the keys matter.
        /// </summary>
        static private Dictionary<string, bool> FavoriteListInMemory = null;
        static public string FavoriteList
        {
            get
            {
                // Unlike the other getters, this one doesn't store its default.
                return Preferences.Get(SavedData_FavoriteList, defaultValue: "");
            }
            set
            {
                Preferences.Set(SavedData_FavoriteList, value);
            }
        }
        /// <summary>
        /// Expects GetFavorites to have run, else the dictionary is null; re-adding a key keeps one
        /// entry, e.g. adding 'b' to {'a'} stores 'a|b'.
        /// </summary>
        static public void AddToFavorite(string key)
        {
            //added this into dictionary. Update to favorite list if its already
            FavoriteListInMemory[key] = true;
            FavoriteList = String.Join("|", FavoriteListInMemory.Keys);
        }

        /// <summary>
        /// An absent key changes nothing, but the string is still rewritten; removing the last key
        /// stores an empty string.
        /// </summary>
        static public void RemoveFromFavorite(string key)
        {
            if (FavoriteListInMemory.ContainsKey(key))
            {
                FavoriteListInMemory.Remove(key);
            }
            FavoriteList = String.Join("|", FavoriteListInMemory.Keys);
        }

        static public Dictionary<string, bool> GetFavorites()
        {
            if (FavoriteListInMemory == null)
            {
                FavoriteListInMemory = new Dictionary<string, bool>();

                // Empty pieces are skipped, so an empty string or 'a||b' yields no blank key; this
                // runs once until ClearLocallySavedData resets the dictionary.
                foreach (string key in FavoriteList.Split('|'))
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        FavoriteListInMemory[key] = true;
                    }
                }
            }

            return FavoriteListInMemory;
        }


    }
}
