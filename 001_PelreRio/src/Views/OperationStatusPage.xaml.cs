/*
 * Displays the outcome of an operation through a view model that the constructor creates and binds
 * as the page's binding context. Shell navigation passes an "operationType" query value to the
 * write-only OperationType property, which maps that text onto the view model's status enum. The
 * hardware back button is swallowed.
 */
using System;
using PelreRio.Enums;
using PelreRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [QueryProperty("OperationType", "operationType")]
    public partial class OperationStatusPage : BasePage
    {
        /// <summary>
        /// Created in the constructor, which runs before any query property is applied, so the
        /// OperationType setter can use it.
        /// </summary>
        private readonly OperationStatusViewModel _vm;

        public OperationStatusPage()
        {
            InitializeComponent();
            _vm = new OperationStatusViewModel(LoggerService);
            BindingContext = _vm;
            _vm.Title = nameof(OperationStatusViewModel);
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true reports the back press as handled, so the hardware back button does
            // not leave this page.
            return true;
        }

        public string OperationType
        {
            set
            {
                // Query values can arrive URL-encoded, so the value is unescaped before being
                // compared with the enum names. The comparison is case-sensitive, so "fail"
                // matches no case.
                var type = Uri.UnescapeDataString(value);

                switch (type)
                {
                    case nameof(OperationStatusType.Fail):
                        _vm.OperationType = OperationStatusType.Fail;
                        break;
                    case nameof(OperationStatusType.NetworkFail):
                        _vm.OperationType = OperationStatusType.NetworkFail;
                        break;
                    case nameof(OperationStatusType.Success):
                        _vm.OperationType = OperationStatusType.Success;
                        break;
                    case nameof(OperationStatusType.SystemFail):
                        _vm.OperationType = OperationStatusType.SystemFail;
                        break;
                    // Any unrecognised or differently cased text, such as "fail" or "Unknown", is
                    // shown as Success.
                    default:
                        _vm.OperationType = OperationStatusType.Success;
                        break;
                }
            }
        }
    }
}
