using WelroTor.View.CommentView;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelroTor
{
    public partial class AdminEventDetail : ContentPage
    {
        Event Evento;
        UserToken Token;
        INetworkConnection networkConnection;
        bool networkStatus;
        EventRateCountList list;
        private bool _isBusy;
        /// <summary>
        /// Raises a property-change notification so that any binding, such as a pull-to-refresh
        /// indicator, follows the flag.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Each read returns a new Command. Its action sets IsBusy around RefreshData, which sets
        /// the flag again itself.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsBusy = true;
                    await RefreshData();
                    IsBusy = false;
                });
            }
        }

        public AdminEventDetail(Event evento)
        {
            Evento = evento;
            InitializeComponent();
            EventTitle.Text = Evento.Name;
            // Execute starts the async refresh without waiting for it, so the constructor returns
            // before the list and totals are filled.
            RefreshCommand.Execute(null);
        }

        public async void ShowLeftUsers(object sender, EventArgs e)
        {
            RatingsLeftPage rates = new RatingsLeftPage(Evento);

            // Pushes with animation on iOS and without it on Android. On any other platform
            // nothing is pushed.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    await Navigation.PushAsync(rates, true);
                    break;
                case Device.Android:
                    await Navigation.PushAsync(rates, false);
                    break;
            }
        }

        private async void OnItemSelected(object sender, EventArgs e)
        {
            await RefreshData();
        }

        /// <summary>
        /// Returning true marks the back press as handled, so only the PopAsync here removes the
        /// page, animated on iOS only.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                Navigation.PopAsync(true);
            }
            else
            {
                Navigation.PopAsync(false);
            }

            return (true);
        }

        /// <summary>
        /// Connectivity is checked again on every call. If the fetch returns null, the previous
        /// list and totals stay on screen.
        /// </summary>
        private async Task RefreshData()
        {
            
            networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;
            if (networkStatus)
            {
                IsBusy = true;
                list = await WelroTor.TodoManager.GetEventRateCount(Evento);
                if (list != null)
                {
                    listView.ItemsSource = list.Rates;
                    TotalNames.Text = "Total Calificaciones / Total Usuarios";
                    // Formats as TotalRates then TotalUsers, for example 12 ratings from 5 users
                    // shows "12 / 5".
                    Totals.Text = list.TotalRates.TotalRates.ToString() + " / " + list.TotalRates.TotalUsers.ToString();
                }
                IsBusy = false;
            }
            else if (Navigation.NavigationStack.LastOrDefault() == this)
            {
                await DisplayAlert("Error", "No hay conexión a internet en este momento", "OK");
            }
        }
    }
}
