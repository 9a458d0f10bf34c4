/*
 * Builds a one-way XAML binding to a named text on LocalizationResourceManagerHelper's indexer, so
 * the shown text follows SetCulture.
 */
using System;
using PelreRio.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Extensions
{
    /// <summary>
    /// XAML markup for a text of AppResources that follows the chosen culture.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        public string StringFormat { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            // For Text "Accept" the path is "[Accept]", which calls the helper's indexer.
            // SetCulture raises PropertyChanged for all properties, so every such binding reads
            // its text again.
            return new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationResourceManagerHelper.Instance, stringFormat: StringFormat);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
