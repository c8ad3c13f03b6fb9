/*
 * An empty content page; ReadPackageJson uses its type to find this assembly's embedded resources.
 */
using SelsaVik.Common;
using MarcTron.Plugin;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelsaVik.Common
{
    public class LoadResourceText : ContentPage
    {
        public LoadResourceText()
        {
        }
    }
}
