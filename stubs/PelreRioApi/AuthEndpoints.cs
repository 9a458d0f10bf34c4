/*
 * Maps the authentication routes onto the web app; every handler works inside store.Run, finds its
 * user in Store, and either returns a bool or an object such as Json.Login or throws
 * ApiError.BadRequest with a Spanish message. Confirmation and reset codes are kept on the user
 * and handed to Store.Outbox. The confirm and reset routes compare them, e-mail codes ignoring
 * case, and clear them on success; a wrong e-mail code gives null rather than an error. Social and
 * Apple sign-up reuse a user found by Apple id or e-mail, or create a verified one whose password
 * is the e-mail unless one is given.
 */
namespace PelreRioApi
{
    /// <summary>/authentication/v1: sign-up, e-mail confirmation, login, password reset and change.</summary>
    public static class AuthEndpoints
    {
        private const string TokenAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/authentication/v1/signup", (SignUpRequest body, bool? isFromAppleSignIn) =>
                store.Run(() => SignUp(store, body, isFromAppleSignIn ?? false)));

            app.MapPost("/authentication/v1/confirm-email", (EmailConfirmationRequest body) => store.Run(() =>
            {
                var user = store.UserByEmail(body.Email);
                var token = body.EmailConfirmationToken?.Trim();
                if (user.EmailToken == null || !string.Equals(user.EmailToken, token, StringComparison.OrdinalIgnoreCase))
                    return null;
                user.EmailVerified = true;
                user.EmailToken = null;
                return Json.Login(user);
            }));

            app.MapPost("/authentication/v1/resend-email-confirmation", (string email) => store.Run(() =>
            {
                var user = store.UserByEmail(email);
                if (user.EmailVerified)
                    return false;
                SendEmailToken(user);
                return true;
            }));

            app.MapPost("/authentication/v1/login", (SignInRequest body) => store.Run(() =>
            {
                var user = store.FindUserByEmail(body.Email);
                if (user == null || !Store.CheckPassword(user, body.Password))
                    throw ApiError.BadRequest("El e-mail o la contraseña son incorrectos");
                return Json.Login(user);
            }));

            app.MapGet("/authentication/v1/password", (string email) => store.Run(() =>
            {
                var user = store.UserByEmail(email);
                user.ResetToken = Store.RandomDigits(6);
                Store.Outbox("mail", user.Email, "password-reset-code", user.ResetToken);
                // The code travels by e-mail only; the app forwards this object to the next page.
                return new { name = user.Name, lastName = user.LastName, email = user.Email, passwordResetToken = (string)null };
            }));

            app.MapPost("/authentication/v1/password", (ResetUserPasswordRequest body) => store.Run(() =>
            {
                var user = store.UserByEmail(body.Email);
                if (user.ResetToken == null || user.ResetToken != body.PasswordResetToken?.Trim())
                    throw ApiError.BadRequest("El código de verificación es incorrecto");
                if (string.IsNullOrWhiteSpace(body.Password) || body.Password.Length < 6)
                    throw ApiError.BadRequest("La contraseña debe tener al menos 6 caracteres");
                Store.SetPassword(user, body.Password);
                user.ResetToken = null;
                return Json.Login(user);
            }));

            app.MapPost("/authentication/v1/password-change", (string userId, PasswordChangeRequest body) => store.Run(() =>
            {
                var user = store.UserById(userId);
                if (!Store.CheckPassword(user, body.OldPassword))
                    throw ApiError.BadRequest("La contraseña actual es incorrecta");
                if (string.IsNullOrWhiteSpace(body.NewPassword) || body.NewPassword.Length < 6)
                    throw ApiError.BadRequest("La contraseña debe tener al menos 6 caracteres");
                Store.SetPassword(user, body.NewPassword);
                return true;
            }));
        }

        private static object SignUp(Store store, SignUpRequest body, bool isFromAppleSignIn)
        {
            var apple = isFromAppleSignIn || body.IsFromAppleSignIn;
            if (body.IsFromSocialNetwork || apple)
            {
                // Social sign-in (password = e-mail): update and log in a known user, else create one.
                var known = (apple && !string.IsNullOrEmpty(body.AppleSignInUserId)
                        ? store.Users.FirstOrDefault(u => u.AppleId == body.AppleSignInUserId)
                        : null)
                    ?? store.FindUserByEmail(body.Email);
                if (known != null)
                {
                    known.AppleId ??= body.AppleSignInUserId;
                    known.Name ??= body.Name;
                    known.LastName ??= body.LastName;
                    known.ProfilePicture = body.ProfilePicture ?? known.ProfilePicture;
                    known.EmailVerified = true;
                    return Json.Login(known);
                }
                if (string.IsNullOrWhiteSpace(body.Email))
                    throw ApiError.BadRequest("El proveedor no informó un e-mail");
                var social = NewUser(store, body);
                social.AppleId = body.AppleSignInUserId;
                social.EmailVerified = true;
                return Json.Login(social);
            }

            if (string.IsNullOrWhiteSpace(body.Email) || !body.Email.Contains('@'))
                throw ApiError.BadRequest("El e-mail no es válido");
            if (string.IsNullOrWhiteSpace(body.Password) || body.Password.Length < 6)
                throw ApiError.BadRequest("La contraseña debe tener al menos 6 caracteres");
            if (store.FindUserByEmail(body.Email) != null)
                throw ApiError.BadRequest("Ya existe un usuario con ese e-mail");
            var user = NewUser(store, body);
            SendEmailToken(user);
            return Json.Login(user);
        }

        private static User NewUser(Store store, SignUpRequest body)
        {
            var user = new User
            {
                Id = store.NextId("user", 1),
                Name = body.Name?.Trim(),
                LastName = body.LastName?.Trim(),
                Email = body.Email?.Trim(),
                PhoneNumber = body.PhoneNumber,
                ProfilePicture = body.ProfilePicture,
            };
            Store.SetPassword(user, body.Password ?? body.Email);
            store.Users.Add(user);
            return user;
        }

        private static void SendEmailToken(User user)
        {
            user.EmailToken = Store.RandomCode(6, TokenAlphabet);
            Store.Outbox("mail", user.Email, "email-confirmation-code", user.EmailToken);
        }
    }
}
