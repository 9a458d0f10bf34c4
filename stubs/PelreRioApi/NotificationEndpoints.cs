namespace PelreRioApi
{
    /// <summary>/notifications/v1: push subscriptions and the notifications transfers and requests create.</summary>
    public static class NotificationEndpoints
    {
        private const string Base = "/notifications/v1";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost(Base + "/subscribe-device", (SubscribeRequest body) => store.Run(() =>
            {
                var user = store.UserById(body.UserId);
                if (string.IsNullOrWhiteSpace(body.RegistrationToken))
                    throw ApiError.BadRequest("Falta el token del dispositivo");
                store.Subscriptions.RemoveAll(s => s.RegistrationToken == body.RegistrationToken);
                store.Subscriptions.Add(new Subscription(user.Id, body.RegistrationToken, body.IsAndroid));
                return true;
            }));

            app.MapPost(Base + "/unsubscribe-device", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                store.Subscriptions.RemoveAll(s => s.UserId == user.Id);
                return true;
            }));

            // Newest first; listing them marks them read.
            app.MapGet(Base + "/user-notifications", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                var list = store.Notifications.Where(n => n.UserId == user.Id).OrderByDescending(n => n.Id).ToList();
                var result = list.Select(Json.Notification).ToList();
                list.ForEach(n => n.IsPending = false);
                return result;
            }));

            app.MapGet(Base + "/user-notifications-pendings", (string userId) => store.Run(() =>
            {
                var user = store.UserById(userId);
                return store.Notifications.Count(n => n.UserId == user.Id && n.IsPending);
            }));
        }
    }
}
