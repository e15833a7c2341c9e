/*
 * Shows the comments of the hosted event in a bindable list, filtered either by an event id or by
 * a numeric type. Each filtering constructor stores its filter and runs Init, which wraps
 * LoadComments in IsBusy. LoadComments fetches up to 5000 comments, refills Comments and raises a
 * change notification so the bound list refreshes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    public partial class EventCommentDetailPage : ContentPage
    {

        string eventId;
        int type;
        /// <summary>
        /// Read at construction, so the HostedEventId entry must already exist in the application
        /// properties.
        /// </summary>
        string HostedEventId = Application.Current.Properties["HostedEventId"].ToString();
        public ICommand Init
        {
            get
            {
                // Execute starts this async lambda without awaiting it, so the constructor returns
                // before the comments arrive.
                return new Command(async () =>
                {
                    IsBusy = true;
                    await LoadComments();
                    IsBusy = false;
                });
            }
        }
        public EventCommentDetailPage()
        {
            InitializeComponent();
            BindingContext = this;
        }
        public EventCommentDetailPage(string eventId) : this()
        {
            Comments = new ObservableCollection<Comment>();
            this.eventId = eventId;
            if (eventId != null)
            {
                Init.Execute(null);
            }
        }
        public EventCommentDetailPage(int type) : this()
        {
            Comments = new ObservableCollection<Comment>();
            this.type = type;
            // A zero or negative type skips loading and leaves the list empty.
            if (type > 0)
            {
                Init.Execute(null);
            }
        }
        public ObservableCollection<Comment> Comments{get;set;}
        async Task LoadComments()
        {
            // The type branch wins; in the event-id path the type stays 0.
            if (type > 0)
            {
                var result = await TodoManager.GetAll<Comment>(5000, HostedEventId);
                if (result != null)
                {
                    Comments.Clear();
                    // Type 1 keeps "Aplicación" subjects; any other positive type, such as 2,
                    // keeps "Otro".
                    result.Where(w => w.Subject == (type == 1 ? "Aplicación" : "Otro")).ForEach(obj => Comments.Add(obj));
                    OnPropertyChanged(nameof(Comments));
                }
            }
            else
            {
                var result = await TodoManager.GetAll<Comment>(5000, HostedEventId);

                if (result != null)
                {
                    Comments.Clear();
                    result.Where(w => w.EventId == eventId).ForEach(obj => Comments.Add(obj));
                    OnPropertyChanged(nameof(Comments));
                }
            }
        }
        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }
    }
}
