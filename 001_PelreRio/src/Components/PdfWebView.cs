/*
 * Extends WebView with a two-way bindable Uri string, kept in the bindable store and announced
 * through change notification when it differs from the current value.
 */
using System;
using Xamarin.Forms;
namespace PelreRio.Components
{
    public class PdfWebView :WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfWebView), null, BindingMode.TwoWay);
        public string Uri
        {
            get => (string)GetValue(UriProperty);
            set
            {
                // Comparison is ordinal, so a differently cased address counts as a change.
                if (Uri == value)
                {
                    return;
                }

                SetValue(UriProperty, value);
                OnPropertyChanged(nameof(Uri));
            }
        }
        public PdfWebView()
        {
        }
    }
}
