/*
 * Tracks attendance for a chosen event. On creation it downloads the events (keeping only those
 * with a QR code), the users and the attendance records, and fills the event list only after all
 * three downloads end. Choosing an event takes that event's user IDs from the attendance, splits
 * the user list into present and absent, publishes both counts and starts a three-second timer.
 * Each tick, run on the UI thread, repeats the recount while a fresh attendance download runs in
 * the background. Opening either detail list stops the timer, and StartRecount resumes it once an
 * event is chosen.
 */
using WelroTor.Model;
using WelroTor.View.AdminView;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;

namespace WelroTor.ViewModel
{
    public class AttendanceViewModel : BaseViewModel
    {
        Event selectEvent;
        bool select;
        Timer timer;
        List<UserToken> usersList;
        /// <summary>
        /// User IDs counted as present at the selected event; both LoadAttTokens and, when its
        /// download ends, LoadAttendencesOr overwrite this list.
        /// </summary>
        List<string> attTokens = null;
        /// <summary>
        /// Raw attendance rows from the last download that did not return null.
        /// </summary>
        List<Attendance> attendance;
        /// <summary>
        /// The same rows with duplicate user/event pairs removed.
        /// </summary>
        List<Attendance> attendeceList;
        ObservableCollection<UserToken> listNoAttendece;
        /// <summary>
        /// Latest present list, replaced together with listNoAttendece on every count and handed to
        /// the detail pages.
        /// </summary>
        ObservableCollection<UserToken> listAttendece;
        ObservableCollection<Event> listEvent;

        public ObservableCollection<Event> ListEvent
        {
            get => listEvent;
            set => SetValue(ref listEvent, value);
        }

        public Event SelectItem
        {
            get => selectEvent;
            set
            {
                SetValue(ref selectEvent, value);
                if (selectEvent == null)
                    return;
                IsBusy = true;

                // This needs attendance already loaded; a choice made from ListEvent has it,
                // because LoadEvent fills that list only after the attendance download ends.
                LoadAttTokens();
                GetCountAttendes();
                // AutoReset is on by default, so the timer keeps firing every three seconds until
                // it is stopped.
                timer.Start();
            }
        }

        string eventId;
        public ICommand SelectOptionAttendeceCommand => new RelayCommand(GoToAttendeesDetail);

        public ICommand SelectOptionNoAttendeceCommand => new RelayCommand(GoToMissingDetail);

        public ICommand CargarAttendanceCommmand => new RelayCommand(CargarAttendance);

        ObservableCollection<UserToken> attendesCollection;

        bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set => SetValue(ref isBusy, value);
        }

        Color textColor;

        public Color TextColor
        {
            get => textColor;
            set => SetValue(ref textColor, value);
        }

        string countPresent;

        public string CountPresent
        {
            get => countPresent;
            set => SetValue(ref countPresent, value);
        }

        string countNoPresent;

        public string CountNoPresent
        {
            get => countNoPresent;
            set => SetValue(ref countNoPresent, value);
        }

        public AttendanceViewModel()
        {
            IsBusy = false;
            listEvent = new ObservableCollection<Event>();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so each tick recounts on
            // the UI thread, where the bound counts and lists are changed.
            timer = new Timer(3000);
            timer.Elapsed += Timer_Elapsed;
            LoadEvent();
        }

        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(OnCallBack);
        }

        async void LoadEvent()
        {
            try
            {
                var events = await TodoManager.GetTasksAsync();

                var eventsWithQrCode = events.Where(e => !string.IsNullOrEmpty(e.QRCode));

                // The attendance download runs alongside the user download below; both end before
                // the events are listed, so no event can be chosen before there is something to count.
                var attendances = LoadAttendencesOr();

                usersList = await GetListUser();
                await attendances;
                if (usersList == null)
                    throw new InvalidOperationException("No se pudieron cargar los usuarios");

                ListEvent = new ObservableCollection<Event>(eventsWithQrCode);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                await Application.Current.MainPage.DisplayAlert("Informacion", "No se pudo cargar la asistencia, intente de nuevo mas tarde", "Ok");
            }

        }

        public void LoadAttTokens()
        {
            // Uses the raw rows, so repeated rows give repeated IDs; counts are unaffected because
            // GetCountAttendes filters users against the IDs.
            attTokens = attendance.Where(w => w.TodoItemId.Equals(selectEvent.ID)).Select(s => s.UserId).ToList();

            // Kept for the detail pages and for the filter in LoadAttendencesOr.
            eventId = selectEvent.ID;
        }

        public async Task LoadAttendencesOr()
        {
            attendeceList = await GetListAttendance();
            // The user IDs present at the selected event, from the freshly downloaded attendance.
            attTokens = attendeceList.Where(u => u.TodoItemId == eventId).Select(u => u.UserId).ToList();
        }

        async void CargarAttendance()
        {

            LoadAttTokens();
            // Not awaited, so the count that follows uses the IDs from LoadAttTokens; the
            // downloaded IDs replace attTokens when the task ends and feed the next count.
            LoadAttendencesOr();
            GetCountAttendes();

        }

        private async void GoToAttendeesDetail()
        {
            // Stops the recount while the detail page is shown; StartRecount resumes it.
            timer.Stop();

            select = true;
            if (select == true)
            {

                TextColor = Color.Red;
            }

            if (listAttendece == null)
            {
                await Application.Current.MainPage.DisplayAlert("Informacion", "No hay Persona Presente", "Ok");
                return;
            }

            // The text stays red while navigating and turns black once PushAsync completes.
            await Application.Current.MainPage.Navigation.PushAsync(new DetailAttendecePage(listAttendece, true, eventId));

            TextColor = Color.Black;
        }

        private async void GoToMissingDetail()
        {
            timer.Stop();
            select = true;
            if (select == true)
            {

                TextColor = Color.Red;
            }

            // listAttendece and listNoAttendece are set together in GetCountAttendes, so a null
            // here means no count has run yet.
            if (listAttendece == null)
            {
                await Application.Current.MainPage.DisplayAlert("Informacion", "Problem", "Ok");
                return;
            }

            await Application.Current.MainPage.Navigation.PushAsync(new DetailAttendecePage(listNoAttendece, false, eventId));

            TextColor = Color.Black;
        }

        async Task<List<UserToken>> GetListUser()
        {
            return await TodoManager.GetAll<UserToken>(1000);
        }

        async Task<List<Attendance>> GetListAttendance()
        {
            // A failed download keeps the attendance already loaded; with none, GroupBy throws.
            attendance = await TodoManager.GetAll<Attendance>(5000) ?? attendance;

            // Keeps the first row of each user/event pair, e.g. rows (u1,e1), (u1,e1), (u2,e1)
            // become two rows.
            return attendance.GroupBy(u => new { u.UserId, u.TodoItemId }).Select(u => u.First()).ToList();

        }

        void GetCountAttendes()
        {
            // Example: users A, B, C with attTokens [A, C, C] give present A, C and CountPresent
            // "2", then absent B and CountNoPresent "1".
            attendesCollection = new ObservableCollection<UserToken>(usersList.Where(w => attTokens.Contains(w.ID)));
            CountPresent = attendesCollection.Count().ToString();

            listAttendece = attendesCollection;
            attendesCollection = null;


            attendesCollection = new ObservableCollection<UserToken>(usersList.Where(w => !attTokens.Contains(w.ID)));
            CountNoPresent = attendesCollection.Count().ToString();

            listNoAttendece = attendesCollection;


        }


        async void OnCallBack()
        {
            LoadAttTokens();
            // The same sequence as CargarAttendance: the count below uses the IDs already loaded,
            // and this download's IDs take effect on the next tick.
            LoadAttendencesOr();
            GetCountAttendes();
        }

        /// <summary>
        /// The recount runs only while the attendance page is shown with an event chosen.
        /// </summary>
        public void StopRecount() => timer.Stop();

        public void StartRecount()
        {
            // Without a chosen event there is nothing to recount.
            if (selectEvent != null)
                timer.Start();
        }

    }






}
