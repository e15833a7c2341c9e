/*
 * Drives a modal loading indicator while a picked photo or video uploads. The constructor starts
 * uploadMedia without awaiting it, sets the message, and subscribes once to an "aqui" message
 * whose text sets IsRunning. uploadMedia reads the whole file into memory and sends a
 * ProposedMedia through savePhoto. showAlert then stops the indicator, pops the modal page and
 * reports the outcome.
 */
using System;
using System.Linq;
using WelroTor.Utils;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace WelroTor.ViewModel
{
    public class PopupLoadIndicatorViewModel : BaseViewModel
    {
        private bool isRunning;
        private string message;
        public bool IsRunning
        {
            get { return isRunning; }
            set { SetValue(ref isRunning, value); }
        }

        public string Message
        {
            get { return message; }
            set { SetValue(ref message, value); }
        }
        public PopupLoadIndicatorViewModel(MediaFile file, string type){
            // The async void call runs synchronously until its first await, so the whole file is
            // read before the constructor continues.
            uploadMedia(file, type);
            string typeMessage = type == "video" ? "video" : "foto";
            Message = "Cargando "+ typeMessage + "\nPor favor espere...";
            MessagingCenter.Subscribe<WelroTor, string>(Application.Current, "aqui", (sender, value) => {
                IsRunning = bool.Parse(value);
                // bool.Parse runs first, so text that is not a boolean throws before the
                // unsubscribe is reached.
                MessagingCenter.Unsubscribe<WelroTor, string>(Application.Current, "aqui");
            });
        }
        private async void uploadMedia(MediaFile file, string type){
            IsRunning = true;
            byte[] dataFile = null;
            // With a null file nothing more happens: IsRunning stays true and the modal page stays
            // open.
            if (file != null)
            {
                try{
                    // For example, "/a/b/IMG_1.jpg" splits so that LastOrDefault gives
                    // "IMG_1.jpg".
                    var nameFile = file.Path.Split('/');
                    dataFile = ImageUtils.ReadFully(file.GetStream());
                    var proposedMedia = new Model.ProposedMedia{
                        Media=dataFile,
                        Type = type,
                        HostedEventId = Application.Current.Properties["HostedEventId"].ToString(),
                        UserId = Application.Current.Properties["UserId"].ToString(),
                        FileName = nameFile.LastOrDefault(),
                    };
                    var result = await WelroTor.TodoManager.savePhoto(proposedMedia);
                    // Only a null result counts as failure; an empty string is reported as
                    // uploaded.
                    if(result != null){
                        showAlert("Se ha subido el archivo");
                    }else{
                        showAlert("Ocurrio un problema, por favor intente mas tarde");
                    }
                }
                catch (Exception){
                    showAlert("Ocurrio un problema, por favor intente mas tarde");
                }
            }
        }
        private async void showAlert(string message){
            IsRunning = false;
            // exitPopup is not awaited, so the alert can be requested before the modal page
            // finishes closing.
            exitPopup();
            await Application.Current.MainPage.DisplayAlert("Info", message, "Ok");

        }
        private async void exitPopup(){
            var mainPage = Application.Current.MainPage;
            await mainPage.Navigation.PopModalAsync();
        }
    }
}
