using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using WelroTor.Services;
using Xamarin.Forms;

namespace WelroTor
{
    public partial class FilesPage : ContentPage
    {
        /// <summary>
        /// Re-resolved from DependencyService before every check, so it holds whichever instance
        /// was resolved last.
        /// </summary>
        INetworkConnection networkConnection;
        /// <summary>
        /// Result of the latest check, overwritten by OnAppearing, IsNetworkAvailable and
        /// OnItemSelected.
        /// </summary>
        bool networkStatus;
        public ICommand RefreshCommand
        {
            get
            {
                // A new Command is built on each get; IsBusy is raised before ReloadData and
                // lowered after it completes.
                return new Command(async (object obj) =>
                {
                    IsBusy = true;
                    await ReloadData();
                    IsBusy = false;
                });
            }
        }

        public FilesPage()
        {
            // The page is its own binding context, so XAML bindings resolve against members such
            // as RefreshCommand and IsInformative.
            BindingContext = this;
            InitializeComponent();
        }

        public FilesPage(bool hasBackButton) : this()
        {
            // FilesPage(false) gives IsInformative true and hides the navigation back button;
            // FilesPage(true) leaves both as the default.
            IsInformative = !hasBackButton;
            if (!hasBackButton)
            {
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        public bool IsInformative { get; set; }

        protected override bool OnBackButtonPressed()
        {
            if (IsInformative)
            {
                // Returning true marks the back press as handled, so an informative page cannot be
                // left this way.
                return true;
            }
            return base.OnBackButtonPressed();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;

            // Clearing the selection lets the same row be tapped again, since OnItemSelected only
            // fires when the selection changes.
            listView.SelectedItem = null;

            if (networkStatus)
            {
                // The cache is reused when present, so files are only downloaded while
                // Data.myFiles is still null.
                List<File> loadfiles = Data.myFiles;
                if (loadfiles != null)
                {
                    listView.ItemsSource = loadfiles;
                }
                else
                {
                    List<File> files = await TodoManager.Getfiles();
                    if (files != null)
                    {
                        listView.ItemsSource = files;
                        Data.myFiles = files;
                    }
                }
            }
            else
            {
                await DisplayAlert("Error", "No hay conexion a internet en este momento", "OK");
            }


        }

        public async void OnQRClicked(object sender, EventArgs e)
        {
            await QRService.OnQRClicked(this);
        }
        private async Task ReloadData()
        {

            if (IsNetworkAvailable())
            {
                List<File> files = await TodoManager.Getfiles();
                // A null fetch result keeps showing the cached list and leaves the cache
                // untouched.
                listView.ItemsSource = files ?? Data.myFiles;
                if (files != null)
                {
                    Data.myFiles = files;
                }
            }
            else
            {
                await DisplayAlert("Error", "No hay conexión a internet en este momento", "OK");
            }
        }

        bool IsNetworkAvailable()
        {
            networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;
            return networkStatus;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem below raises this handler again with null; this check ignores
            // that second call.
            if (listView.SelectedItem != null)
            {
                networkConnection = DependencyService.Get<INetworkConnection>();
                networkConnection.CheckNetworkConnection();
                networkStatus = networkConnection.IsConnected;

                if (networkStatus)
                {
                    // The as cast yields null when the selected item is not a File.
                    var item = e.SelectedItem as File;

                    if (item.FileUrl != null)
                    {
                        Device.OpenUri(new Uri( item.FileUrl));
                    }
                    listView.SelectedItem = null;
                }
            }
        }
    }
}
