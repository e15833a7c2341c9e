using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using WelroTor.Model;
using System.Threading.Tasks;

namespace WelroTor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        private bool _isBusy = false;
        private HostedEvent hostedEvent;

        /// <summary>
        /// Raises a property-change notification on every set, so bindings on this page update when
        /// the busy flag changes.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public WelcomePage()
        {
            // Set before InitializeComponent so that bindings declared in the XAML resolve against
            // this page.
            BindingContext = this;

            if (hostedEvent == null)
            {
                hostedEvent = new HostedEvent();
            }

            InitializeComponent();
        }

        /// <summary>
        /// Treats a null event, or one whose Name is null, as a failed lookup; both login paths use
        /// this after GetHostedEvent.
        /// </summary>
        public bool HaveEvent(HostedEvent Event)
        {
            if (Event == null)
                return false;

            if (Event.Name == null)
                return false;

            return true;
        }

        async void OnConnectActivated(object sender, EventArgs e)
        {
            // CheckConnection returns true when the device is offline, after showing an alert, so
            // the handler stops here.
            if (await CheckConnection())
            {
                IsBusy = false;
                return;
            }
            // A second check through a platform service; if it reports no connection, the handler
            // falls through to the final IsBusy = false with no message.
            INetworkConnection connection = DependencyService.Get<INetworkConnection>();
            connection.CheckNetworkConnection();
            if (connection.IsConnected)
            {
                List<UserToken> ListUsertoken;

                // A stored "UserId" means an earlier login saved its data, so the token is rebuilt
                // from Properties instead of being looked up again. Boolean.Parse reads the
                // "True"/"False" text that bool.ToString stored during that login.
                if (Application.Current.Properties.ContainsKey("UserId"))
                {
                    ListUsertoken = new List<UserToken>();

                    UserToken usertoken = new UserToken();

                    usertoken.ID = Application.Current.Properties["UserId"].ToString();
                    usertoken.Name = Application.Current.Properties["UserName"].ToString();
                    usertoken.Token = Application.Current.Properties["UserToken"].ToString();
                    usertoken.Admin = Boolean.Parse(Application.Current.Properties["Admin"].ToString());
                    usertoken.Role = Application.Current.Properties["Role"].ToString();
                    usertoken.HostedEventId = Application.Current.Properties["HostedEventId"].ToString();

                    // The event is fetched again on every login, so a saved session whose event no
                    // longer resolves is rejected.
                    hostedEvent = await TodoManager.GetHostedEvent(usertoken.HostedEventId);

                    if (!HaveEvent(hostedEvent))
                    {
                        await DisplayAlert("Error", "Error al iniciar sesión.", "OK");
                        tokenEntry.Text = "";
                        IsBusy = false;
                        return;
                    }

                    ListUsertoken.Add(usertoken);

                    RegisterUser(usertoken.Token);

                    AddAirshipTag("android-xamarin2");
                    AddAirshipTag(usertoken.Role);

                    // A false result means the configured start date is still in the future, so
                    // FilesPage is pushed instead of replacing MainPage.
                    if (!await VerifyConfiguration())
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            FilesPage filesPage = new FilesPage(false) { Title = "WelroTor: Material" };
                            Navigation.PushAsync(filesPage, true);
                        });
                    }
                    else
                    {
                        Application.Current.MainPage = new CustomNavigationPage(new LoadingPage(ListUsertoken, hostedEvent))
                        {
                            BarTextColor = Color.FromRgb(219, 32, 34),
                            BarBackgroundColor = Color.FromRgb(236, 236, 237),
                        };
                    }
                }
                else
                {
                    // Connectivity is checked again before the token lookup goes to the network.
                    if (await CheckConnection())
                    {
                        tokenEntry.Text = "";
                        IsBusy = false;
                        return;
                    }

                    IsBusy = true;

                    // Takes the token exactly as typed in the entry.
                    ListUsertoken  = await TodoManager.GetUserToken(tokenEntry.Text);

                    // An empty list means the token matched no user.
                    if (ListUsertoken.Count <= 0)
                    {
                        await DisplayAlert("Error", "Token Inválido", "OK");
                    }
                    else
                    {
                        hostedEvent = await TodoManager.GetHostedEvent(ListUsertoken[0].HostedEventId);

                        if (!HaveEvent(hostedEvent))
                        {
                            await DisplayAlert("Error", "Error al iniciar sesión.", "OK");
                            tokenEntry.Text = "";
                            IsBusy = false;
                            return;
                        }

                        // Storing these keys makes the next Connect take the saved-session branch.
                        // Bool values are stored as text.
                        Application.Current.Properties["UserId"] = ListUsertoken[0].ID;
                        Application.Current.Properties["UserName"] = ListUsertoken[0].Name;
                        Application.Current.Properties["UserToken"] = ListUsertoken[0].Token;
                        Application.Current.Properties["Admin"] = ListUsertoken[0].Admin.ToString();
                        Application.Current.Properties["Role"] = ListUsertoken[0].Role;
                        Application.Current.Properties["HostedEventId"] = ListUsertoken[0].HostedEventId;
                        Application.Current.Properties["HostedEventName"] = hostedEvent.Name;
                        Application.Current.Properties["LogoUrl"] = hostedEvent.LogoUrl;
                        Application.Current.Properties["CanRegister"] = hostedEvent.CanRegister.ToString();
                        Application.Current.Properties["CanShareMedia"] = hostedEvent.CanShareMedia.ToString();
                        Application.Current.Properties["CanUploadMedia"] = hostedEvent.CanUploadMedia.ToString();

                        RegisterUser(ListUsertoken[0].Token);
                        AddAirshipTag("android-xamarin2");
                        AddAirshipTag(ListUsertoken[0].Role);


                        // Persists Properties so the saved session survives an app restart.
                        await Application.Current.SavePropertiesAsync();

                        if (!await VerifyConfiguration())
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                FilesPage filesPage = new FilesPage(false) { Title = "WelroTor: Material" };
                                Navigation.PushAsync(filesPage, true);
                            });
                        }
                        else
                        {
                            LoadingPage loadingPage = new LoadingPage(ListUsertoken, hostedEvent);
                            Application.Current.MainPage = new NavigationPage(loadingPage)
                            {
                                BarTextColor = Color.FromRgb(219, 32, 34),
                                BarBackgroundColor = Color.FromRgb(236, 236, 237),
                            };
                        }
                    }
                }
            }

            // Reached by every path without an early return, including no connection, an invalid
            // token and a successful navigation.
            IsBusy = false;
        }

        /// <summary>
        /// Fetches the configuration and stores it in ParseConfiguration.Values as a side effect.
        /// Returns false only when the start-date key is present and its parsed date is later than
        /// now. For example, a start date one day ahead gives false, a past date gives true, and a
        /// missing key gives true.
        /// </summary>
        async Task<bool> VerifyConfiguration()
        {
            Dictionary<string, object> ConfigData = await TodoManager.GetConfigurationData();
            ParseConfiguration.Values = ConfigData;
            if (ConfigData.ContainsKey(Constants.startDateConfigKey))
            {
                if (DateTime.Parse(ConfigData[Constants.startDateConfigKey].ToString()) > DateTime.Now)
                {

                    return false;
                }

                return true;
            }
            return true;
        }

        /// <summary>
        /// Any exception from the notification service is swallowed, so a registration failure
        /// never blocks the login.
        /// </summary>
        void RegisterUser(string user)
        {
            try
            {
                DependencyService.Get<INotificationService>().RegisterUser(user);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds one tag. As in RegisterUser, failures are ignored.
        /// </summary>
        void AddAirshipTag(string tag)
        {
            try
            {
                DependencyService.Get<INotificationService>().RegisterTag(tag);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only clears the typed token; no other state is reset.
        /// </summary>
        void OnCancelActivated(object sender, EventArgs e)
        {
            tokenEntry.Text = "";
        }


        /// <summary>
        /// Returns true when offline, after an "Info" alert on the current MainPage, and false when
        /// connected. Callers treat true as a signal to stop.
        /// </summary>
        public async Task<bool> CheckConnection()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert("Info", "Checkea el internet", "Ok");
                return true;
            }
            return false;
        }
    }
}
