/*
 * Shows one event's details with Spanish day and month names and lets the user rate it with one to
 * five stars, or use the button to submit a rating of -1. The constructor formats the date and
 * decides whether the stars are visible. It then loads a local rating and, when online, fetches
 * the server rating in the background. Star taps and the button both pass through CanModify, which
 * limits attempts per event, and then through a confirmation dialog before save. The rating being
 * edited is shared through SelectedStar, and save raises OnExit and pops the page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace WelroTor
{
	public partial class DataEntryPageEvaluation : ContentPage
	{
		Event Evento;
		UserToken Token;
		/// <summary>
		/// The rate read from the server; SetStarsAsync restores it when the user declines a new
		/// choice.
		/// </summary>
		int starvalue;
		/// <summary>
		/// storedRating is the server's copy; userRating is the object SelectedStar points at while
		/// editing.
		/// </summary>
		ItemUserRating storedRating, userRating;
		INetworkConnection networkConnection;
		bool networkStatus;
		/// <summary>
		/// Time the page was built; stars are shown only once this is at or after the event's date.
		/// </summary>
		DateTime date;
		/// <summary>
		/// Holds the inner background task from getUserRating, which OnDisappearing checks.
		/// </summary>
		System.Threading.Tasks.Task task;
		CancellationToken ct;
		/// <summary>
		/// Set only when a positive stored rate is displayed, and reported through OnExit on back
		/// navigation.
		/// </summary>
		bool isRated;
		/// <summary>
		/// Raised with DataEventArgs(true) after save, and with isRated when the back button is
		/// pressed.
		/// </summary>
		public event EventHandler OnExit;

		public DataEntryPageEvaluation()
		{
			InitializeComponent();
			// Only builds the UI; Evento and Token stay unset with this constructor.
			Title = "Charla";
		}

		public DataEntryPageEvaluation(string title, Event evento, UserToken token) : this(evento, token)
		{
			Title = title;
		}

		public DataEntryPageEvaluation(Event evento, UserToken token)
		{
			Evento = evento;
			Token = token;
			InitializeComponent();
			Title = "Agenda";
			EventTitle.Text = Evento.Name;
			EventNotes.Text = Evento.Notes;
			BindingContext = this;
			string DoW = "";
			string MoY = "";
			// The comment control is shown only for optional events.
			CommentP.IsVisible = evento.IsOptional;
			switch (Evento.Date.DayOfWeek)
			{
				case DayOfWeek.Sunday:
					DoW = "Domingo";
					break;
				case DayOfWeek.Monday:
					DoW = "Lunes";
					break;
				case DayOfWeek.Tuesday:
					DoW = "Martes";
					break;
				case DayOfWeek.Wednesday:
					DoW = "Miercoles";
					break;
				case DayOfWeek.Thursday:
					DoW = "Jueves";
					break;
				case DayOfWeek.Friday:
					DoW = "Viernes";
					break;
				case DayOfWeek.Saturday:
					DoW = "Sabado";
					break;
			}
			switch (evento.Date.Month)
			{
				case 1:
					MoY = "Enero";
					break;
				case 2:
					MoY = "Febrero";
					break;
				case 3:
					MoY = "Marzo";
					break;
				case 4:
					MoY = "Abril";
					break;
				case 5:
					MoY = "Mayo";
					break;
				case 6:
					MoY = "Junio";
					break;
				case 7:
					MoY = "Julio";
					break;
				case 8:
					MoY = "Agosto";
					break;
				case 9:
					MoY = "Septiembre";
					break;
				case 10:
					MoY = "Octubre";
					break;
				case 11:
					MoY = "Noviembre";
					break;
				case 12:
					MoY = "Diciembre";
					break;
			}
			// For a Sunday, March 1 this gives "Domingo 1 ero de Marzo"; for March 15 it gives
			// "... 15 de Marzo".
			if (evento.Date.Day == 1)
				EventDate.Text = DoW + " 1 ero de " + MoY;
			else
				EventDate.Text = DoW + " " + evento.Date.Day + " de " + MoY;
			EventTime.Text = evento.Date.ToString("h:mm tt");
			networkConnection = DependencyService.Get<INetworkConnection>();
			networkConnection.CheckNetworkConnection();
			networkStatus = networkConnection.IsConnected;
			date = DateTime.Now;
			// Hides the stars when they are disabled for the event or the event has not started
			// yet.
			if (!Evento.EnableStars || date <= Evento.Date) {

				setstarsVisible(false);
			}
			userRating = EventDatabase.GetFirst<ItemUserRating>((w) =>
							w.ItemId.Equals(Evento.ID)
			);
			if(userRating == null)
			{
				newUserRating();
			}
			// Offline, a fresh rating replaces any local one, and the stars are shown even if the
			// step above hid them.
			if (networkStatus)
			{
				getUserRating();
			} else {
				newUserRating();
				setstarsVisible(true);
			}
		}
		async void OnButtonClicked(object sender, EventArgs args)
		{
			Apply();
		}
		public void setstarsVisible(bool value)
		{
			LineHeader.IsVisible = value;
			LineBottom.IsVisible = value;
			starBlankOne.IsVisible = value;
			starBlankTwo.IsVisible = value;
			starBlankThree.IsVisible = value;
			starBlankFour.IsVisible = value;
			starBlankFive.IsVisible = value;
			starsField.IsVisible = value;
		}
		public void setstarsEnabled(bool value)
		{
			starBlankOne.IsEnabled = value;
			starBlankTwo.IsEnabled = value;
			starBlankThree.IsEnabled = value;
			starBlankFour.IsEnabled = value;
			starBlankFive.IsEnabled = value;
			starsField.IsEnabled = value;
		}
		async void getUserRating()
		{
			starvalue = 0;
			var source = new CancellationTokenSource();
			ct = source.Token;
			// StartNew with an async lambda returns a Task<Task>, so awaiting it yields the inner
			// task stored in task; the work runs off the UI thread.
			task = await Task.Factory.StartNew(async () => {
				if (ct.IsCancellationRequested)
					ct.ThrowIfCancellationRequested();
				try
				{
					// When several ratings come back, the loop keeps the last one.
					foreach (ItemUserRating rating in await TodoManager.GetItemUserRating(Token.ID, Evento.ID))
					{
						storedRating = rating;
					}
					// The first call leaves storedRating unset only when it returned no items, so
					// this second call may find none either.
					if (storedRating == null)
					{
						var ratings = await TodoManager.GetItemUserRating(Token.ID, Evento.ID);
						storedRating = ratings?.FirstOrDefault();
					}
					if (storedRating != null)
					{

						if (storedRating.Rated) { 
							starvalue = storedRating.Rate;

							// UI changes are marshalled to the main thread because this code runs
							// on a pool thread.
							if ((starvalue > 0) && Evento.EnableStars&&(date >= Evento.Date))
							{ 
								Device.BeginInvokeOnMainThread(() =>
								{
									setstarsVisible(true);
									selectStar(starvalue);
									isRated = true;
								});
							}
							else
							{
								SelectedStar.UserRating = storedRating;

								// A negative rate, as written by Apply, greys out the comment and
								// disables the stars; any other non-displayed rate hides the
								// stars.
								if (SelectedStar.UserRating.Rate < 0)
								{
									Device.BeginInvokeOnMainThread(() =>
									{
										CommentP.IsEnabled = false;
										CommentP.TextColor = Color.Gray;
										CommentP.BorderColor = Color.Gray;
										setstarsEnabled(false);
									});

								}
								else { 
									Device.BeginInvokeOnMainThread(() => setstarsVisible(false));
								}
							}
						}
					}
					else
					{
						// With no server rating, the user starts fresh with the stars visible.
						Device.BeginInvokeOnMainThread(() =>
						{
							newUserRating();
							setstarsVisible(true);
						});
					}

				}
				catch (NullReferenceException)
				{

					// Unlike the other branches, this one runs newUserRating off the main thread.
					newUserRating();
				}

			}, source.Token);
		}



		bool IsInCalendar(string itemId)
		{
			return CalendarDB.Instance.EventExists(itemId);
		}

		/// <summary>
		/// The new rating has no ID, so save treats it as a first submission; it also resets the
		/// selected star to 0.
		/// </summary>
		public void newUserRating()
		{
			userRating = new ItemUserRating
			{
				ItemId = Evento.ID,
				UserID = Token.ID,
				ItemName = Evento.Name,
				UserName = Token.Name
			};

			SelectedStar.Selectedstar = 0;
			SelectedStar.UserRating = userRating;
		}
		/// <summary>
		/// After the limit check and confirmation, submits a new rating with Rate -1 and Rated
		/// true, which getUserRating later reads as a reason to disable the stars and the comment.
		/// </summary>
		async void Apply()
		{

			if (!CanModify(Evento.ID))
			{
				await DisplayAlert("Lo sentimos", $"Solo se permiten {GetTrials()} intentos", "OK");
				return;
			}
			if (await DisplayAlert("", "¿Esta seguro?", "Si", "No") == false)
			{
				return;
			}
			else
			{
				newUserRating();
				SelectedStar.UserRating.Rate = -1;
				SelectedStar.UserRating.Rated = true;
				save();
			}
		}
		/// <summary>
		/// Returns false while save is running (IsBusy) or once the per-event counter reaches
		/// GetTrials; for example, a limit of 3 and a count of 3 gives false. An event with no
		/// counter yet returns true.
		/// </summary>
		public bool CanModify(string id)
		{
			if (IsBusy)
				return false;
			if (Application.Current.Properties.ContainsKey(id))
			{
				// This assumes the value under the session ID is an int: the count that save writes.
				if ((int)Application.Current.Properties[id] >= GetTrials())
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Values 1 to 5 mark only that single star; 0 and out-of-range values change nothing.
		/// </summary>
		public void selectStar(int starvalue)
		{
			if (IsBusy)
				return;
			switch (starvalue)
			{
				case 1:
					SelectedStar.Selectedstar = 1;
					SelectedStar.UserRating = userRating;
					starOne.IsStarred = true;
					break;
				case 2:
					SelectedStar.Selectedstar = 2;
					SelectedStar.UserRating = userRating;
					starTwo.IsStarred = true;
					break;
				case 3:
					SelectedStar.Selectedstar = 3;
					SelectedStar.UserRating = userRating;
					starThree.IsStarred = true;
					break;
				case 4:
					SelectedStar.Selectedstar = 4;
					SelectedStar.UserRating = userRating;
					starFour.IsStarred = true;
					break;
				case 5:
					SelectedStar.Selectedstar = 5;
					SelectedStar.UserRating = userRating;
					starFive.IsStarred = true;
					break;
				default:

					break;
			}
		}

		public async void save()
		{
			// IsBusy makes CanModify and selectStar refuse input while the awaits below run.
			IsBusy = true;


			if (SelectedStar.UserRating.ID == null)
			{
				SelectedStar.UserRating.Rated = true;
				// A first save stores the ID the server returns, so later saves update the same
				// record.
				SelectedStar.UserRating.ID = await TodoManager.SaveEventUserRating(SelectedStar.UserRating);
			}
			else
			{

				await TodoManager.SaveEventUserRating(SelectedStar.UserRating);
			}
			EventDatabase.Save(SelectedStar.UserRating);
			// Increments the per-event attempt counter; a missing entry counts as 0, so the first
			// save stores 1.
			Application.Current.Properties.TryGetValue(Evento.ID, out object trials);
			if (trials == null)
				trials = 0;
			Application.Current.Properties[Evento.ID] = (int)trials + 1;
			if (OnExit != null)
			{
				DataEventArgs args = new DataEventArgs(true);
				OnExit(this, args);
			}
			// The pop is animated only on iOS.
			if (Device.RuntimePlatform == Device.iOS)
				await Navigation.PopAsync(true);
			else
				await Navigation.PopAsync(false);
			IsBusy = false;
		}

		public void CleanStars()
		{
			starOne.IsStarred = false;
			starTwo.IsStarred = false;
			starThree.IsStarred = false;
			starFour.IsStarred = false;
			starFive.IsStarred = false;
		}

		/// <summary>
		/// The rating is changed only when userRating exists, but selectStar runs either way.
		/// </summary>
		public void updateSelectedStar(int rate)
		{
			if (userRating != null)
			{
				SelectedStar.Selectedstar = rate;
				SelectedStar.saved = true;
				SelectedStar.UserRating = userRating;
				SelectedStar.UserRating.Rate = rate;
				SelectedStar.UserRating.Rated = true;
			}
			selectStar(rate);
		}

		/// <summary>
		/// Uses the configured attempt limit, or 3 when the key is absent; the cast assumes the
		/// stored value is an int.
		/// </summary>
		private int GetTrials()
		{
			ParseConfiguration.Values.TryGetValue(Constants.ratingsConfigKey, out object trials);
			if (trials == null)
			{
				return 3;
			}
			return (int)trials;
		}

		async Task SetStarsAsync(int stars)
		{
			if (!CanModify(Evento.ID))
			{
				await DisplayAlert("Lo sentimos", $"Solo se permiten {GetTrials()} intentos", "OK");
				return;
			}

			// Previews the tapped star before asking; declining clears it and restores the stored
			// starvalue.
			CleanStars();
			updateSelectedStar(stars);
			if (await DisplayAlert("", "¿Está seguro de su evaluación?", "Si", "No") == false)
			{
				CleanStars();
				updateSelectedStar(starvalue);
			}
			else
			{
				switch (stars)
				{
					case 1:
						starOne.IsStarred = true;
						break;
					case 2:
						starTwo.IsStarred = true;
						break;
					case 3:
						starThree.IsStarred = true;
						break;
					case 4:
						starFour.IsStarred = true;
						break;
					case 5:
						starFive.IsStarred = true;
						break;
					// Values outside 1 to 5 show an error and restore starvalue without saving.
					default:
						await DisplayAlert("", "Evaluacion Incorrecta", "Ok");
						updateSelectedStar(starvalue);
						return;

				}
				save();
			}


		}

		async void starOneGestureRecognizerTapped(System.Object sender, System.EventArgs ea)
		{
			await SetStarsAsync(1);
		}

		async void starTwoGestureRecognizerTapped(System.Object sender, System.EventArgs ea)
		{
			await SetStarsAsync(2);
		}

		async void starThreeGestureRecognizerTapped(System.Object sender, System.EventArgs ea)
		{
			await SetStarsAsync(3);
		}

		async void starFourGestureRecognizerTapped(System.Object sender, System.EventArgs ea)
		{
			await SetStarsAsync(4);
		}
		async void starFiveGestureRecognizerTapped(System.Object sender, System.EventArgs ea)
		{
			await SetStarsAsync(5);
		}

		/// <summary>
		/// Returning true suppresses the default back handling, since the page pops itself;
		/// PopAsync is not awaited here.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			if (OnExit != null)
			{
				DataEventArgs args = new DataEventArgs(isRated);
				OnExit(this, args);
			}
			if (Device.RuntimePlatform == Device.iOS)
				Navigation.PopAsync(true);
			else
				Navigation.PopAsync(false);


			return true;
		}

		protected override void OnDisappearing()
		{
			// Runs only when a fetch was started; ThrowIfCancellationRequested throws only if ct's
			// source was cancelled, and does nothing otherwise.
			if (networkStatus)
				if (!task.IsCompleted)
					ct.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Releases the star image sources, then forces a garbage collection.
		/// </summary>
		public void Dispose()
		{
			starSelectedTwo.Source = null;
			starSelectedOne.Source = null;
			starSelectedThree.Source = null;
			starSelectedFour.Source = null;
			starSelectedFive.Source = null;
			starBlankOne.Source = null;
			starBlankTwo.Source = null;
			starBlankThree.Source = null;
			starBlankFour.Source = null;
			starBlankFive.Source = null;
			GC.Collect();
		}
	}
}
