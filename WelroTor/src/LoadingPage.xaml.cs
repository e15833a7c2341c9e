/*
 * Shows a progress bar while it fills shared data, then replaces the app's main page with a
 * navigation page around TabPage. When online it fetches events, event locations, this user's
 * attendances and files from the server, and stores locations and attendances in EventDatabase.
 * When offline it takes events from EventDatabase. If loading fails, the Recargar control appears,
 * and Reload runs the whole load again.
 */
using WelroTor.Model;
using WelroTor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    public partial class LoadingPage : ContentPage
    {
        int skip;
        bool resto;
        /// <summary>
        /// Read once when the page is built. The properties key must exist, and ?. only guards
        /// against a null value stored under it.
        /// </summary>
        string HostedEventId = Application.Current.Properties["HostedEventId"]?.ToString();
        INetworkConnection networkConnection;
        bool networkStatus;

        List<UserToken> Usertoken;

        /// <summary>
        /// loadData is async void and is not awaited, so the constructor returns before loading
        /// ends. hostedEvent must not be null, because LogoUrl is read here.
        /// </summary>
        public LoadingPage(List<UserToken> usertoken, HostedEvent hostedEvent)
        {
            InitializeComponent();

            Usertoken = usertoken;

            loadData(Usertoken);

            // Only when offline and a logo URL is stored.
            if(!Plugin.Connectivity.CrossConnectivity.Current.IsConnected && !string.IsNullOrEmpty(hostedEvent.LogoUrl))
            {
                event_image.Source = hostedEvent.LogoUrl;
            }
        }

        /// <summary>
        /// Any exception from the service lookup or the call is caught and dropped, so a failed
        /// registration never reaches the caller.
        /// </summary>
        void RegisterUser(string user)
        {
            try
            {
                DependencyService.Get<INotificationService>().RegisterUser(user);
            }

            catch (Exception)
            {
            }
        }

        void AddAirshipTag(string tag)
        {
            try
            {
                DependencyService.Get<INotificationService>().RegisterTag(tag);
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On the online path the bar moves to 0.1, then 0.2, then 0.4 and finally 1.0, each step
        /// animated over 250 ms.
        /// </summary>
        async void loadData(List<UserToken> token)
        {
            // Verifico conexión de internet.
            networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;

            #region Metodo con conexion a internet
            if (networkStatus)
            {
                try
                {
                    await progress.ProgressTo(1 * .1, 250, Easing.BounceIn);
                    loadingText.Text = "Cargando Eventos....";

                    // Obtengo la información de los eventos.
                    Data.myEvents = await TodoManager.GetTasksAsync(HostedEventId);
                    
                        List<EventLocation> eventLocationList = await TodoManager.GetAll<EventLocation>();

                       if (eventLocationList != null)
                       {
                            foreach (EventLocation item in eventLocationList)
                            {
                                // Each fetched location is saved locally. A null list skips saving
                                // and keeps what the database already holds.
                                EventDatabase.Save(item);
                            }
                        }

                        // Obtengo las listas de asistencia.
                        List<Attendance> attendances = await TodoManager.GetAll<Attendance>(1000, HostedEventId);
                        if (attendances != null)
                        {
                            // Local attendances are wiped only after a non-null fetch, so a failed
                            // request keeps the old rows. Only rows whose UserId equals
                            // token[0].ID are saved back. An empty token list throws here, and the
                            // catch below shows Recargar.
                            EventDatabase.DeleteAll<Attendance>();
                            attendances.Where(w => w.UserId.Equals(token[0].ID)).ForEach(EventDatabase.Save);
                        }

                    // Solicito y recibo la información de los archivos.
                    await progress.ProgressTo(2 * .1, 250, Easing.BounceIn);
                    loadingText.Text = "Cargando Materiales....";

                    Data.myFiles = await TodoManager.Getfiles(HostedEventId);

                    await progress.ProgressTo(4 * .1, 250, Easing.BounceIn);

                    loadingText.Text = "Cargando Fotos....";
                    // Holds the "Cargando Fotos" label on screen for one second before finishing.
                    await Task.Delay(1000);

                    await progress.ProgressTo(1.0, 250, Easing.Linear);

                    loadingText.Text = "Inicializando....";
                    var page = new TabPage(token);
                    // Replacing MainPage discards this page. Both branches build the same
                    // navigation page, with red bar text on a white bar.
                    Application.Current.MainPage = new NavigationPage(page)
                    {
                        BarTextColor = Color.FromRgb(219, 32, 34),
                        BarBackgroundColor = Color.White
                    };

                }
                catch (NullReferenceException e)
                {
                    // Any failure in the online path stops the sequence where it was and only
                    // shows the retry control. The bar stays at the progress it had reached.
                    Recargar.IsVisible = true;
                }
                catch (Exception e)
                {
                    Recargar.IsVisible = true;
                }
            }
#endregion
            else
            {
                try
                {
                    //inicio la carga de eventos
                    await progress.ProgressTo(2 * .1, 250, Easing.Linear);

                    loadingText.Text = "Cargando Eventos....";

                    // Datos locales
                    if(EventDatabase.GetEventsList() != null && EventDatabase.GetEventsList().Count > 0)
                    {
                        // Local events are ordered by Date. If the database has none,
                        // Data.myEvents keeps whatever value it already had.
                        Data.myEvents = EventDatabase.GetEventsList().OrderBy(e => e.Date).ToList();
                    }

                    await progress.ProgressTo(1.0, 250, Easing.Linear);
                    loadingText.Text = "Inicializando....";

                    await Task.Delay(1000);

                   var page = new TabPage(token);
                    Application.Current.MainPage = new NavigationPage(page)
                    {
                        BarTextColor = Color.FromRgb(219, 32, 34),
                        BarBackgroundColor = Color.White
                    };

                }
                catch (Exception)
                {
                    Recargar.IsVisible = true;
                }

            }
         }//loadData

        void Reload(object sender, EventArgs e)
        {
            Recargar.IsVisible = false;
            // loadData checks the connection again, so a retry can take the other branch.
            loadData(Usertoken);
        }
    }
}
