/*
 * Supplies the searchable list of people on an attendance detail page. The constructor copies the
 * given users, and each refresh maps them to SelectItemUser items that carry the page's
 * present/absent flag and event ID. It then filters them by name and sorts them by name into a new
 * ListAttendeces collection. Setting Filter, the search command and pull-to-refresh all rebuild
 * the list this way.
 */
using WelroTor.ViewModel;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace WelroTor.ViewModel
{
    public class DetailViewModel : BaseViewModel
    {
        public ObservableCollection<SelectItemUser> listAttendeces;

        string filter;

        public string Filter
        {
            get => filter;
            set
            {
                // Assigned directly rather than through SetValue; the view sees the rebuilt
                // ListAttendeces instead.
                filter = value;
                UserRefresh();
            }
        }

        bool _isPresent;

        string _eventId;

        List<UserToken> myListAttendeces;

        bool isRefresh;

        public bool IsRefreshing
        {
            get => isRefresh;
            set => SetValue(ref isRefresh, value);
        }

        public ObservableCollection<SelectItemUser> ListAttendeces
        {
            get => listAttendeces;

            set => SetValue(ref listAttendeces, value);
        }

        public ICommand RefreshCommand => new RelayCommand(Refresh);
        public ICommand SearchCommand => new RelayCommand(UserRefresh);
        public DetailViewModel(ObservableCollection<UserToken> _listAttendeces, bool isPresent, string eventId)
        {
            // ToList takes a snapshot, so later changes to the passed collection do not reach this
            // page.
            myListAttendeces = _listAttendeces.ToList();
            _isPresent = isPresent;
            _eventId = eventId;
            UserRefresh();
        }

        //Filtrado
        public void UserRefresh()
        {
            if (string.IsNullOrEmpty(Filter))
            {
                var attendeceFilterAll = myListAttendeces.Select(p => new SelectItemUser(_isPresent, _eventId)
                {
                    ID = p.ID,
                    Name = p.Name,
                    Token = p.Token,
                    Role = p.Role,
                    Admin = p.Admin,
                });

                ListAttendeces = new ObservableCollection<SelectItemUser>(attendeceFilterAll.OrderBy(p => p.Name));
            }
            else
            {
                // Case-insensitive substring match: with filter "an", Ana and Juan stay and Luis
                // is dropped; a user with a null Name would throw here.
                var attendeceFilter = myListAttendeces.Select(p => new SelectItemUser(_isPresent, _eventId)
                {
                    ID = p.ID,
                    Name = p.Name,
                    Token = p.Token,
                    Role = p.Role,
                    Admin = p.Admin,
                }).Where(p => p.Name.ToLower().Contains(Filter.ToLower())).ToList();

                ListAttendeces = new ObservableCollection<SelectItemUser>(attendeceFilter.OrderBy(p => p.Name));
            }
        }

        void Refresh()
        {
            // UserRefresh runs synchronously, so the refresh indicator clears as soon as the list
            // is rebuilt.
            IsRefreshing = true;
            UserRefresh();
            IsRefreshing = false;
        }
    }
}
