using WelroTor.Services;
using WelroTor.View;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoGalleryPage : ContentPage
    {
        /// <summary>
        /// Holds the picked photo only between picking it and handing it to the popup.
        /// </summary>
        MediaFile file = null;
        /// <summary>
        /// Payload most recently built by uploadMedia.
        /// </summary>
        private Model.ProposedMedia proposedMedia;

        bool _isRefreshing;
        bool canUploadMedia;
        List<Model.PhotoGroup> categories;
        string eventId;
        string hostedEventId = "";
        string userId = "";

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    await LoadGroups();
                    IsRefreshing = false;
                });
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public bool CanUploadMedia
        {
            get { return canUploadMedia; }
            set
            {
                canUploadMedia = value;
                OnPropertyChanged(nameof(CanUploadMedia));
            }
        }

        public List<Model.PhotoGroup> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                OnPropertyChanged(nameof(Categories));
            }
        }

        /// <summary>
        /// Reads the event, user and upload flag from Application.Current.Properties, so these keys
        /// must be stored before the page is created. A missing key throws. A CanUploadMedia value
        /// other than "true" or "false" (case-insensitive) makes bool.Parse throw a
        /// FormatException.
        /// </summary>
        public PhotoGalleryPage()
        {
            InitializeComponent();
            hostedEventId = Application.Current.Properties["HostedEventId"].ToString();
            userId = Application.Current.Properties["UserId"].ToString();
            this.BindingContext = this;
            CanUploadMedia = bool.Parse(Application.Current.Properties["CanUploadMedia"].ToString());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshCommand.Execute(null);
        }

        public async Task LoadGroups()
        {
            // Any exception is caught without a message, so Categories keeps its previous value.
            try
            {
                // A failed fetch (null) keeps the previous Categories and tells the user.
                var groups = await TodoManager.GetAll<Model.PhotoGroup>(1000,hostedEventId);
                if (groups == null)
                    await DisplayAlert("Error", "No se pudieron cargar las fotos, intente de nuevo mas tarde", "OK");
                else
                    Categories = groups;
            }
            catch (Exception)
            {
            }
        }

        public async void OnQRClicked(object sender, EventArgs e)
        {
            await QRService.OnQRClicked(this);
        }

        /// <summary>
        /// The selection is cleared after the push completes, so the tapped row is not left
        /// highlighted.
        /// </summary>
        public async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null)
            {
                // The cast expects the list items to be PhotoGroup objects, which is what
                // Categories holds.
                await Navigation.PushAsync(new EventPicturePage((Model.PhotoGroup)e.Item));
            }
            ((ListView)sender).SelectedItem = null;
        }

        public async void UpLoadMedia(object sender, EventArgs args)
        {
            // Not awaited. ChangeImage reports its own errors in an alert.
            ChangeImage();
        }

        private async void ChangeImage()
        {
            try
            {
                var action = await DisplayActionSheet("Selecciona un archivo.", "Cancelar", null, "Imagen");

                if (action == "Cancel")
                {
                    file = null;
                    return;
                }
                if (action == "Imagen")
                {
                    // Picks from the gallery, resized to the plugin's Large size at compression
                    // quality 70. A null result means no photo was chosen.
                    file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Large,
                        CompressionQuality = 70
                    });
                    if (file == null)
                        return;
                    // Clearing the field afterwards does not affect the reference already passed
                    // to the popup.
                    goToPopupLoadIndicator(file, "photo");
                    file = null;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        /// <summary>
        /// Does nothing for a null file. Otherwise it reads the whole stream into bytes and names
        /// the upload after the last '/'-separated part of the path. For example,
        /// ".../DCIM/img_01.jpg" gives the FileName "img_01.jpg". A null response from savePhoto
        /// counts as failure.
        /// </summary>
        private async void uploadMedia(MediaFile file, string type) {
            byte[] fileData = null;
            if (file != null)
            {
                var pathParts = file.Path.Split('/');
                fileData = Utils.ImageUtils.ReadFully(file.GetStream());
                proposedMedia = new Model.ProposedMedia
                {
                    Media = fileData,
                    Type = type,
                    HostedEventId = Application.Current.Properties["HostedEventId"].ToString(),
                    UserId = Application.Current.Properties["UserId"].ToString(),
                    FileName = pathParts.LastOrDefault()
                };
                var resp =  await TodoManager.savePhoto(proposedMedia);
                if (resp == null)
                {
                    showSnackBar("Ocurrio un problema, por favor intente mas tarde");
                }
                else {
                    showSnackBar("Se ha subido el archivo");

                }
            }
        }

        /// <summary>
        /// Shows the message in an alert titled "Info" on the application's main page, not on this
        /// page.
        /// </summary>
        private async void showSnackBar(string message) {
            await Application.Current.MainPage.DisplayAlert("Info", message, "Ok");
        }
        /// <summary>
        /// Pushes the popup modally over the application's main page, without animation.
        /// </summary>
        private async void goToPopupLoadIndicator(MediaFile file, string type) {
            await Application.Current.MainPage.Navigation.PushModalAsync(new PopupLoadingIndicator(file, type), false);
        }
    }
}
