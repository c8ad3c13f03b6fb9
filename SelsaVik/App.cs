using Prism;
using Prism.Ioc;
using SelsaVik.ViewModels;
using SelsaVik.Views;
using Xamarin.Forms;

namespace SelsaVik
{
    /// <summary>
    /// The application that the phone's head loads: it opens MainPage inside a navigation page.
    /// </summary>
    public class App : PrismApplication
    {
        protected override async void OnInitialized()
        {
            await NavigationService.NavigateAsync("NavigationPage/MainPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
        }
    }
}
