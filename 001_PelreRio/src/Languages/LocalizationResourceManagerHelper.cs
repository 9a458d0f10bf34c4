using System.ComponentModel;
using System.Globalization;

namespace PelreRio.Languages
{
    /// <summary>
    /// Gives the app's texts in the chosen culture, and tells bindings to read them again when the
    /// culture changes.
    /// </summary>
    public class LocalizationResourceManagerHelper : INotifyPropertyChanged
    {
        public static LocalizationResourceManagerHelper Instance { get; } = new LocalizationResourceManagerHelper();

        private LocalizationResourceManagerHelper()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo CurrentCulture { get; private set; } = CultureInfo.CurrentUICulture;

        public string this[string text] => AppResources.ResourceManager.GetString(text, CurrentCulture) ?? text;

        public void SetCulture(CultureInfo culture)
        {
            CurrentCulture = culture;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
