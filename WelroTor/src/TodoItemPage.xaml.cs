using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelroTor;
namespace WelroTor
{
    public partial class TodoItemPage : ContentPage
    {
        public TodoItemPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must be an Event set by the caller before this page is shown, or the cast
        /// throws. The page closes only after the save finishes.
        /// </summary>
        async void OnSaveActivated(object sender, EventArgs e)
        {
            Event obj = (Event)BindingContext;
            await TodoManager.SaveTaskAsync(obj);
            await Navigation.PopAsync();
        }

        /// <summary>
        /// The page closes only after the delete finishes.
        /// </summary>
        async void OnDeleteActivated(object sender, EventArgs e)
        {
            Event obj = (Event)BindingContext;
            await TodoManager.DeleteTaskAsync(obj);
            await Navigation.PopAsync();
        }

        void OnCancelActivated(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        void OnSpeakActivated(object sender, EventArgs e)
        {
            var item = (Event)BindingContext;
        }
    }
}
