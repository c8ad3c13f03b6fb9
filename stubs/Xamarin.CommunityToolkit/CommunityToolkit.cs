// Stand-in for Xamarin.CommunityToolkit, which no registry here serves: a media player with no
// sound device that holds what it is given, and snack bars printed as one line each.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Core
{
    public abstract class MediaSource
    {
    }

    public class FileMediaSource : MediaSource
    {
        public string File { get; set; }

        public override string ToString() => File;
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class MediaElement : View
    {
        public Core.MediaSource Source { get; set; }

        public double Volume { get; set; } = 1;

        public bool IsLooping { get; set; }

        public bool KeepScreenOn { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class MessageOptions
    {
        public string Message { get; set; }
    }

    public class SnackBarOptions
    {
        public MessageOptions MessageOptions { get; set; }

        public TimeSpan Duration { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class SnackBarExtensions
    {
        /// <summary>
        /// Prints the message with its duration and completes when that time has passed.
        /// </summary>
        public static Task<bool> DisplaySnackBarAsync(this VisualElement visualElement, SnackBarOptions snackBarOptions)
        {
            Console.WriteLine($"toast ({snackBarOptions.Duration.TotalSeconds}s): {snackBarOptions.MessageOptions.Message}");
            return Task.Delay(snackBarOptions.Duration).ContinueWith(_ => true);
        }
    }
}
