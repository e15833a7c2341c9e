/*
 * Exposes the shared MainViewModel as a property, fetched once when the locator is built.
 */
using WelroTor.MainViewModel;

namespace WelroTor.Insfratructure
{
    public class InstancesLocator
    {
        public MainViewModel.MainViewModel Main { get; set; }
        public InstancesLocator()
        {
            Main = MainViewModel.MainViewModel.GetInstance();
        }
    }
}
