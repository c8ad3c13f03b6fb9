/*
 * Adds nothing to ViewModelBase; the constructor only passes the injected navigation service on.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace SelsaVik.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        public MainPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {

        }

    }
}
