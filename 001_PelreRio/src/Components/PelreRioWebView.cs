/*
 * Adds a bindable CurrentUrl string to the platform web view. Its default binding mode is two-way,
 * and it defaults to null.
 */
using System;
using Xamarin.Forms;
namespace PelreRio.Components
{
    public class PelreRioWebView : WebView
    {

        public string CurrentUrl
        {
            get => (string)GetValue(CurrentUrlProperty);
            set
            {
                // Ordinal comparison, so URLs that differ only in letter case still count as a
                // change.
                if (string.Equals(CurrentUrl, value, StringComparison.Ordinal))
                    return;
                SetValue(CurrentUrlProperty, value);
                OnPropertyChanged(nameof(CurrentUrl));
            }
        }

        public static readonly BindableProperty CurrentUrlProperty = BindableProperty.Create(nameof(CurrentUrl), typeof(string), typeof(PelreRioWebView), null, BindingMode.TwoWay);
    }
}
