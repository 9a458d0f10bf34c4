/*
 * Shows a Nuvei payment form in a web view and turns a successful payment redirect into app
 * navigation. The form link is read once from app settings and then cleared. Each web navigation
 * is checked, and the first URL containing "ppp_status=OK" has its query values packed into a
 * NuveiDto, serialized to JSON and passed to the successful_charge_usd route.
 */
using PelreRio.Components;
using PelreRio.Languages;
using PelreRio.Models.Transactions;
using PelreRio.Settings;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NuveiFormPage : BasePage
    {
        public NuveiFormPage()
        {
            InitializeComponent();

            // The link must be read before it is cleared below, or the view would load an empty
            // source.
            IAppSettings _appSettings = TypeLocator.Resolve<IAppSettings>();
            viewNuvei.Source = _appSettings.NuveiLink;

            //Limpiar url
            _appSettings.ClearValue(nameof(IAppSettings.NuveiLink));

            viewNuvei.Navigating += Webview_Navigating;
        }

        private async void Webview_Navigating(object sender, WebNavigatingEventArgs e)
        {
            string url = e.Url;

            // Other navigations are neither cancelled nor changed; they load normally in the web
            // view.
            if (url.Contains("ppp_status=OK"))
            {
                Uri uri = new Uri(url);

                // Get returns null for a missing key, so any field absent from the query stays
                // null in the DTO.
                NameValueCollection paramsNuvei = HttpUtility.ParseQueryString(uri.Query);

                var nuveiResponse = new NuveiDto
                {
                    Name = paramsNuvei.Get("nameOnCard"),
                    Email = paramsNuvei.Get("email"),
                    Currency = paramsNuvei.Get("currency"),
                    Amount = paramsNuvei.Get("totalAmount"),
                    TransactionID = paramsNuvei.Get("TransactionID"),
                    Status = paramsNuvei.Get("Status"),
                    AuthCode = paramsNuvei.Get("AuthCode"),
                    ResponseTimeStamp = paramsNuvei.Get("responseTimeStamp")
                };

                string strNuveiObject = JsonConvert.SerializeObject(nuveiResponse);

                // The handler is detached before the awaits, so a repeated success URL cannot
                // start a second redirect.
                viewNuvei.Navigating -= Webview_Navigating;

                // The stack is popped without animation first, so the success page opens from the
                // root page.
                await Shell.Current.Navigation.PopToRootAsync(false);
                await Shell.Current.GoToAsync("/" +
                    $"successful_charge_usd?NuveiObject={HttpUtility.UrlEncode(strNuveiObject)}");
            }
        }

        async void GoBack_Tapped(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }
    }
}
