// Local stand-in of the PelreRio wallet REST API (the server the app's Refit clients in
// 001_PelreRio/src/ApiClient call): authentication, balances and transfers, contacts, cards and
// card shipping, onboarding and identity validation, benefits, quotes and notifications.
// All state lives in memory (Store) and is created by requests; only reference data that no job
// creates is seeded. Outside parties behind the API (the Nuvei payment form, the Macro payment
// gateway, the SMS and e-mail senders, identity validation, the delivery service and the card
// issuer) are plain stand-ins inside it: codes the app would send by SMS or e-mail are printed
// to the console as "[outbox] ..." lines, and payments stay unpaid unless a test marks them paid
// through the /test/... endpoints (TestEndpoints.cs), which are not part of the app's contract.
// It does not serve /security/v1/free-coffee and /security/v1/free-beer and does not check the
// ApiKey header.
//
// Run: dotnet run --project stubs/PelreRioApi -- --urls http://127.0.0.1:5080
using System.Text.Json;
using Microsoft.AspNetCore.Http.Json;

namespace PelreRioApi
{
    public static class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>The configured stand-in, not yet started (tests start it in-process).</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");

            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.Configure<JsonOptions>(o =>
            {
                // Property names are written exactly as declared (the app's JSON names) and read
                // case-insensitively, as the app's Newtonsoft models do.
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.PropertyNameCaseInsensitive = true;
                o.SerializerOptions.NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString;
            });
            builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
            builder.Services.AddSingleton<Store>();

            var app = builder.Build();
            app.UseStatusCodePages(async context =>
            {
                var response = context.HttpContext.Response;
                await Api.WriteError(context.HttpContext, response.StatusCode, "Ruta o método no disponible");
            });
            app.Use(async (context, next) =>
            {
                try
                {
                    await next(context);
                }
                catch (ApiError e)
                {
                    await Api.WriteError(context, e.Status, e.Message);
                }
                catch (BadHttpRequestException e)
                {
                    await Api.WriteError(context, StatusCodes.Status400BadRequest, "Solicitud inválida: " + (e.InnerException?.Message ?? e.Message));
                }
                catch (JsonException e)
                {
                    await Api.WriteError(context, StatusCodes.Status400BadRequest, "Solicitud inválida: " + e.Message);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    await Api.WriteError(context, StatusCodes.Status500InternalServerError, "Error interno del servidor");
                }
                Console.WriteLine($"[api] {context.Request.Method} {context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
            });

            var store = app.Services.GetRequiredService<Store>();
            AuthEndpoints.Map(app, store);
            MoneyEndpoints.Map(app, store);
            CardEndpoints.Map(app, store);
            OnboardingEndpoints.Map(app, store);
            BenefitsEndpoints.Map(app, store);
            NotificationEndpoints.Map(app, store);
            TestEndpoints.Map(app, store);

            return app;
        }
    }

    /// <summary>A business failure: becomes the app's error body with this HTTP status.</summary>
    public sealed class ApiError : Exception
    {
        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }

        public static ApiError BadRequest(string message) => new ApiError(StatusCodes.Status400BadRequest, message);

        public static ApiError NotFound(string message) => new ApiError(StatusCodes.Status404NotFound, message);
    }

    /// <summary>The app's response shapes: the NewApiResponse envelope and PelreRioApiErrorResponse.</summary>
    public static class Api
    {
        public static IResult Ok(object data) => Results.Json(new { Data = data, HttpCode = 200, Result = "Ok", ErrorMessage = (string)null });

        /// <summary>HTTP 200 whose envelope carries a failure code (the app reads HttpCode, e.g. card status).</summary>
        public static IResult Refused(int httpCode, string message, object data) =>
            Results.Json(new { Data = data, HttpCode = httpCode, Result = "Error", ErrorMessage = message });

        public static async Task WriteError(HttpContext context, int status, string message)
        {
            if (context.Response.HasStarted)
                return;
            context.Response.Clear();
            context.Response.StatusCode = status;
            await context.Response.WriteAsJsonAsync(new { errorMessage = message, result = "Error", httpCode = status });
        }

        public static IResult Html(string title, string body, string head = "") =>
            Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title>{head}</head><body><h1>{title}</h1>{body}</body></html>", "text/html; charset=utf-8");

        /// <summary>The scheme and host the app reached us on, for links the app opens in a WebView.</summary>
        public static string BaseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}";

        /// <summary>A body sent as a serialized JSON string ("5"), or as plain text.</summary>
        public static async Task<string> ReadStringBody(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = (await reader.ReadToEndAsync()).Trim();
            if (text.StartsWith('"'))
                return JsonSerializer.Deserialize<string>(text);
            return text;
        }
    }
}
