using System;
using Xamarin.Forms;
using Plugin.Connectivity;
using WelroTor.Model;
using Plugin.Connectivity.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PicturePage : ContentPage
    {
        /// <summary>
        /// Holds every loaded picture and grows, as a copy, as pages are added by scrolling.
        /// </summary>
        List<Pictures> List = new List<Pictures>();
        /// <summary>
        /// The first page, as last taken from Data.myPictures.
        /// </summary>
        List<Pictures> ListSee = new List<Pictures>();
        bool networkStatus;
        /// <summary>
        /// The constructor calls CheckNetworkConnection before its first IsConnected read.
        /// OnAppearing reads IsConnected without calling it again.
        /// </summary>
        INetworkConnection networkConnection;
        /// <summary>
        /// Offset passed to GetPhotos: 0 for the first page, raised by 15 for each extra page.
        /// </summary>
        int skip;
        /// <summary>
        /// Set before a next-page fetch so that later item appearances start no further fetch. Only
        /// OnAppearing clears it. It is also passed to GetPhotos.
        /// </summary>
        bool resto;


        public PicturePage()
        {
            InitializeComponent();
            this.Title = "Fotos";
            networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;

            if (networkStatus)
            {
                loadData();
            }
        }

        async void loadData()
        {
            skip = 0;
            // Cached pictures from an earlier instance are reused without a network call.
            // OnAppearing binds them.
            if (Data.myPictures != null)
            {
                ListSee = Data.myPictures;
            }
            else
            {
                GetData();
            }
        }

        async void ReloadData(object sender, EventArgs e)
        {
            ReloadBtn.IsVisible = false;
            GetData();
        }

        async void GetData()
        {
            var tokenSource = new System.Threading.CancellationTokenSource();
            System.Threading.CancellationToken ct = tokenSource.Token;
            var t = Task.Factory.StartNew(async () =>
            {
                Data.myPictures = await TodoManager.GetPhotos(skip, resto);

                if (ct.IsCancellationRequested)
                {
                    await DisplayAlert("Warning", "Problema de Conexión, Intente de nuevo mas tarde", "OK");
                    ct.ThrowIfCancellationRequested();
                }
            }, tokenSource.Token);


            // Checks once after ten seconds, on the main thread. If the fetch is still running,
            // ReloadBtn appears. Otherwise the cached result is bound, or ReloadBtn appears when
            // the result was null. Returning false stops the timer after this single run.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (!t.IsCompleted)
                {
                    ct.ThrowIfCancellationRequested();
                    ReloadBtn.IsVisible = true;
                }
                else
                {
                    if (Data.myPictures != null)
                    {
                        ListSee = Data.myPictures;
                        // The handler is detached first, so it stays attached once however often this runs.
                        listview.ItemAppearing -= OnItemAppearing;
                        listview.ItemAppearing += OnItemAppearing;
                        List = ListSee;
                        listview.ItemsSource = List;
                    }
                    else
                    {
                        ReloadBtn.IsVisible = true;
                    }
                }
                return false;
            });
        }

        protected override async void OnAppearing()
        {
            networkStatus = networkConnection.IsConnected;
            if (networkStatus)
            {
                resto = false;
                skip = 0;
                base.OnAppearing();

                networkStatus = networkConnection.IsConnected;

                if (Data.myPictures != null)
                {
                    ListSee = Data.myPictures;
                }
                // An empty list means the first fetch has not filled the cache yet. The user is
                // asked to wait, and the empty list is still bound.
                if (ListSee.Count == 0)
                {
                    await DisplayAlert("Warning", "Las fotos aun se estan cargando favor esperar unos segundos", "OK");
                }
                listview.ItemAppearing -= OnItemAppearing;
                listview.ItemAppearing += OnItemAppearing;

                List = ListSee;
                listview.ItemsSource = List;
            }
            else
            {
                await DisplayAlert("Error", "Usted no posee acceso a internet en este momento", "OK");
            }
        }

        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var todo = e.Item as Pictures;
            // Fires when the seventh item from the end appears. For example, with 15 pictures
            // loaded, the item at index 8 starts the next fetch. With fewer than 7 pictures, no
            // further fetch is started.
            if (List.Count >= 7 && todo == List[List.Count - 7])
            {
                PullMoreAroundYouData();
            }
        }
        async void PullMoreAroundYouData()
        {
                    IsBusy = true;
                    if (!resto)
                    {
                        resto = true;
                        var response = new List<Pictures>();
                        // For example, the first extra fetch asks GetPhotos for skip 15.
                        skip += 15;
                        var photos = await TodoManager.GetPhotos(skip, resto);
                        if (photos != null)
                        {
                            response = photos;
                        }
                        else
                        {
                            // A null response shows ReloadBtn and leaves the bound list unchanged.
                            ReloadBtn.IsVisible = true;
                        }

                        if (response != null && response.Count > 0)
                        {
                            // A new list, so the pictures cached in Data keep only the first page
                            // that a later visit pages on from again.
                            List = new List<Pictures>(List);
                            List.AddRange(response);
                            // Setting null before assigning the extended list makes the ListView
                            // rebuild its rows from the new source.
                            listview.ItemsSource = null;
                            listview.ItemsSource = List;
                        }
                    }
                    IsBusy = false;
        }
    }
}
