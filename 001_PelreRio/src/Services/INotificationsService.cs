/*
 * Subscribes a device with a request object, unsubscribes by user id, lists a user's
 * notifications, counts the pending ones as an integer, and sends a notification to a user.
 */
using PelreRio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelreRio.Services
{
    public interface INotificationsService
    {
        Task<bool> SubscribeDeviceAsync(SubscribeRequest subscribeRequest);

        Task<bool> UnsubscribeDeviceAsync(string userId);

        Task<List<Notification>> GetUserNotificationsAsync(string userId);

        Task<int> GetUserPendingsNotificationsAsync(string userId);

        Task<bool> SendNotificationToUserAsync(NotificationRequest notificationRequest);
    }
}
