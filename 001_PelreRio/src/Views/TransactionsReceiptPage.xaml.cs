/*
 * Shows a transaction receipt bound to its view model and keeps the user on the page; a tap
 * renders the receipt view to an A4 PDF in app storage, then passes the file path to the view
 * model for sharing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.ViewModels.Transactions;
using System.IO;
using Xamarin.Essentials;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsReceiptPage : BasePage
    {
        TransactionsReceiptViewModel vm;
        public TransactionsReceiptPage()
        {
            InitializeComponent();


            vm = new TransactionsReceiptViewModel(LoggerService, TypeLocator.Resolve<Settings.IAppSettings>());

            BindingContext = vm;

            vm.Title = "TransactionsReceiptPage";
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it cannot leave this page.
            return true;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var pdf = PdfSharp.Xamarin.Forms.PDFManager.GeneratePDFFromView(PdfView,
                            PdfSharpCore.PageOrientation.Portrait,
                            PdfSharpCore.PageSize.A4,
                            shouldApplyAppRasterScale: true);
            // For example, a RefCode text of "AB12" gives "AB12.pdf" inside the app data
            // directory.
            string filePath = Path.Combine(FileSystem.AppDataDirectory, RefCode.Text) + ".pdf";

            try
            {
                pdf.Save(filePath);
                await vm.ShareClicked(filePath);
            }
            catch 
            {
            }
         }


    }
}
