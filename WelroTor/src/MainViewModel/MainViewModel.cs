/*
 * Holds one process-wide MainViewModel, with slots for the attendance, detail and invitation view
 * models.
 */
using WelroTor.ViewModel;

namespace WelroTor.MainViewModel
{
    public class MainViewModel
    {
        public static MainViewModel mainViewModel;
        public AttendanceViewModel Attendance { get; set; }
        public DetailViewModel Detail { get; set; }
        public UserInvatationViewModel Invatation { get; set; }
        public MainViewModel()
        {
            // Every constructor call overwrites the static field, so the last instance built is
            // the one GetInstance returns from then on.
            mainViewModel = this;
        }

        public static MainViewModel GetInstance()
        {
            if (mainViewModel == null)
            {
                mainViewModel = new MainViewModel();
            }
            return mainViewModel;
        }

    }
}
