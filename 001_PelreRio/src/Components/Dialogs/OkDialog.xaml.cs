/*
 * Shows a titled message dialog, optionally flagged as an error; a tap sets the Proccess result to
 * true and pops the popup.
 */
using PelreRio.Components.Dialogs.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Components.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OkDialog : DialogBase
	{
		public OkDialog(string title, string message, bool isError = false)
		{
			InitializeComponent();
			Message = message;
			Title = title;
			IsError = isError;
		}

		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// Acts only while the result is still unset, so repeated taps neither set it again nor
			// pop the dialog twice.
			if (Proccess.Task.Status.Equals(TaskStatus.WaitingForActivation))
			{
				Proccess.SetResult(true);
				_popupNavigation.PopAsync();
			}
		}
	}
}
