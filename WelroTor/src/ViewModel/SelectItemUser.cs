/*
 * A selectable user row whose command opens the add-user popup for its event, unless the user is
 * already present.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using WelroTor.View.AdminView;
using GalaSoft.MvvmLight.Command;
using Rg.Plugins.Popup.Services;

namespace WelroTor.ViewModel
{
    public class SelectItemUser : UserToken
    {
        private bool _isPresent;
        private string _eventId;
        public ICommand SelectEventCommand { get { return new RelayCommand(SelectUser); } }

        public SelectItemUser(bool isPresent, string eventId)
        {
            _eventId = eventId;
            _isPresent = isPresent;
        }
        async void SelectUser()
        {
            // A row built with isPresent true never opens the popup.
            if (_isPresent)
                return;

            await PopupNavigation.Instance.PushAsync(new AddUserPage(this, _eventId));
        }
    }
}
