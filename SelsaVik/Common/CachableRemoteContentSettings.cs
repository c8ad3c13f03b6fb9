using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;

namespace SelsaVik.Common
{
    public class ContentConfigurationRoot
    {
        public ItemConfig[] Items { get; set; }
    }

    public static class CachableRemoteContentSettings
    {
        public static ContentConfigurationRoot ContentConfigurationRoot;

        public static string GetContentConfigurationJson(string url)
        {
            GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), url);
            return (GlobalHelper.DownloadString(url));
        }

        //return true if can successfully load file from either loca cache or from main internet
        public static bool LoadConfiguration(string url, bool shouldCacheContentConfiguration)
        {
            try
            {
                // Computed before both paths because the remote branch overwrites the same file.
                string cachedFilePath = GlobalHelper.GetCachePath(url);

                //load from local manifest file
                if (shouldCacheContentConfiguration)
                {
                    try
                    {
                        // Comparing with the saved address keeps a catalogue cached from another
                        // address from being reused.
                        if (LocallySavedData.LastContentConfigurationUrl == url && File.Exists(cachedFilePath))
                        {
                            string json = File.ReadAllText(cachedFilePath);
                            if (!string.IsNullOrWhiteSpace(json))
                            {
                                ContentConfigurationRoot = JsonConvert.DeserializeObject<ContentConfigurationRoot>(json);
                                GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), json);
                                return true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //usually unable to read the file. do nothing
                        GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), "Unable to load the cached JSON");
                    }

                    //if we can't load these things, we will try to resume the whole process from pulling all data from the internet; so no return false here
                }

                //or from remote file
                string remoteJson = GetContentConfigurationJson(url);
                if (!string.IsNullOrWhiteSpace(remoteJson))
                {
                    ContentConfigurationRoot = JsonConvert.DeserializeObject<ContentConfigurationRoot>(remoteJson);
                    GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), remoteJson);

                    // Saved before the file is written; if writing then fails, false is returned
                    // even though the catalogue is already loaded in memory.
                    LocallySavedData.LastContentConfigurationUrl = url;

                    //re-install all remote files
                    if (File.Exists(cachedFilePath))
                    {
                        File.Delete(cachedFilePath);
                    }
                    // The file is written even when caching is off, so a later run with caching on
                    // can use it.
                    File.WriteAllText(cachedFilePath, remoteJson);
                    return true;
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.WriteDebug(MethodInfo.GetCurrentMethod(), ex);
            }

            return false;
        }
    }
}
