/*
 * Holds an IsBusy flag that raises no change notification and a RefreshCommand whose action is
 * empty.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace WelroTor
{
    public class TodoListViewModel
    {
        public bool IsBusy { get; set; }

        public ICommand RefreshCommand
        {
            get
            {
                return new Command(() =>
                {
                });
            }
        }
    }
}
