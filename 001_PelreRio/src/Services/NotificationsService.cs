/*
 * Wraps the notifications API. It subscribes or unsubscribes a device, lists a user's
 * notifications, counts that user's pending ones, and sends a notification to a user. Each method
 * forwards its argument to the matching INotificationsApi call inside the inherited ExecuteRequest
 * and returns the result's Data. Nothing is cached between calls, so every count or list reflects
 * a fresh request.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PelreRio.ApiClient;
using PelreRio.ApiClient.ApisInterfaces;
using PelreRio.Models;

namespace PelreRio.Services
{
    public class NotificationsService : PelreRioBaseService, INotificationsService
    {
        public NotificationsService(IAppHttpClient httpClientSingleton, IApiExceptionManager apiExceptionManager) : base(httpClientSingleton, apiExceptionManager)
        {
        }

        /// <summary>
        /// Subscribing takes a full SubscribeRequest body, while unsubscribing below needs only the
        /// userId.
        /// </summary>
        public async Task<bool> SubscribeDeviceAsync(SubscribeRequest subscribeRequest)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<INotificationsApi>().SubscribeDeviceAsync(subscribeRequest))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<bool> UnsubscribeDeviceAsync(string userId)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<INotificationsApi>().UnsubscribeDeviceAsync(userId))
                .ConfigureAwait(false);
            return result.Data;
        }

        public async Task<List<Notification>> GetUserNotificationsAsync(string userId)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<INotificationsApi>().GetUserNotificationsAsync(userId))
                .ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Returns the pending count as the int Data of the response; no counting happens locally
        /// from the full notification list.
        /// </summary>
        public async Task<int> GetUserPendingsNotificationsAsync(string userId)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<INotificationsApi>().GetUserPendingsNotificationsAsync(userId))
                .ConfigureAwait(false);
            return result.Data;

        }

        /// <summary>
        /// The bool result comes straight from Data and is not checked here.
        /// </summary>
        public async Task<bool> SendNotificationToUserAsync(NotificationRequest notificationRequest)
        {
            var result = await ExecuteRequest(
                () => GetRestServiceFor<INotificationsApi>().SendNotificationToUserAsync(notificationRequest))
                .ConfigureAwait(false);
            return result.Data;

        }
    }
}
