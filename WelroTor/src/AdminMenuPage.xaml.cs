using System;
using WelroTor.View.AdminView;
using Xamarin.Forms;

namespace WelroTor
{
    /// <summary>
    /// Admin tab: opens the rating results, the comments report and the attendance counts.
    /// </summary>
    public partial class AdminMenuPage : ContentPage
    {
        public AdminMenuPage()
        {
            InitializeComponent();
        }

        async void OnRatings(object sender, EventArgs e) => await Navigation.PushAsync(new AdminPage());

        async void OnComments(object sender, EventArgs e) => await Navigation.PushAsync(new AdminEvaluationsPage());

        async void OnAttendances(object sender, EventArgs e) => await Navigation.PushAsync(new AttendancesPage());
    }
}
