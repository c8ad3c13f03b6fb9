/*
 * Base class for Prism view models. It keeps the injected navigation service for subclasses and
 * exposes a Title that raises change notification through SetProperty. It also gives empty virtual
 * hooks for Prism's initialize, navigate-to, navigate-from and destroy calls, so a subclass
 * overrides only the ones it needs.
 */
using Prism.Navigation;
using Prism.Mvvm;

namespace SelsaVik.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, IDestructible
    {
        protected INavigationService NavigationService { get; private set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        
        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void Initialize(INavigationParameters parameters)
        {

        }
        

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }

        public virtual void Destroy()
        {
        }
    }
}
