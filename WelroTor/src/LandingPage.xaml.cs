/*
 * Startup page that decides where the app goes first. The constructor starts Init on a background
 * task, so every navigation is marshalled back to the main thread. When a UserId is stored, Init
 * refreshes the user token and hosted event from the server if online and writes them into
 * Application.Current.Properties, or rebuilds them from those properties if offline.
 * VerifyConfiguration then downloads configuration and checks its start date to choose between the
 * content-only FilesPage and LoadingPage; without a stored user it opens WelcomePage. Finally it
 * subscribes to push topics and saves a login record.
 */
using WelroTor.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelroTor
{
    public partial class LandingPage : ContentPage
    {
        public LandingPage()
        {
            IsBusy = true;
            BindingContext = this;

            InitializeComponent();
            // The constructor returns without waiting for Init; navigation inside Init goes
            // through Device.BeginInvokeOnMainThread.
            Task.Run(Init);
        }

        private async Task Init()
        {
            // Connectivity is checked once and decides between the online refresh and the offline
            // rebuild below.
            INetworkConnection networkConnection = DependencyService.Get<INetworkConnection>();
            networkConnection.CheckNetworkConnection();
            var networkStatus = networkConnection.IsConnected;

            WelroTor app = (WelroTor)WelroTor.Current;
            // A stored UserId means a user signed in before.
            if (app.Properties.ContainsKey("UserId"))
            {

                List<UserToken> ListUsertoken = new List<UserToken>();
                UserToken usertoken = new UserToken();

                HostedEvent hostedEvent = new HostedEvent();


                if (networkStatus)
                {
                    //Update User
                    ListUsertoken = await TodoManager.GetUserToken(Application.Current.Properties["UserToken"].ToString());
                    // The first token returned for the stored token string becomes the current
                    // user.
                    usertoken = ListUsertoken[0];


                    // The hosted event is looked up by the token's HostedEventId.
                    hostedEvent = await TodoManager.GetHostedEvent(usertoken.HostedEventId);

                    // Stored values feed the offline branch on later launches; booleans are stored
                    // as strings and read back with bool.Parse there.
                    Application.Current.Properties["UserId"] = usertoken.ID;
                    Application.Current.Properties["UserName"] = usertoken.Name;
                    Application.Current.Properties["UserToken"] = usertoken.Token;
                    Application.Current.Properties["Admin"] = usertoken.Admin.ToString();
                    Application.Current.Properties["Role"] = usertoken.Role;
                    Application.Current.Properties["HostedEventId"] = usertoken.HostedEventId;
                    Application.Current.Properties["HostedEventName"] = hostedEvent.Name;
                    Application.Current.Properties["CanRegister"] = hostedEvent.CanRegister.ToString();
                    Application.Current.Properties["CanShareMedia"] = hostedEvent.CanShareMedia.ToString();
                    Application.Current.Properties["CanUploadMedia"] = hostedEvent.CanUploadMedia.ToString();

                    // Writes the updated properties to persistent storage.
                    await Application.Current.SavePropertiesAsync();

                }
                else
                {
                    usertoken.ID = Application.Current.Properties["UserId"].ToString();
                    usertoken.Name = Application.Current.Properties["UserName"].ToString();
                    usertoken.Token = Application.Current.Properties["UserToken"].ToString();
                    usertoken.Admin = bool.Parse(Application.Current.Properties["Admin"].ToString());
                    // Role is read with TryGetValue, so a missing key gives an empty string; the
                    // other keys here are indexed directly.
                    Application.Current.Properties.TryGetValue("Role", out var Role);
                    usertoken.Role = (string) Role ?? "";
                    usertoken.HostedEventId = Application.Current.Properties["HostedEventId"].ToString();
                    hostedEvent.Id = Application.Current.Properties["HostedEventId"]?.ToString();
                    hostedEvent.Name = Application.Current.Properties["HostedEventName"]?.ToString();
                    hostedEvent.CanRegister = bool.Parse(Application.Current.Properties["CanRegister"].ToString());
                    hostedEvent.CanShareMedia = bool.Parse(Application.Current.Properties["CanShareMedia"].ToString());
                    hostedEvent.CanUploadMedia = bool.Parse(Application.Current.Properties["CanUploadMedia"].ToString());
                    hostedEvent.LogoUrl = Application.Current.Properties["LogoUrl"]?.ToString();
                    // The offline list holds the single rebuilt token, giving LoadingPage the same
                    // shape of data as the online path.
                    ListUsertoken.Add(usertoken);
                }

                // False only when the configured start date is still in the future.
                bool canLogIn = await VerifyConfiguration();
                if (!canLogIn)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Built without a back button, so the user stays on this page.
                        FilesPage filesPage = new FilesPage(false)
                        {
                            Title = "Convención DAC's 2019: Contenido"
                        };
                        Navigation.PushAsync(filesPage);
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new LoadingPage(ListUsertoken, hostedEvent));
                    });
                }

            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PushAsync(new WelcomePage());
                });

            }
            // Defaults stay empty strings; lookups run in order, so if reading Role throws,
            // userToken is already set while admin and hostedEventId remain empty.
            var admin = "";
            var userToken = "";
            var hostedEventId = "";
            try
            {
                if (app.Properties.ContainsKey("UserId"))
                {
                    userToken = Application.Current.Properties["UserToken"].ToString();
                    // The Role property is what fills admin.
                    admin = Application.Current.Properties["Role"].ToString();
                    hostedEventId = Application.Current.Properties["HostedEventId"].ToString();
                }
            }
            catch (Exception)
            {
            }
            // The three values are subscribed as push topics, empty strings included when no user
            // is stored.
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Subscribe(new string[] { admin, userToken, hostedEventId });
            // Previous login record id, or null when none is stored, goes in as the Id of the new
            // record; the value Save returns replaces it.
            Application.Current.Properties.TryGetValue(Constants.LastLogin, out var id);

            id = await TodoManager.Save<LoginTrack>(new LoginTrack()
            {
                Id = (string)id,
                Token = userToken,
                DeviceType = Device.RuntimePlatform,
                LastLogin = DateTime.Now
            });

            // Only the first returned id is stored; later logins keep the existing key.
            if (!Application.Current.Properties.ContainsKey(Constants.LastLogin))
            {
                Application.Current.Properties[Constants.LastLogin] = (string)id;
            }
        }

        /// <summary>
        /// Downloads configuration and stores it in ParseConfiguration.Values for other code.
        /// Returns false only when the start date key exists and parses to a time after now: with
        /// the start set to tomorrow it returns false and FilesPage opens; with no key or a past
        /// date it returns true. DateTime.Parse uses the current culture.
        /// </summary>
        private async Task<bool> VerifyConfiguration()
        {
            //Download node
            Dictionary<string, object> values = await TodoManager.GetConfigurationData();

            //Save data
            ParseConfiguration.Values = values;
            if (values.ContainsKey(Constants.startDateConfigKey))
            {
                if (DateTime.Parse(values[Constants.startDateConfigKey].ToString()) > DateTime.Now)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Any exception from resolving or calling the notification service is swallowed, so a
        /// failed registration never reaches the caller.
        /// </summary>
        private void RegisterUser(string user)
        {
            try
            {
                DependencyService.Get<INotificationService>().RegisterUser(user);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Same swallowing of service exceptions as RegisterUser, applied to tag registration.
        /// </summary>
        private void AddAirshipTag(string tag)
        {
            try
            {
                DependencyService.Get<INotificationService>().RegisterTag(tag);
            }
            catch (Exception) { }
        }
    }
}
