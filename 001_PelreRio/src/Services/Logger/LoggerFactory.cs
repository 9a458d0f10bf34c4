/*
 * Chooses which logger type to resolve from TypeLocator, based on the requested interface and the
 * app tracking transparency status. The constructor registers ILoggerService twice: a Granted
 * entry mapped to ILogger and a Denied entry mapped to IFooLogger. Create builds the (type,
 * status) pair and resolves the mapped type.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.Services.Logger
{
    public class LoggerFactory : ILoggerFactory
    {
        /// <summary>
        /// Keys are (requested type, permission status) pairs, and the value is the concrete
        /// interface to resolve.
        /// </summary>
        private readonly Dictionary<KeyValuePair<Type, PermissionStatus>, Type> _loggerByPermissionStatus;
        public LoggerFactory()
        {
            _loggerByPermissionStatus = new Dictionary<KeyValuePair<Type, PermissionStatus>, Type>();
            AddLoggerByPermissionStatus<ILoggerService, ILogger, IFooLogger>();
        }

        public virtual T Create<T>(PermissionStatus appTrackingTransparencyStatus)
        {
            // Android ignores the status and always resolves ILogger. The cast goes through object
            // because T is unconstrained, so a T that ILogger cannot convert to fails with an
            // InvalidCastException.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return (T)(object)TypeLocator.Resolve<ILogger>();
            }
            var registerLogger = new KeyValuePair<Type, PermissionStatus>(typeof(T),
                appTrackingTransparencyStatus == PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied);
            // Only Granted and Denied are registered, so any other status is treated as Denied and an
            // unregistered T throws here.
            if (!_loggerByPermissionStatus.TryGetValue(registerLogger, out var createLoggerType))
            {
                throw new KeyNotFoundException($"El tipo {typeof(T).FullName} no está configurado en el LoggerFactory.");
            }
            // For example, Create<ILoggerService>(PermissionStatus.Restricted) on iOS builds the
            // key (ILoggerService, Denied) and resolves IFooLogger.
            return (T) TypeLocator.Resolve(createLoggerType);
        }

        /// <summary>
        /// Registering the same TLogger twice throws, because Dictionary.Add rejects duplicate
        /// keys.
        /// </summary>
        private void AddLoggerByPermissionStatus<TLogger, TRealLogger, TFooLogger>()
        {
            _loggerByPermissionStatus.Add(new KeyValuePair<Type, PermissionStatus>(typeof(TLogger), PermissionStatus.Granted), typeof(TRealLogger));
            _loggerByPermissionStatus.Add(new KeyValuePair<Type, PermissionStatus>(typeof(TLogger), PermissionStatus.Denied), typeof(TFooLogger));
        }
    }
}
