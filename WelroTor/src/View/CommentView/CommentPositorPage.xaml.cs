/*
 * Compiled XAML page whose bindings use a CommentViewModel built from the given user token and
 * event.
 */
using WelroTor.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor.View.CommentView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentPositorPage
    {
        public CommentPositorPage(UserToken userToken, Event _event)
        {
            // Set before InitializeComponent so XAML bindings resolve against the view model as
            // they are created.
            this.BindingContext = new CommentViewModel(userToken, _event);
            InitializeComponent();
        }
    }
}
