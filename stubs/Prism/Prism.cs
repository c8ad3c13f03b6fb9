// Stand-in for Prism.Forms and Prism.Core, which no registry here serves: only the members that
// SelsaVik calls, with their work done by hand instead of by a container.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the stored one.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : IDictionary<string, object>
    {
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    /// <summary>
    /// Builds the pages of an absolute path such as "NavigationPage/MainPage", gives each page
    /// its registered view model and makes the result the application's main page.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly Application _application;
        private readonly ContainerRegistry _registry;

        public PageNavigationService(Application application, ContainerRegistry registry)
        {
            _application = application;
            _registry = registry;
        }

        public Task NavigateAsync(string name)
        {
            var parameters = new NavigationParameters();
            var pages = new List<Page>();
            Page root = null;
            foreach (var segment in name.Split('/').Where(x => x.Length > 0).Reverse())
            {
                var page = _registry.CreatePage(segment, root, this);
                if (page.BindingContext is IInitialize initialize)
                {
                    initialize.Initialize(parameters);
                }
                pages.Add(page);
                root = page;
            }
            // Every path replaces the main page here, even one without a leading slash, and no
            // earlier page gets OnNavigatedFrom or Destroy; Prism pushes relative paths onto the
            // current navigation stack and calls those hooks on pages it leaves or removes.
            _application.MainPage = root;
            foreach (var page in pages)
            {
                (page.BindingContext as INavigationAware)?.OnNavigatedTo(parameters);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterForNavigation<TView>() where TView : Page;

        IContainerRegistry RegisterForNavigation<TView, TViewModel>() where TView : Page;
    }

    public class ContainerRegistry : IContainerRegistry
    {
        private readonly Dictionary<string, (Type View, Type ViewModel)> _pages = new Dictionary<string, (Type, Type)>();

        public IContainerRegistry RegisterForNavigation<TView>() where TView : Page
        {
            // A page registered this way gets no view model in this stub, whereas Prism finds one
            // by its naming convention unless autowiring is turned off.
            _pages[typeof(TView).Name] = (typeof(TView), null);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView, TViewModel>() where TView : Page
        {
            _pages[typeof(TView).Name] = (typeof(TView), typeof(TViewModel));
            return this;
        }

        /// <summary>
        /// A navigation page takes the page after it in the path as its root.
        /// </summary>
        public Page CreatePage(string name, Page child, INavigationService navigationService)
        {
            var (view, viewModel) = _pages[name];
            var page = child != null && typeof(NavigationPage).IsAssignableFrom(view)
                ? (Page)Activator.CreateInstance(view, child)
                : (Page)Activator.CreateInstance(view);
            if (viewModel != null)
            {
                page.BindingContext = Activator.CreateInstance(viewModel, navigationService);
            }
            return page;
        }
    }
}

namespace Prism
{
    public abstract class PrismApplication : Application
    {
        protected INavigationService NavigationService { get; }

        protected PrismApplication()
        {
            var registry = new ContainerRegistry();
            RegisterTypes(registry);
            NavigationService = new PageNavigationService(this, registry);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
