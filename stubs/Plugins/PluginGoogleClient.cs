// Stand-in for the Plugin.GoogleClient package, which NuGet does not serve here. Only the members the
// app uses. A sign-in is cancelled unless a test or host sets GoogleClientManager.StandInUser; then it
// completes with that user and a generated access token.
using System;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient.Shared
{
    public enum GoogleActionStatus
    {
        Canceled,
        Unauthorized,
        Completed,
        Error
    }

    public class GoogleUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Email { get; set; }
        public Uri Picture { get; set; }
    }

    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public GoogleClientResultEventArgs(T data, GoogleActionStatus status, string message = "")
        {
            Data = data;
            Status = status;
            Message = message;
        }

        public T Data { get; }
        public GoogleActionStatus Status { get; }
        public string Message { get; }
    }
}

namespace Plugin.GoogleClient
{
    public interface IGoogleClientManager
    {
        string AccessToken { get; }
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;
        Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync();
        void Logout();
    }

    public static class CrossGoogleClient
    {
        public static IGoogleClientManager Current { get; set; } = new GoogleClientManager();
    }

    public class GoogleClientManager : IGoogleClientManager
    {
        /// <summary>
        /// The user who signs in; null means the user cancels.
        /// </summary>
        public static GoogleUser StandInUser { get; set; }

        public string AccessToken { get; private set; }

        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync()
        {
            var user = StandInUser;
            AccessToken = user != null ? "standin-google-" + Guid.NewGuid().ToString("N") : null;
            var result = user != null
                ? new GoogleClientResultEventArgs<GoogleUser>(user, GoogleActionStatus.Completed)
                : new GoogleClientResultEventArgs<GoogleUser>(null, GoogleActionStatus.Canceled, "Canceled");
            OnLogin?.Invoke(this, result);
            return Task.FromResult(result);
        }

        public void Logout()
        {
            AccessToken = null;
        }
    }
}
