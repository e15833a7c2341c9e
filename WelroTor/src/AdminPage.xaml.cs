using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;
using System.Threading.Tasks;

namespace WelroTor
{
    public partial class AdminPage : ContentPage
    {
        /// <summary>
        /// Set only by the constructor that takes a token; the parameterless constructor leaves it
        /// null.
        /// </summary>
        private UserToken Token;
        /// <summary>
        /// Looked up again from DependencyService before every reload and selection; networkStatus
        /// holds the IsConnected value read right after CheckNetworkConnection.
        /// </summary>
        INetworkConnection networkConnection;
        bool networkStatus;

        public ObservableCollection<Event> ItemsList { get; set; }

        bool _isRefreshing = false;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public ICommand RefreshCommand
        {
            get
            {
                // A new Command is built on each get. IsRefreshing goes true before the awaited
                // reload and false after it, so bindings see exactly the span of the load.
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    await ReloadData();
                    IsRefreshing = false;
                });
            }
        }

        public AdminPage()
        {
            ItemsList = new ObservableCollection<Event>();
            // The page is its own binding source, so XAML bindings can reach ItemsList,
            // IsRefreshing and RefreshCommand.
            BindingContext = this;
            InitializeComponent();
            // Execute starts the async reload without waiting, so the constructor returns before
            // the list is filled.
            RefreshCommand.Execute(null);
        }
        public AdminPage(UserToken token)
        {
            Token = token;
            ItemsList = new ObservableCollection<Event>();
            BindingContext = this;
            InitializeComponent();
            RefreshCommand.Execute(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // iOS pops with animation and other platforms without. Returning true marks the press
            // as handled, so the default back navigation does not also run.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Navigation.PopAsync(true);
            }
            else
            {
                Navigation.PopAsync(false);
            }
            return true;
        }

        private async Task ReloadData()
        {
            networkConnection = DependencyService.Get<INetworkConnection>();
            // CheckNetworkConnection must run before IsConnected is read, or the status may be
            // stale.
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;

            if (networkStatus)
            {
                List<Event> eventList = await TodoManager.GetTasksAsync();

                // A null result from the server fetch is replaced by the local Data.myEvents list.
                if(eventList == null)
                {
                    eventList = Data.myEvents;
                }

                // The collection is cleared and refilled rather than replaced, so the bound list
                // keeps its reference; only events with EnableStars are added.
                ItemsList.Clear();
                foreach (var eventItem in eventList)
                {
                    if(eventItem.EnableStars)
                    {
                        ItemsList.Add(eventItem);
                    }
                }
            }
            else
            {
                List<Event> eventList = Data.myEvents;
                ItemsList.Clear();
                foreach (var eventItem in eventList)
                {
                    if (eventItem.EnableStars)
                    {
                        ItemsList.Add(eventItem);
                    }
                }
                // The alert is shown only while this page is on top of the navigation stack, so a
                // reload that ends after the user moved on does not pop up over another page.
                if (Navigation.NavigationStack.LastOrDefault() == this)
                {
                    await DisplayAlert("Error", "No hay conexión a internet en este momento", "OK");
                }
            }
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem at the end fires this handler again with null; this check
            // makes that second call do nothing.
            if (listView.SelectedItem != null)
            {
                networkConnection = DependencyService.Get<INetworkConnection>();
                networkConnection.CheckNetworkConnection();
                networkStatus = networkConnection.IsConnected;

                // If the selected item is not an Event, the detail page receives null.
                var detailPage = new AdminEventDetail(e.SelectedItem as Event);


                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Navigation.PushAsync(detailPage);
                }
                else
                {
                    await Navigation.PushAsync(detailPage, false);
                }
            }
            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
        }
    }
}
