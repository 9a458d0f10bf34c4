// Stand-in for the Acr.UserDialogs package, which NuGet does not serve here. Only the members the app
// calls. Alerts and confirms are handed on to Xamarin.Forms (Page.DisplayAlert on the current page), so
// whoever answers Forms' alert messages (the host, a test) answers them; loading and toasts are recorded.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs.Infrastructure;
using Xamarin.Forms;

namespace Acr.UserDialogs.Infrastructure
{
    /// <summary>
    /// What Alert and Toast return: disposing it runs the action once.
    /// </summary>
    public class DisposableAction : IDisposable
    {
        private Action _action;

        public DisposableAction(Action action = null)
        {
            _action = action;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _action, null)?.Invoke();
        }
    }
}

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public enum ToastPosition
    {
        Bottom,
        Top
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";

        public ConfirmConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ConfirmConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public ConfirmConfig SetOkText(string okText)
        {
            OkText = okText;
            return this;
        }

        public ConfirmConfig SetCancelText(string cancelText)
        {
            CancelText = cancelText;
            return this;
        }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public System.Drawing.Color? BackgroundColor { get; set; }
        public System.Drawing.Color? MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public ToastPosition Position { get; set; } = ToastPosition.Bottom;
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        IDisposable Toast(ToastConfig config);
    }

    /// <summary>
    /// Hands alerts and confirms to Forms. Without a running Application (a plain unit test) an
    /// alert completes at once and a confirm answers false.
    /// </summary>
    public class UserDialogs : IUserDialogs
    {
        private static IUserDialogs _instance;

        public static IUserDialogs Instance
        {
            get => _instance ??= new UserDialogs();
            set => _instance = value;
        }

        /// <summary>
        /// Raised with the text of every toast, so a host can print it.
        /// </summary>
        public static event EventHandler<string> ToastShown;

        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }
        public string LastToast { get; private set; }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            _ = AlertAsync(message, title, okText);
            return new DisposableAction();
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            var page = CurrentPage();
            if (page == null)
            {
                return Task.CompletedTask;
            }

            return OnMainThread(async () =>
            {
                await page.DisplayAlert(title, message, okText ?? "Ok");
                return true;
            });
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var page = CurrentPage();
            if (page == null)
            {
                return Task.FromResult(false);
            }

            return OnMainThread(() => page.DisplayAlert(title, message, okText ?? "Ok", cancelText ?? "Cancel"));
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null)
        {
            return ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText, cancelToken);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            IsLoading = true;
            LoadingTitle = title;
        }

        public void HideLoading()
        {
            IsLoading = false;
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            return Toast(new ToastConfig(title) { Duration = dismissTimer ?? TimeSpan.FromSeconds(3) });
        }

        public IDisposable Toast(ToastConfig config)
        {
            LastToast = config.Message;
            Debug.WriteLine("Toast: " + config.Message);
            ToastShown?.Invoke(this, config.Message);
            return new DisposableAction();
        }

        /// <summary>
        /// On the main thread the alert is sent at once; from another thread it is posted there.
        /// </summary>
        private static Task<bool> OnMainThread(Func<Task<bool>> show)
        {
            return Device.IsInvokeRequired ? Device.InvokeOnMainThreadAsync(show) : show();
        }

        /// <summary>
        /// The top modal page if any, else the Shell's current page, else the main page.
        /// </summary>
        private static Page CurrentPage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
            {
                return null;
            }

            return main.Navigation.ModalStack.LastOrDefault() ?? Shell.Current?.CurrentPage ?? main;
        }
    }
}
