using WelroTor.Services;
using WelroTor;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;

namespace WelroTor
{
    /// <summary>
    /// Clase con los métodos para mostrar los eventos en lista
    /// </summary>
    public partial class TodoListPage : ContentPage
    {
        /// <summary>
        /// Token del usuario logueado en la sesión
        /// </summary>
        UserToken Token;
        /// <summary>
        /// Bool para verificar si la vista es para valoraciones
        /// </summary>
        bool IsEvaluation;

        bool _isRefreshing;
        ObservableCollection<EventListItem> eventsList;

        /// <summary>
        /// Raises a change notification on each set so that a bound refresh indicator follows the
        /// value.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        /// <summary>
        /// Each read builds a new Command. It marks the page busy, warns if offline, reloads, and
        /// clears busy on the main thread. CheckConnection only shows an alert, so ReloadData still
        /// runs when offline and falls back to the cache.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () => {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });

                    IsBusy = true;
                    OnPropertyChanged(nameof(IsBusy));

                    await CheckConnection();

                    await ReloadData();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                });
            }
        }

        /// <summary>
        /// Same sequence as RefreshCommand but without the connection warning; the token
        /// constructor runs it for the first load.
        /// </summary>
        public ICommand StartPage
        {
            get
            {
                return new Command(async () => {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = true;
                    });

                    IsBusy = true;
                    OnPropertyChanged(nameof(IsBusy));
                    await ReloadData();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsBusy = false;
                    });
                });
            }
        }
        /// <summary>
        /// Estado de red en la vista (Online/Offline)
        /// </summary>
        INetworkConnection networkConnection;
        public bool openingView { get; private set; } = false;
        public ObservableCollection<EventListItem> EventsList { get => eventsList; set { eventsList = value; } }
        /// <summary>
        /// Last connectivity reading; ReloadData and OnItemSelected overwrite it on every call.
        /// </summary>
        bool networkStatus;
        public TodoListPage()
        {
            BindingContext = this;
            Title = "Agenda";
            EventsList = new ObservableCollection<EventListItem>();

            InitializeComponent();
            // A refresh runs whenever the app sends "action". This constructor sets no token and
            // starts no initial load; without a token, ReloadData loads nothing.
            MessagingCenter.Subscribe<WelroTor, string>(this, "action", (sender, value) => {
                RefreshCommand.Execute(null);
            });

        }
        /// <summary>
        /// isEvaluation switches the list from upcoming events to ended events that have stars
        /// enabled; the stored token drives every load.
        /// </summary>
        public TodoListPage(UserToken token, string title = "Agenda", bool isEvaluation = false)
        {
            BindingContext = this;
            this.Token = token;
            IsEvaluation = isEvaluation;
            Title = title;
            EventsList = new ObservableCollection<EventListItem>();

            InitializeComponent();
            // Execute starts the async load without waiting, so the constructor returns before any
            // rows are bound.
            StartPage.Execute(null);
            // The page itself subscribes, so the messaging center holds it only weakly and a
            // closed page is not kept alive by its subscription.
            MessagingCenter.Subscribe<WelroTor, string>(this, "action", (sender, value) => {
                RefreshCommand.Execute(null);
            });

        }
            
        /// <summary>
        /// Clase para obtener la lista de eventos en base al Json consumido
        /// </summary>
        /// <returns>Devuelve la lista de eventos</returns>
        async Task ReloadData()
        {
            // Without a token nothing is fetched and the list keeps whatever it already shows.
            if (Token == null)
                return;
            networkStatus = CrossConnectivity.Current.IsConnected;


            if (networkStatus == true)
            {
                // The three fetches run one after another. The attendance query reads
                // HostedEventId and UserId from Application.Current.Properties rather than from
                // Token, so those keys must already be set.
                var ratings = await TodoManager.GetUserRatings(Token.ID);
                var list = await TodoManager.GetTasksAsync(Token.HostedEventId);
                var assistances = await TodoManager.GetAll<Attendance>(5000, Application.Current.Properties["HostedEventId"].ToString(), new Dictionary<string, object> { { "UserId", Application.Current.Properties["UserId"].ToString() } });
                if (assistances != null)
                {
                    // The local attendance table is replaced only when the server answered, and
                    // only records whose UserId equals Token.ID are saved back.
                    EventDatabase.DeleteAll<Attendance>();
                    assistances.Where(w => w.UserId.Equals(Token.ID)).ForEach(EventDatabase.Save);
                }
                if (list != null)
                {
                    // Rows are built before the cache is refreshed. The cache update is posted to
                    // the main thread and does nothing while Data.myEvents is null.
                    await ShowEvents(list, ratings);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Data.myEvents?.Clear();
                        Data.myEvents?.AddRange(list);
                    });
                }
                else
                {
                    // If the server returned no list, cached events are shown with null ratings,
                    // so every row has IsRated false.
                    list = Data.myEvents;
                    if (list != null) await ShowEvents(list, null);
                }
            }

            else
            {
                // The offline alert appears only while this page is on top of the navigation
                // stack; the cached events are shown either way.
                if (Navigation.NavigationStack.LastOrDefault() == this)
                {
                    await DisplayAlert("Error", "No tienes conexión a internet en este momento", "OK");
                }

                var list = Data.myEvents;
                if (list != null) await ShowEvents(list, null);
            }
        }

        /// <summary>
        /// Método para agrupar los eventos en base a los parámetros aceptados para cada uno.
        /// </summary>
        /// <param name="events">Lista de eventos</param>
        /// <returns></returns>
        async Task ShowEvents(List<Event> events, List<ItemUserRating> ratings)
        {
            // Rows are built from the events that pass the filter below, then grouped by day.
            List<EventListItem> groupedEvents = new List<EventListItem>();
            foreach (var item in events)
            {
                //validar si ya tiene el registro de asistencia
                Attendance assistance = EventDatabase.GetFirst<Attendance>(att => att.TodoItemId.Equals(item.ID));
                if (item.EnableStars.Equals(IsEvaluation) && item.IsEvent) //Hace filtrado de eventos que requieren valoración o no; según sea el caso.
                {
                    // In evaluation mode, events that have not ended yet are skipped; in agenda
                    // mode, events that have already ended are skipped. For example, an event that
                    // ended yesterday appears only in evaluation mode.
                    if (IsEvaluation && item.EndDate > DateTime.Now)
                        continue;
                    if (!IsEvaluation && item.EndDate < DateTime.Now)
                        continue;
                    // ValidAssistance comes from the local attendance lookup above. IsRated is
                    // true only when ratings contains an entry whose ItemId matches the event's
                    // ID, so with null ratings it is false. CanRate follows the page mode.
                    var ev = new EventListItem
                    {
                        ValidAssistance = assistance != null,
                        Date = item.Date,
                        Done = item.Done,
                        EnableStars = item.EnableStars,
                        EndDate = item.EndDate,
                        ID = item.ID,
                        IsRated = ratings != null && ratings.Exists(w => w.ItemId == item.ID),
                        CanRate = IsEvaluation,
                        Name = item.Name,
                        Notes = item.Notes,
                        Spc = item.Spc,
                        Location = item.Location,
                        QRCode = item.QRCode,
                        IsEvent = item.IsEvent,
                        HasExpositor = item.HasExpositor,
                        IsOptional = item.IsOptional,
                    };
                    groupedEvents.Add(ev);
                }

            }
            ObservableCollection<GroupedEvent> groups = new ObservableCollection<GroupedEvent>();

            // Groups are keyed on the day-of-month number only, and they appear in the order each
            // day first occurs in events.
            groupedEvents
            .GroupBy(evItem => evItem.Date.Day).ForEach((obj) => groups.Add(new GroupedEvent(obj.ToList())));

            Device.BeginInvokeOnMainThread(() =>
            {
                // ItemsSource is replaced on the main thread because this method can run after
                // awaits on another thread.
                listView.ItemsSource = groups;
            });

        }
        /// <summary>
        /// One list section: its Date comes from the first item, and GroupBy never yields an empty
        /// group, so FirstOrDefault always finds an item here.
        /// </summary>
        public class GroupedEvent : ObservableCollection<EventListItem>
        {
            public DateTime Date { get; set; }
            public GroupedEvent(List<EventListItem> events)
            {
                Date = events.FirstOrDefault().Date;
                events.ForEach(obj => Add(obj));

            }
        }

        /// <summary>
        /// Opens the item editor on a new, empty Event; the push is animated only on iOS.
        /// </summary>
        async void OnAddItemClicked(object sender, EventArgs e)
        {

            var todoItem = new Event();
            var todoPage = new TodoItemPage();
            todoPage.BindingContext = todoItem;
            if (Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(todoPage, true);
            }
            else
            {
                await Navigation.PushAsync(todoPage, false);
            }
        }

        /// <summary>
        /// Hands the scan to QRService, passing this page.
        /// </summary>
        public async void OnQRClicked(object sender, EventArgs e)
        {
            await QRService.OnQRClicked(this);
            string id = null;
            if (id != null)
            {
                //Marcar como si ya hubiera asistido al evento que se validó el asiento de Succes
                var itemEvento = EventsList.FirstOrDefault(w => w.ID == id);
                itemEvento.ValidAssistance = true;
            }

        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The handler ends by setting SelectedItem back to null, which raises this event
            // again; this early return ignores that second call and lets the same row be tapped
            // again.
            if (((ListView)sender).SelectedItem == null)
                return;
            //validar el estado de la red
            networkConnection = DependencyService.Get<INetworkConnection>();
            // Reads connectivity through the platform INetworkConnection service and stores the
            // result in networkStatus.
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;
            if (IsEvaluation)
            {
                EventListItem item = e.SelectedItem as EventListItem;
                DataEntryPageEvaluation page = new DataEntryPageEvaluation(Title, item, Token);
                page.OnExit += (s, ev) =>
                {
                    // When the evaluation page exits, its DataEventArgs result is copied into the
                    // row's IsRated flag.
                    item.IsRated = ((DataEventArgs)ev).Result;
                };
                await Navigation.PushAsync(page, true);

            }
            else
            {
                EventListItem item = e.SelectedItem as EventListItem;
                DataEntryPage page = new DataEntryPage(Title, item, Token);
                await Navigation.PushAsync(page, true);

            }
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Only warns through the app's main page; it returns in both cases and does not stop the
        /// caller.
        /// </summary>
        public async Task CheckConnection()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert("Aviso", "Comprueba la conexión a Internet", "Ok");
                return;
            }
        }
    }
}
