/*
 * Shows one event's name, notes, Spanish date and time. The user can add the event to the device
 * calendar and open a comment popup for it. The titled constructor first runs the (event, token)
 * constructor, which fills every field, and then decides whether the comment control is visible. A
 * successful calendar add is saved in CalendarDB, which decides the button state the next time the
 * page opens. The parameterless constructor only loads the layout and sets the title.
 */
using WelroTor.View;
using WelroTor.View.CommentView;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelroTor
{
  public partial class DataEntryPage : ContentPage
  {
    Event Evento;
    UserToken Token;
    INetworkConnection networkConnection;
    bool networkStatus;
    DateTime date;
    CancellationToken ct;

    public event EventHandler OnExit;

    /// <summary>
    /// The chained constructor runs first, so CommentP already exists here. The comment control is
    /// hidden once the event has both started and ended. Otherwise it shows only when HasExpositor
    /// is true. For example, an event that ended yesterday hides it even with a speaker.
    /// </summary>
    public DataEntryPage(string title, Event evento, UserToken token) : this(evento, token)
    {
      Title = title;
      if (evento.EndDate < DateTime.Now && evento.Date <= DateTime.Now)
      {
        CommentP.IsVisible = false;
      }
      else
      {
        if (evento.HasExpositor){
          CommentP.IsVisible = true;
        }
        else{ 
          CommentP.IsVisible = false;
        }
      }
    }

    public DataEntryPage(Event evento, UserToken token)
    {
      Evento = evento;
      Token = token;
      InitializeComponent();
      Title = "Agenda";
      EventTitle.Text = Evento.Name;
      EventNotes.Text = Evento.Notes;

      // The calendar button is visible only for events where EnableStars is false.
      calendarBtn.IsVisible = !evento.EnableStars;

      // The button state comes from the CalendarDB record, so an event added earlier reopens as
      // disabled with the text "Evento Agregado".
      if (IsInCalendar(Evento.ID)) {
        calendarBtn.IsEnabled = false;
        calendarBtn.Text = "Evento Agregado";
        calendarBtn.BackgroundColor = Color.LightGray;
        calendarBtn.TextColor = Color.White;
      } else {
        calendarBtn.IsEnabled = true;
        calendarBtn.Text = "Agregar al Calendario";
        calendarBtn.TextColor = Color.White;
      }

      string weekday = "";
      string Month = "";
      // Builds Spanish weekday and month names by hand instead of relying on culture formatting.
      switch (evento.Date.DayOfWeek)
      {
        case DayOfWeek.Sunday:
          weekday = "Domingo";
          break;
        case DayOfWeek.Monday:
          weekday = "Lunes";
          break;
        case DayOfWeek.Tuesday:
          weekday = "Martes";
          break;
        case DayOfWeek.Wednesday:
          weekday = "Miercoles";
          break;
        case DayOfWeek.Thursday:
          weekday = "Jueves";
          break;
        case DayOfWeek.Friday:
          weekday = "Viernes";
          break;
        case DayOfWeek.Saturday:
          weekday = "Sabado";
          break;
      }
      switch (evento.Date.Month)
      {
        case 1:
          Month = "Enero";
          break;
        case 2:
          Month = "Febrero";
          break;
        case 3:
          Month = "Marzo";
          break;
        case 4:
          Month = "Abril";
          break;
        case 5:
          Month = "Mayo";
          break;
        case 6:
          Month = "Junio";
          break;
        case 7:
          Month = "Julio";
          break;
        case 8:
          Month = "Agosto";
          break;
        case 9:
          Month = "Septiembre";
          break;
        case 10:
          Month = "Octubre";
          break;
        case 11:
          Month = "Noviembre";
          break;
        case 12:
          Month = "Diciembre";
          break;
      }
      // The first day of a month gets the ordinal form, for example "1 ero de Marzo", while day 15
      // reads "15 de Marzo".
      if (evento.Date.Day == 1) {
        EventDate.Text = weekday + " 1 ero de " + Month;
      } else {
        EventDate.Text = weekday + " " + evento.Date.Day + " de " + Month;
      }

      // The "h:mm tt" format gives 12-hour time with an AM/PM designator, such as "3:05 PM" under
      // an English culture.
      EventTime.Text = evento.Date.ToString("h:mm tt");
      // The network state and the current time are captured once, when the page is built.
      networkConnection = DependencyService.Get<INetworkConnection>();
      networkConnection.CheckNetworkConnection();
      networkStatus = networkConnection.IsConnected;
      date = DateTime.Now;
    }

    /// <summary>
    /// Finds the event's location in the local EventDatabase by matching its ID to Evento.Location.
    /// </summary>
    async Task LoadPosition()
    {
      EventLocation eventLocation = null;

      var locations = EventDatabase.Get<EventLocation>(null);
      eventLocation = locations.FirstOrDefault(w => w.ID == Evento.Location);
      if (eventLocation != null)
      {
        Device.BeginInvokeOnMainThread(() =>
        {
        });
      }
    }

    bool IsInCalendar(string itemId) {
      return CalendarDB.Instance.EventExists(itemId);
    }

    /// <summary>
    /// Reads the ratings trial count from ParseConfiguration and returns 3 when the key is missing
    /// or its value is null. The value is cast straight to int.
    /// </summary>
    private int GetTrials()
    {
      object s;
      ParseConfiguration.Values.TryGetValue(Constants.ratingsConfigKey, out s);
      if (s == null)
      {
        return 3;
      }
      return (int)s;
    }

    public DataEntryPage()
    {
      InitializeComponent();
      Title = "Charla";
    }

    /// <summary>
    /// Taps are ignored while the page is busy. On success the button is disabled, the event ID is
    /// saved in CalendarDB so IsInCalendar finds it later, and the page pops. On failure the button
    /// stays enabled so the user can retry.
    /// </summary>
    private async void OnItemSelected(object sender, EventArgs e)
    {
      if (IsBusy)
        return;

      if (await WelroTor.TodoCalendar.CreateCalendar(Evento))
      {
        await DisplayAlert("Agregado", "El Evento se ha guardado en el calendario", "OK");
        calendarBtn.IsEnabled = false;
        calendarBtn.Text = "Evento agregado";
        calendarBtn.TextColor = Color.White;
        CalendarDB.Instance.AddEventToCalendar(Evento.ID);
        await Navigation.PopAsync(true);
      }
      else
      {
        await DisplayAlert("Error", "El Evento no se ha podido agregar al calendario", "OK");
      }
    }

    private async void OnClickNavigationPopup(object sender, EventArgs e)
    {
      // Opens CommentPositorPage as an animated popup and passes it the user's token and the
      // event.
      await PopupNavigation.Instance.PushAsync(new View.CommentView.CommentPositorPage(Token, Evento), true);
    }

    /// <summary>
    /// Returning true stops the default back handling, so only this PopAsync runs, animated on iOS
    /// only.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
      if (Device.RuntimePlatform == Device.iOS)
      {
        Navigation.PopAsync(true);
      }
      else
      {
        Navigation.PopAsync(false);
      }

      return (true);
    }
  }
}
