using System;
using Xamarin.Forms;

namespace WelroTor
{
    /// <summary>
    /// Comments tab: sends a comment about the app ("Aplicación") or other matters ("Otro").
    /// </summary>
    public partial class CommentsPage : ContentPage
    {
        public CommentsPage()
        {
            InitializeComponent();
        }

        async void OnSend(object sender, EventArgs e)
        {
            // Null or empty text stops here with an alert, so no blank comment is sent.
            if (string.IsNullOrEmpty(content.Text))
            {
                await DisplayAlert("Info", "¡No puede dejar el campo vacio!", "OK");
                return;
            }
            // If no subject is picked, SelectedItem is null and the comment is filed under "Otro".
            var saveResult = await TodoManager.Save(new Comment
            {
                UserId = Application.Current.Properties["UserToken"].ToString(),
                Subject = subject.SelectedItem as string ?? "Otro",
                Content = content.Text,
                HostedEventId = Application.Current.Properties["HostedEventId"]?.ToString(),
            });
            // Null is read as a failed save, and the typed text stays in the field so the user can
            // send it again.
            if (saveResult == null)
            {
                await DisplayAlert("Ocurrio un problema, por favor intente mas tarde", "", "OK");
            }
            else
            {
                // The field is cleared only after a successful save.
                content.Text = "";
                await DisplayAlert("", "¡Gracias por participar!", "OK");
            }
        }
    }
}
