/*
 * Builds one Autofac container for the app's services: settings, logging, the HTTP client and API
 * services, the SQLite repositories and the helpers, each as a single shared instance, plus the
 * dialog and social-login plugins. Autofac fills each type's constructor from these registrations,
 * so AppTrackingHelper, for example, receives the same IAppSettings as every other type that asks
 * for it. Start must run before any Resolve call. Calling Start again replaces the container, so
 * instances resolved earlier are not the ones that later calls get.
 */
using System;
using Acr.UserDialogs;
using Autofac;
using PelreRio.ApiClient;
using PelreRio.Helpers;
using PelreRio.Repositories;
using PelreRio.Sandbox;
using PelreRio.SecureRepository;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Plugin.FacebookClient;
using Plugin.GoogleClient;

namespace PelreRio
{
    /// <summary>
    /// The app's service locator. Start builds a new container, so every App begins with fresh
    /// singletons.
    /// </summary>
    public static class TypeLocator
    {
        /// <summary>
        /// Null until Start runs, so a Resolve call before then throws a NullReferenceException.
        /// </summary>
        private static IContainer _container;

        public static void Start()
        {
            var builder = new ContainerBuilder();

            // Registration order does not matter; Autofac matches constructor parameters by their
            // interface types.
            builder.RegisterType<AppSettings>().As<IAppSettings>().SingleInstance();
            builder.RegisterType<SecureStorageRepository>().As<ISecureStorageRepository>().SingleInstance();
            builder.RegisterType<AppState>().As<IAppState>().SingleInstance();
            builder.RegisterType<ServiceSandbox>().As<IServiceSandbox>().SingleInstance();
            builder.RegisterType<LoggerFactory>().As<ILoggerFactory>().SingleInstance();
            // One Logger instance serves ILogger, ILoggerService and Logger itself.
            builder.RegisterType<Logger>().As<ILogger>().As<ILoggerService>().AsSelf().SingleInstance();
            builder.RegisterType<FooLogger>().As<IFooLogger>().AsSelf().SingleInstance();

            builder.RegisterType<AppHttpClient>().As<IAppHttpClient>().SingleInstance();
            builder.RegisterType<ApiExceptionManager>().As<IApiExceptionManager>().SingleInstance();
            builder.RegisterType<AuthenticationService>().As<IAuthenticationService>().SingleInstance();
            builder.RegisterType<BalanceService>().As<IBalanceService>().SingleInstance();
            builder.RegisterType<CardService>().As<ICardService>().SingleInstance();
            builder.RegisterType<ContactsService>().As<IContactsService>().SingleInstance();
            builder.RegisterType<NewsService>().As<INewsService>().SingleInstance();
            builder.RegisterType<NotificationsService>().As<INotificationsService>().SingleInstance();
            builder.RegisterType<OnBoardingService>().As<IOnBoardingService>().SingleInstance();
            builder.RegisterType<OperationsService>().As<IOperationsService>().SingleInstance();
            builder.RegisterType<SecurityService>().As<ISecurityService>().SingleInstance();
            builder.RegisterType<TransactionService>().As<ITransactionService>().SingleInstance();

            builder.RegisterType<SQLiteAdapter>().As<ISQLiteAdapter>().SingleInstance();
            builder.RegisterType<NotificationsRepository>().As<INotificationsRepository>().SingleInstance();
            builder.RegisterType<PointsRepository>().As<IPointsRepository>().SingleInstance();
            builder.RegisterType<DollarQuoteRepository>().As<IDollarQuoteRepository>().SingleInstance();

            builder.RegisterType<ContactsHelper>().As<IContactsHelper>().SingleInstance();
            builder.RegisterType<MediaHelper>().As<IMediaHelper>().SingleInstance();
            builder.RegisterType<DateHelper>().As<IDateHelper>().SingleInstance();
            builder.RegisterType<AppTrackingHelper>().As<IAppTrackingHelper>().SingleInstance();
            builder.RegisterType<EncryptionHelper>().As<IEncryptionHelper>().SingleInstance();

            // These three have no SingleInstance, so Autofac calls the lambda on each resolve;
            // each lambda returns the plugin's own static instance.
            builder.Register(c => UserDialogs.Instance).As<IUserDialogs>();
            builder.Register(c => CrossGoogleClient.Current).As<IGoogleClientManager>();
            builder.Register(c => FacebookClientManager.Current).As<IFacebookClient>();

            // Building creates nothing yet; each singleton is created on its first Resolve.
            _container = builder.Build();
        }

        /// <summary>
        /// Asking for a type that is not registered here throws Autofac's
        /// ComponentNotRegisteredException. IDialogService, for example, is resolved through
        /// FreshIOC in the view models and the sandbox, not from this container.
        /// </summary>
        public static T Resolve<T>() => _container.Resolve<T>();

        public static object Resolve(Type type) => _container.Resolve(type);
    }
}
