/*
 * Shows admins a list of three evaluation categories and opens a page for the tapped row. The
 * constructor builds the Titles array and binds it to the list, and the tap handler chooses the
 * destination by the row's Title text. Each title string must therefore match a case label
 * exactly, or tapping that row opens nothing.
 */
using WelroTor.View;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace WelroTor
{
    public partial class AdminEvaluationsPage : ContentPage
    {
        public ListPageItem[] Titles;
        public AdminEvaluationsPage()
        {
            InitializeComponent();
            BindingContext = this;
            Titles = new[]
            {
                new ListPageItem
                {
                    Title = "Eventos",
                    Page = typeof(CommentReportList)
                },
                new ListPageItem
                {
                    Title = "Aplicacion",
                    Page = typeof(EventCommentDetailPage),
                },
                new ListPageItem
                {
                    Title = "Otros",
                    Page = typeof(EventCommentDetailPage)
                }
            };
            list.ItemsSource = Titles;
        }

        /// <summary>
        /// Both "Aplicacion" and "Otros" open EventCommentDetailPage, with the arguments 1 and 2.
        /// After navigating, the handler clears the selection so the tapped row loses its
        /// highlight.
        /// </summary>
        public async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListPageItem selectedPage = e.Item as ListPageItem;

            switch (selectedPage.Title)
            {
                case "Eventos":
                    await Navigation.PushAsync(new CommentReportList());
                    break;
                case "Aplicacion":
                    await Navigation.PushAsync(new EventCommentDetailPage(1));
                    break;
                case "Otros":
                    await Navigation.PushAsync(new EventCommentDetailPage(2));
                    break;
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
