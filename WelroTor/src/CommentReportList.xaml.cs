/*
 * Lists events from EventDatabase whose EnableStars is false and whose name contains the filter
 * text, ignoring case. The constructor runs SearchCommand, and every change to Filter calls
 * LoadData again. Tapping an event opens EventCommentDetailPage for its ID.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Octane.Xamarin.Forms.VideoPlayer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
    public partial class CommentReportList : ContentPage
    {
        // Bindable Properties
        public ObservableCollection<Event> events { get; set; }
        /// <summary>
        /// IsBusy stays true across the awaited load so bindings can show a busy state.
        /// </summary>
        public ICommand SearchCommand => new Command(async () =>
        {
            this.IsBusy = true;
            await LoadData();
            this.IsBusy = false;
        });
        string filter = "";
        public string Filter
        {
            get => filter;
            set
            {
                filter = value;
                // Each new filter value reloads at once, so the list follows the text as it is
                // typed.
                LoadData();
            }
        }

        public CommentReportList()
        {
            events = new ObservableCollection<Event>();
            InitializeComponent();
            BindingContext = this;
            SearchCommand.Execute(null);
        }

        public async void Comment_Selected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            var evnt = e.SelectedItem as Event;
            // The handler fires again with null after the selection is cleared below; that call
            // skips navigation.
            if (evnt != null)
            {
                await Navigation.PushAsync(new EventCommentDetailPage(evnt.ID));
            }
            ((ListView)sender).SelectedItem = null;
        }

        private async Task LoadData()
        {
            var eventList = EventDatabase.Get<Event>();
            // When the database returns null, the previous contents are kept. Otherwise the list
            // is rebuilt; for example, filter "fer" matches a name "Feria" because both sides are
            // lowered.
            if (eventList != null)
            {
                events.Clear();
                eventList.Where(arg => !arg.EnableStars && arg.Name.ToLower().Contains(Filter.ToLower())).ForEach(obj => events.Add(obj));
            }
        }
    }
}
