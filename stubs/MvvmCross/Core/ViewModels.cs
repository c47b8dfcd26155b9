// Stand-in for MvvmCross (5.x layout): view models, bundles, requests, commands, the application
// and its app start. Not the real library: plain code written from this project's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle() : this(null) { }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data != null ? new Dictionary<string, string>(data) : new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle != null ? new Dictionary<string, string>(parameterBundle.Data) : null;
            PresentationValues = presentationBundle != null ? new Dictionary<string, string>(presentationBundle.Data) : null;
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, object requestedBy)
            : this(viewModelType, parameterBundle, presentationBundle)
        {
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        public void RaisePropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Shows view models by handing a request to the registered presenter.</summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel
        {
            Mvx.Resolve<IMvxViewPresenter>().Show(new MvxViewModelRequest(typeof(TViewModel), parameterBundle, presentationBundle));
            // This stub always returns true once the presenter has been called. MvvmCross instead
            // goes through its view dispatcher and returns that dispatcher's answer, or false when
            // no dispatcher is set.
            return true;
        }
    }

    public interface IMvxViewModel
    {
        void Init(IMvxBundle parameters);
        void Start();
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public void Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters ?? new MvxBundle());
        }

        protected virtual void InitFromBundle(IMvxBundle parameters) { }

        public virtual void Start() { }
    }

    /// <summary>Builds a view model through the IoC container and hands it its parameters.</summary>
    public class MvxDefaultViewModelLocator
    {
        /// <summary>
        /// The savedState argument is ignored in this stub. MvvmCross passes it to the view model's
        /// state-reload step between Init and Start.
        /// </summary>
        public IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(viewModelType);
            viewModel.Init(parameterValues);
            viewModel.Start();
            return viewModel;
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }

        public void Start(object hint = null)
        {
            NavigateToFirstViewModel(hint).GetAwaiter().GetResult();
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        protected IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
            => Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(() => Mvx.IoCProvider.IoCConstruct<TMvxAppStart>());
    }

    /// <summary>
    /// Runs an async action; while one runs, CanExecute is false and further executions are dropped.
    /// </summary>
    public class MvxAsyncCommand<T> : ICommand
    {
        private readonly Func<T, Task> _execute;
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        public MvxAsyncCommand(Func<T, Task> execute, bool allowConcurrentExecutions = false)
        {
            _execute = execute;
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>False while an execution runs, unless concurrent executions are allowed.</summary>
        public bool CanExecute(object parameter) => _allowConcurrentExecutions || _running == 0;

        public void Execute(object parameter) => ExecuteAsync((T)parameter);

        public async Task ExecuteAsync(T parameter)
        {
            if (!CanExecute(parameter))
                return;
            _running++;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                await _execute(parameter);
            }
            catch (Exception)
            {
                // As a fire-and-forget command, a fault of the action ends it here.
            }
            finally
            {
                _running--;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommand<object>
    {
        public MvxAsyncCommand(Func<Task> execute) : base(_ => execute()) { }
    }

    /// <summary>Watches a task so that its fault is observed and reported.</summary>
    public class MvxNotifyTask
    {
        private MvxNotifyTask(Task task) { Task = task; }

        public Task Task { get; }

        public static MvxNotifyTask Create(Task task, Action<Exception> onException = null)
        {
            task.ContinueWith(t => onException?.Invoke(t.Exception?.InnerException), TaskContinuationOptions.OnlyOnFaulted);
            return new MvxNotifyTask(task);
        }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);
        void Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Core.Navigation
{
    using MvvmCross.Core.ViewModels;

    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel;
    }

    /// <summary>Turns a navigation into a request for the registered presenter.</summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null)
            where TViewModel : IMvxViewModel
        {
            // Here a param that is not an IMvxBundle is silently dropped, because "param as
            // IMvxBundle" gives null. MvvmCross instead hands the param to the view model's
            // Prepare method.
            Mvx.Resolve<IMvxViewPresenter>().Show(new MvxViewModelRequest(typeof(TViewModel), param as IMvxBundle, presentationBundle));
            return Task.FromResult(true);
        }
    }
}
