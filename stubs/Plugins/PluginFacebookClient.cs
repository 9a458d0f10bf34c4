// Stand-in for the Plugin.FacebookClient package, which NuGet does not serve here. Only the members the
// app uses. A sign-in is cancelled unless a test or host sets FacebookClientManager.StandInUser (the
// user's data as Facebook's JSON); then it completes with that JSON.
using System;
using System.Threading.Tasks;
using Plugin.FacebookClient.Models;

namespace Plugin.FacebookClient.Models
{
    /// <summary>
    /// What the app asked for in its last RequestUserDataAsync.
    /// </summary>
    public class FacebookUserDataRequest
    {
        public FacebookUserDataRequest(string[] fields, string[] permissions)
        {
            Fields = fields;
            Permissions = permissions;
        }

        public string[] Fields { get; }
        public string[] Permissions { get; }
    }
}

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus
    {
        Canceled,
        Unauthorized,
        Completed,
        Error
    }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status, string message = "")
        {
            Data = data;
            Status = status;
            Message = message;
        }

        public T Data { get; }
        public FacebookActionStatus Status { get; }
        public string Message { get; }
    }

    public interface IFacebookClient
    {
        bool IsLoggedIn { get; }
        event EventHandler<FBEventArgs<string>> OnUserData;
        Task<FBEventArgs<string>> RequestUserDataAsync(string[] fields, string[] permissions);
        void Logout();
    }

    public class FacebookClientManager : IFacebookClient
    {
        public static IFacebookClient Current { get; set; } = new FacebookClientManager();

        /// <summary>
        /// The signed-in user's data as JSON (e.g. {"email":..,"first_name":..,"last_name":..,
        /// "picture":{"data":{"url":..}}}); null means the user cancels.
        /// </summary>
        public static string StandInUser { get; set; }

        public bool IsLoggedIn { get; private set; }
        public FacebookUserDataRequest LastRequest { get; private set; }

        public event EventHandler<FBEventArgs<string>> OnUserData;

        public Task<FBEventArgs<string>> RequestUserDataAsync(string[] fields, string[] permissions)
        {
            LastRequest = new FacebookUserDataRequest(fields, permissions);
            var user = StandInUser;
            IsLoggedIn = user != null;
            var result = user != null
                ? new FBEventArgs<string>(user, FacebookActionStatus.Completed)
                : new FBEventArgs<string>(null, FacebookActionStatus.Canceled, "Canceled");
            OnUserData?.Invoke(this, result);
            return Task.FromResult(result);
        }

        public void Logout()
        {
            IsLoggedIn = false;
        }
    }
}
