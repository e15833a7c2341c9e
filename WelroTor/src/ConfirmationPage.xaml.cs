/*
 * Popup that shows a message and a title with a configurable button colour, bound to itself. Each
 * property setter raises change notification, so values set after construction reach the view. The
 * close handler pops the top popup with animation. The content fades to full opacity after the
 * appearing animation and to half opacity as disappearing begins.
 */
using System;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    public partial class ConfirmationPage : PopupPage
    {
        string message;
        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        private string mTitle;
        public string MTitle
        {
            get
            {
                return mTitle;
            }
            set
            {
                mTitle = value;
                OnPropertyChanged(nameof(MTitle));
            }
        }

        private string bColor;
        public string ButtonColor
        {
            get
            {
                return bColor;
            }
            set
            {
                bColor = value;
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        public ConfirmationPage()
        {
            InitializeComponent();
            // The backing field is written directly without notification; BindingContext is
            // assigned after it, so the bindings still read "Red" when they attach.
            bColor = "Red";
            BindingContext = this;
        }

        async void OnClose(object sender, EventArgs e)
        {
            // Pops the topmost popup on the shared popup stack, which is this page when it is
            // showing.
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async override Task OnAppearingAnimationEndAsync()
        {
            await Content.FadeTo(1);
        }

        protected async override Task OnDisappearingAnimationBeginAsync()
        {
            await Content.FadeTo(0.5);
        }
    }
}
