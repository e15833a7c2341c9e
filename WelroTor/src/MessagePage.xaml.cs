using WelroTor.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;

namespace WelroTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePage : ContentPage
    {
        public static NotificationsDatabase _database;

        public MessagePage(NotificationsDatabase database)
        {
            _database = database;
            _database.GetNotifications();
            // Bindings resolve against the page's own properties, such as IsRefreshing and
            // RefreshCommand.
            this.BindingContext = this;
            InitializeComponent();
            Task.Run(Refresh);
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                // Without this notification, bound views would keep the old value.
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }
        public ICommand RefreshCommand
        {
            // Each read builds a new Command. IsRefreshing is reset after Refresh returns, and
            // also when Refresh fails, because Refresh catches every exception itself.
            get
            {
                // Loads your data
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    await Refresh();
                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// Clearing the selection leaves no row highlighted, so tapping the same row raises
        /// ItemSelected again.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        public async void OnQRClicked(object sender, EventArgs e)
        {
            await QRService.OnQRClicked(this);
        }

        public async Task Refresh()
        {
            try
            {
                // If a key is missing from Application.Current.Properties, this line throws; the
                // catch below logs it and leaves the list unchanged.
                var Token = Application.Current.Properties["UserToken"].ToString();
                var Role = Application.Current.Properties["Role"].ToString();
                var hostedId = Application.Current.Properties["HostedEventId"].ToString();
                var messages = await TodoManager.GetAll<Message>(5000, hostedId);
                // A message matches when its Topics contain the token. An empty or null Role never
                // matches by role, and messages with null Topics are skipped.
                var result = messages?.Where(w => w.Topics != null && (
                    w.Topics.Contains("general") ||
                    w.Topics.Contains(Token) ||
                    (!string.IsNullOrEmpty(Role) && w.Topics.Contains(Role))
                ));
                if (result != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Only messages with today's local date remain. The query is evaluated
                        // lazily, when the ListView enumerates it.
                        listview.ItemsSource = result.Where(w => w.CreatedOn.Date == DateTime.Now.Date)
                                .OrderByDescending(o => o.CreatedOn);
                    });
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshCommand.Execute(null);
        }

    }
}
