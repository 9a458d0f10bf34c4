/*
 * Defines a view with no drawing code of its own. It only holds a bindable Uri string, which binds
 * two-way by default.
 */
using System;
using Xamarin.Forms;

namespace PelreRio.Components
{
    public class iOSPdfViewer : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(iOSPdfViewer), null, BindingMode.TwoWay);

        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set
            {
                // Ordinal comparison, so a Uri that differs only in letter case is stored and
                // raises a notification.
                if (string.Equals(Uri, value, StringComparison.Ordinal))
                    return;
                SetValue(UriProperty, value);
                OnPropertyChanged(nameof(Uri));
            }
        }

        public iOSPdfViewer()
        {
        }
    }
}
