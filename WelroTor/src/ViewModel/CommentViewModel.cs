/*
 * Backs a popup where a user writes a comment on an event. Sending needs a network connection and
 * non-empty text, then saves a Comment built from the text, the event's ID, and the user and
 * hosted-event IDs held in the application properties. A null save result shows an error and
 * leaves the popup open. Any other result thanks the user and closes the popup, as cancelling also
 * does.
 */
using WelroTor.View;
using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;
namespace WelroTor.ViewModel
{
    public class CommentViewModel : BaseViewModel
    {
        public string CommentContent { get; set; }
        UserToken _userToken;
        Event _event;
        public ICommand SendCommentCommnad => new RelayCommand(SendCommnad);
        public ICommand CancelarCommentCommnad => new RelayCommand(CancelarCommnad);
        public CommentViewModel(UserToken userToken, Event evento)
        {
            _userToken = userToken;
            _event = evento;
        }

        async void SendCommnad()
        {
            // Without a connection the command does nothing and shows no message.
            if (CrossConnectivity.Current.IsConnected)
            {
                if (!string.IsNullOrEmpty(CommentContent))
                {
                    // Subject and ForExponent are fixed; the ?. guards only a null HostedEventId
                    // value.
                    var saveResult = await TodoManager.Save<Comment>(new Comment
                    {
                        UserId = Application.Current.Properties["UserToken"].ToString(),
                        Subject = "evento",
                        ForExponent = true,
                        EventId = _event.ID,
                        Content = CommentContent,
                        HostedEventId = Application.Current.Properties["HostedEventId"]?.ToString(),
                    });
                    if (saveResult == null)
                    {
                        // hubo un problema en el api
                        await Application.Current.MainPage.DisplayAlert("Ocurrio un problema, por favor intente mas tarde", "", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("", "¡Gracias por participar!", "OK");
                        await PopupNavigation.Instance.PopAsync();
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "¡No puede dejar el campo vacio!", "OK");
                }
            }
        }

        async void CancelarCommnad()
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
