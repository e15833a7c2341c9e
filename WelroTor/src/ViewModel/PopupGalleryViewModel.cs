/*
 * Backs the popup that shows one gallery item. It holds the media and exposes bound sizes for the
 * video and the popup, which switch between a medium preset and a full-screen preset. It offers
 * commands to close, download and share. Download and share first check storage permission and ask
 * for it when it is missing, then call platform services obtained through DependencyService.
 * Whether sharing is offered comes from the CanShareMedia application property, read once at
 * construction.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using WelroTor.Utils;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using WelroTor.DownLoadPhoto.Interface;
using WelroTor.Interface;

namespace WelroTor.ViewModel
{
    public class PopupGalleryViewModel : BaseViewModel 
    {
        private int heigthVideo;
        private int widthVideo;
        private int heigtPopup;
        private int widthPopup;
        private bool canShareMedia;
        /// <summary>
        /// Records which size preset is active; only FullScreen_Clicked flips it.
        /// </summary>
        bool isFullScreen { get; set; }
        /// <summary>
        /// Resolved once, when the field initializer runs at construction.
        /// </summary>
        private IDownloader downloader = DependencyService.Get<IDownloader>();


        /// <summary>
        /// These four size properties are set only by the two preset methods at the bottom of the
        /// class.
        /// </summary>
        public int HeigthVideo{
            get { return heigthVideo; }
            set { SetValue(ref heigthVideo, value); }
        }
        public int WidthVideo{
            get { return widthVideo; }
            set { SetValue(ref widthVideo, value); }
        }
        public int HeigtPopup{
            get { return heigtPopup; }
            set { SetValue(ref heigtPopup, value); }
        }
        public int WidthPopup{
            get { return widthPopup; }
            set { SetValue(ref widthPopup, value); }
        }
        public bool CanShareMedia{
            get { return canShareMedia; }
            set { SetValue(ref canShareMedia, value); }
        }
        public Model.Media MediaData { get; set; }
        /// <summary>
        /// Each command getter builds a new RelayCommand on every read.
        /// </summary>
        public ICommand ShareCommand { get { return new RelayCommand(Share); } }
        public ICommand BackBtnCommand { get { return new RelayCommand(BackBtn_Clicked); } }
        public ICommand DownloadCommand { get { return new RelayCommand(Download_Clicked); } }
        public ICommand FullScreenCommand { get { return new RelayCommand(FullScreen_Clicked); } }

        public PopupGalleryViewModel(Model.Media media){
            MediaData = media;
            isFullScreen = false;
            // The popup starts at the medium preset.
            mediumScreen();
            // The indexer throws if CanShareMedia was never stored, and bool.Parse throws on text
            // other than true or false in any letter case.
            CanShareMedia = bool.Parse(Application.Current.Properties["CanShareMedia"].ToString());
        }

        private async void BackBtn_Clicked(){
            // Closes every open popup, not just this one, with animation.
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        private async void Download_Clicked(){
            // Permission is requested only when it is not already granted. If the request result
            // has no Storage entry, the original status stands and the download is refused.
            PermissionStatus StorageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (StorageStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (results.ContainsKey(Permission.Storage))
                {
                    StorageStatus = results[Permission.Storage];
                }
            }
            if (StorageStatus == PermissionStatus.Granted)
            {
                // The null check runs after the permission step, so a missing item still prompts
                // for permission first.
                if (MediaData == null)
                {
                    await Application.Current.MainPage.DisplayAlert("Alerta", "No es posible descargar este archivo.", "OK");
                }
                else
                {
                    bool answer = await Application.Current.MainPage.DisplayAlert("", "¿Quiere descargar el contenido?", "Si", "No");
                    if (answer == true)
                    {
                        // The ?. guards only a null value; a missing HostedEventName key still
                        // throws. DownloadFile returns nothing, and its outcome arrives only
                        // through OnFileDownloaded.
                        downloader.DownloadFile(MediaData.Url, Application.Current.Properties["HostedEventName"]?.ToString());
                    }
                }

            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Permiso Requerido", "No puedes descargar sin este permiso", "OK");
            }
        }

        private void FullScreen_Clicked(){
            // First press switches to the full-screen preset; the second restores 400 by 300 video
            // inside a 500 by 700 popup.
            if (!isFullScreen)
            {
                fullScreen();
                isFullScreen = true;
            }
            else
            {
                isFullScreen = false;
                mediumScreen();
            }
        }

        private async void Share(){
            // Any exception while asking for permission or sharing is caught, and its full text is
            // shown in an alert.
            try{
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    // Indexing directly throws if Storage is absent, which lands in the catch; a
                    // refused permission shows no message.
                    if (results[Permission.Storage] == PermissionStatus.Granted)
                    {
                        await DependencyService.Get<IShare>().Share(MediaData.Url, MediaData.Type);
                    }
                }
                else
                {
                    await DependencyService.Get<IShare>().Share(MediaData.Url, MediaData.Type);
                }
            }catch(Exception e){
                System.Console.WriteLine(e);
                await Application.Current.MainPage.DisplayAlert("Error", e.ToString(), "OK");
            }
        }

        /// <summary>
        /// Full-screen preset: 1000 by 1000 video inside a popup 1000 wide and 2000 tall.
        /// </summary>
        private void fullScreen(){
            HeigthVideo = 1000;
            WidthVideo = 1000;
            HeigtPopup = 2000;
            WidthPopup = 1000;
        }

        private void mediumScreen(){
            HeigthVideo = 300;
            WidthVideo = 400;
            HeigtPopup = 700;
            WidthPopup = 500;
        }
    }
}
