/*
 * Shows one event's title, date and time with a five-star rating display. The second constructor
 * fills the labels from the Event, then uses the first rating's Rate value to choose, for each of
 * the five star positions, whether its blank or its selected image is visible. Position i shows
 * its selected image when i is at most Rate, and its blank image otherwise.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelroTor
{
	public partial class RatedPage : ContentPage
	{
		public RatedPage()
		{
			InitializeComponent();

		}

		/// <summary>
		/// ratings must hold at least one element; only ratings[0] is read, so an empty list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public RatedPage(List<ItemUserRating> ratings, Event evento)
		{
			InitializeComponent();

			this.Title = "Agenda";


			EventTitle.Text = evento.Name;

            // Day name and day number, then the month name, both taken from the current culture; a
            // Friday 5 March reads "Friday 5 de March" under an English culture.
            EventDate.Text =  evento.Date.ToString("dddd d") + " de " + evento.Date.ToString("MMMM");

            // Twelve-hour clock with the culture's AM/PM designator, so 14:30 becomes "02:30 PM".
            EventTime.Text = evento.Date.ToString("hh:mm tt");

			// Each case sets both images of every pair, blank and selected, so only one of them
			// shows; for example, Rate 3 selects stars one to three and leaves four and five
			// blank.
			switch (ratings[0].Rate)
			{
				case 0:

					this.starBlankOne.IsVisible = true;
					this.starSelectedOne.IsVisible = false;

					this.starBlankTwo.IsVisible = true;
					this.starSelectedTwo.IsVisible = false;

					this.starBlankThree.IsVisible = true;
					this.starSelectedThree.IsVisible = false;

					this.starBlankFour.IsVisible = true;
					this.starSelectedFour.IsVisible = false;

					this.starBlankFive.IsVisible = true;
					this.starSelectedFive.IsVisible = false;

					break;

				case 1:

					this.starBlankOne.IsVisible = false;
					this.starSelectedOne.IsVisible = true;

					this.starBlankTwo.IsVisible = true;
					this.starSelectedTwo.IsVisible = false;

					this.starBlankThree.IsVisible = true;
					this.starSelectedThree.IsVisible = false;

					this.starBlankFour.IsVisible = true;
					this.starSelectedFour.IsVisible = false;

					this.starBlankFive.IsVisible = true;
					this.starSelectedFive.IsVisible = false;

					break;

				case 2:

					this.starBlankOne.IsVisible = false;
					this.starSelectedOne.IsVisible = true;

					this.starBlankTwo.IsVisible = false;
					this.starSelectedTwo.IsVisible = true;

					this.starBlankThree.IsVisible = true;
					this.starSelectedThree.IsVisible = false;

					this.starBlankFour.IsVisible = true;
					this.starSelectedFour.IsVisible = false;

					this.starBlankFive.IsVisible = true;
					this.starSelectedFive.IsVisible = false;

					break;


				case 3:

					this.starBlankOne.IsVisible = false;
					this.starSelectedOne.IsVisible = true;

					this.starBlankTwo.IsVisible = false;
					this.starSelectedTwo.IsVisible = true;

					this.starBlankThree.IsVisible = false;
					this.starSelectedThree.IsVisible = true;

					this.starBlankFour.IsVisible = true;
					this.starSelectedFour.IsVisible = false;

					this.starBlankFive.IsVisible = true;
					this.starSelectedFive.IsVisible = false;


					break;

				case 4:

					this.starBlankOne.IsVisible = false;
					this.starSelectedOne.IsVisible = true;

					this.starBlankTwo.IsVisible = false;
					this.starSelectedTwo.IsVisible = true;

					this.starBlankThree.IsVisible = false;
					this.starSelectedThree.IsVisible = true;

					this.starBlankFour.IsVisible = false;
					this.starSelectedFour.IsVisible = true;

					this.starBlankFive.IsVisible = true;
					this.starSelectedFive.IsVisible = false;

					break;

				case 5:

					this.starBlankOne.IsVisible = false;
					this.starSelectedOne.IsVisible = true;

					this.starBlankTwo.IsVisible = false;
					this.starSelectedTwo.IsVisible = true;

					this.starBlankThree.IsVisible = false;
					this.starSelectedThree.IsVisible = true;

					this.starBlankFour.IsVisible = false;
					this.starSelectedFour.IsVisible = true;

					this.starBlankFive.IsVisible = false;
					this.starSelectedFive.IsVisible = true;

					break;

				// A Rate below 0 or above 5 leaves every star's visibility as it was after
				// InitializeComponent.
				default:
					break;
			}


		}
	}
}
