using GalaSoft.MvvmLight.Command;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelroTor.ViewModel
{
    public class UserInvatationViewModel : BaseViewModel
    {
        private string _eventId;
        public UserToken _User{get;set;}
        private Attendance attendance;
        private bool isVisible;
        private bool isBusy;
        public bool IsVisible
        {
            get { return isVisible; }
            set { SetValue(ref isVisible, value); }
        }
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetValue(ref isBusy, value); }
        }
        public ICommand AddUser { get { return new RelayCommand(AddInvitation); } }
        public UserInvatationViewModel(UserToken user, string eventId)
        {
            IsVisible = true;
            IsBusy = false;
            _User = user;
            _eventId = eventId;
        }

        private async void AddInvitation()
        {
            try
            {
                // Offline, only an alert appears; no record is built and the UI state is left as
                // it was.
                if (CrossConnectivity.Current.IsConnected)
                {
                    IsVisible = false;
                    IsBusy = true;
                    // The record is kept in the attendance field, and each new press replaces it.
                    attendance = new Attendance
                    {
                        UserId = _User.ID,
                        TodoItemId = _eventId,
                        AttendanceDate = DateTime.Now
                    };
                    var result = await WelroTor.TodoManager.Save(attendance);
                    // On a null result the button comes back, so the user can try again.
                    if (result == null)
                    {
                        IsVisible = true;
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Ocurrio un problema, por favor intente mas tarde", "", "OK");
                        return;
                    }
                    await Application.Current.MainPage.DisplayAlert("¡Registrado!", "", "OK");
                    IsVisible = true;
                    IsBusy = false;
                    // Pops only the top popup, whereas the gallery and scanner back buttons pop
                    // every popup.
                    await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
                }
                else await Application.Current.MainPage.DisplayAlert("Se necesita conexión a internet", "", "OK");
            }
            catch (Exception e)
            {
                // Any exception, from the save or from an alert, restores the button and clears
                // the busy state before the error alert.
                Console.Out.WriteLine(e.Message);
                IsVisible = true;
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Ocurrio un problema, por favor intente mas tarde", "", "OK");
            }
        }
    }
}
