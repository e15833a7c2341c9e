/*
 * Shows a paged list of event media from the server, either all pictures or one photo group, and
 * opens a popup for the picked item. Items are fetched off the UI thread, and each one is prepared
 * and appended to the bound collection on the main thread. The page listens for download
 * completion only while it is shown and reports the result in an alert.
 */
using WelroTor.DownLoadPhoto.Interface;
using WelroTor.Model;
using WelroTor.Services;
using WelroTor.View;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    public partial class EventPicturePage : ContentPage
    {
        bool networkStatus;
        /// <summary>
        /// Bound to the list view in the constructor, so anything added here shows up without
        /// rebinding.
        /// </summary>
        public ObservableCollection<Media> pList = new ObservableCollection<Media>();

        /// <summary>
        /// The page hears this shared downloader's completion only while it is shown, so one
        /// download shows one alert.
        /// </summary>
        readonly IDownloader downloader = DependencyService.Get<IDownloader>();
        /// <summary>
        /// The connection is checked once in the constructor; OnAppearing only reads IsConnected
        /// again.
        /// </summary>
        INetworkConnection networkConnection;
        int skip;
        bool resto;

        string group;

        /// <summary>
        /// Every field the other methods rely on is set here, so the PhotoGroup constructor chains
        /// to this one first.
        /// </summary>
        public EventPicturePage()
        {
            
            InitializeComponent();
            Title = "Media";
            skip = 0;
            resto = false;

            networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            networkStatus = networkConnection.IsConnected;

            listview.ItemsSource = pList;
        }

        public EventPicturePage(PhotoGroup photoGroup) : this()
        {
            // A non-null group makes GetData and PullMoreAroundYouData fetch by group instead of
            // by skip and resto.
            group = photoGroup.Id;
        }

        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // The success message reads "HostedEventName" from the application properties, so that
            // key must already be stored.
            if (e.FileSaved)

                DisplayAlert("Descarga completada", "Se ha guardado en la carpeta: " + Application.Current.Properties["HostedEventName"].ToString(), "Cerrar");
            else
                DisplayAlert("Error", "No se pudo descargar el archivo", "Cerrar");
        }

        /// <summary>
        /// The fetch starts only when Data.myPictures is null, and Task.Run is not awaited, so this
        /// returns before any item arrives.
        /// </summary>
        void loadData()
        {
            skip = 0;
            resto = false;

            if (Data.myPictures == null)
            {
                Task.Run(GetData);
            }
        }

        async void ReloadData(object sender, EventArgs e)
        {
            await Task.Run(GetData);
        }

        /// <summary>
        /// Runs on a worker thread through Task.Run. A null result leaves pList unchanged, and new
        /// items are appended to what is already there.
        /// </summary>
        async Task GetData()
        {
            List<Media> list;

            if(group != null)
            {
                list = await TodoManager.GetPhotosByGroup(group);
            }
            else
            {
                list = await TodoManager.GetPhotosUrl(skip, resto);
            }

            if (list != null)
            {
                foreach (Media item in list)
                {
                    // ValidateType, MakeUri and Add run inside the main-thread callback because
                    // pList drives the list view.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        item.ValidateType();
                        item.MakeUri();
                        pList.Add(item);
                    });
                }
            }
        }

        public async void OnQRClicked(object sender, EventArgs e)
        {
            await QRService.OnQRClicked(this);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            downloader.OnFileDownloaded -= OnFileDownloaded;
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisappearing keeps at most one handler attached
        /// per showing.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            downloader.OnFileDownloaded += OnFileDownloaded;
            networkStatus = networkConnection.IsConnected;

            if (networkStatus)
            {
                resto = false;
                skip = 0;
                // Data is loaded only for an empty list, so coming back to the page keeps the
                // items already shown.
                if (pList.Count == 0)
                {
                    loadData();
                }
            }
            else
            {
                await DisplayAlert("Error", "No hay conexión a internet en este momento", "OK");
            }
        }

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {      
            Media mediaData = e.Item as Media;
            // The check goes ahead only when the count is a multiple of 15. With 30 items it
            // compares the shown item with pList[23], seven from the end.
            if (pList.Count % 15 > 0)
                return;
            Media lastcheck = pList[pList.Count - 7];
            if (mediaData.Equals(lastcheck) == true && IsBusy == true)
            {
            }
        }


        async Task PullMoreAroundYouData()
        {
            if (!resto)
            {
                IsBusy = true;
                // skip grows before the request, so the first call asks for items from 15 onward.
                // When resto is true nothing is fetched, but IsBusy is still reset.
                skip += 15;

                List<Media> list;

                if (group != null)
                {
                    list = await TodoManager.GetPhotosByGroup(group);
                }
                else
                {
                    list = await TodoManager.GetPhotosUrl(skip, resto);
                }

                // A null result shows buttonStack and a non-empty result hides it. An empty list
                // leaves it as it was.
                if (list == null)
                {
                    buttonStack.IsVisible = true;
                }

                else if (list?.Count > 0)
                {
                    foreach (Media item in list)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            item.ValidateType();
                            item.MakeUri();
                            pList.Add(item);
                        });
                    }
                    buttonStack.IsVisible = false;
                }
            }

            IsBusy = false;
        }

        async private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (listview.SelectedItem == null || e.SelectedItem == null)
            {
                return;
            }

            await PopupNavigation.Instance.PushAsync(new PopUp(e.SelectedItem as Media), true);
            // Clearing the selection raises this handler again with a null item, which the guard
            // returns on. It also lets the same item be picked twice in a row.
            listview.SelectedItem = null;
        }

        private void videoPlayer_TimeElapsed(object sender, Octane.Xamarin.Forms.VideoPlayer.Events.VideoPlayerEventArgs e)
        {
            // The cast means this handler must be attached only to a VideoPlayer.
            Octane.Xamarin.Forms.VideoPlayer.VideoPlayer player = (Octane.Xamarin.Forms.VideoPlayer.VideoPlayer)sender;

            player.Seek(-5);
        }
    }
}
