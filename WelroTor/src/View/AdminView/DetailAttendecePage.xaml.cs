using System.Collections.ObjectModel;
using WelroTor.ViewModel;
using Xamarin.Forms;

namespace WelroTor.View.AdminView
{
    /// <summary>
    /// The present or absent users of an event; tapping an absent user offers to register them.
    /// </summary>
    public partial class DetailAttendecePage : ContentPage
    {
        public DetailAttendecePage(ObservableCollection<UserToken> list, bool isPresent, string eventId)
        {
            InitializeComponent();
            Title = isPresent ? "Presentes" : "Ausentes";
            BindingContext = new DetailViewModel(list, isPresent, eventId);
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e) => ((SelectItemUser)e.Item).SelectEventCommand.Execute(null);
    }
}
