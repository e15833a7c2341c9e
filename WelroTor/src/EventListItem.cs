/*
 * Extends an event with per-user flags for rating and attendance, raising change notifications so
 * bound views can refresh.
 */
using System.ComponentModel;

namespace WelroTor
{
	public class EventListItem : Event,INotifyPropertyChanged
	{
		private bool canRate;
		private bool validAssitance;
		private bool _isRated;
		public bool CanRate
		{
			get
			{
				return canRate;
			}
			set
			{
				canRate = value;
			}

		}
		public bool ValidAssistance
		{
			get
			{
				return this.validAssitance;
			}
			set
			{
				this.validAssitance = value;
				OnPropertyChanged("ValidAssistance");
			}
		}

		public bool IsRated
		{
			get
			{
				return _isRated;
			}
			set
			{
				_isRated = value;
				OnPropertyChanged("IsRated");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Passes the property name it is given; with no subscribers the null-conditional call does
		/// nothing.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
