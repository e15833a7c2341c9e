/*
 * Shows a popup bound to one media item. The back button closes every open popup, and the download
 * button asks for confirmation before passing the item's URL and the stored event name to the
 * platform downloader.
 */
using WelroTor.DownLoadPhoto.Interface;
using WelroTor.Model;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace WelroTor.View
{
    public partial class DetailMedia : PopupPage
    {
        private IDownloader downloader = DependencyService.Get<IDownloader>();
        private Media MediaData = new Media();
        public DetailMedia(Media media)
        {
            InitializeComponent();
            MediaData = media;
            BindingContext = MediaData;
            Download.Clicked += Download_Clicked;
            BackBtn.Clicked += BackBtn_Clicked;
        }

        private async void BackBtn_Clicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync(animate: true);
        }

        private async void Download_Clicked(object sender, System.EventArgs e)
        {
            if (MediaData == null)
                return;

            // The alert's accept button reads "No", so DisplayAlert returns false only when "Si"
            // is chosen, and only then does the download run.
            if (!await DisplayAlert("", "¿Quiere descargar la foto?", "No", "Si"))
            {
                downloader.DownloadFile(MediaData.Url, Application.Current.Properties["HostedEventName"]?.ToString());
            }

        }
    }
}
