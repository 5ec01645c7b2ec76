/*
 * A WPF user control edits a time of day as three string properties (hours, minutes, seconds) plus
 * a TimeSpan Value. Setting Value writes its parts as two-digit text into the hour, min and sec
 * elements. Changing any string property clamps numeric input to 0–23 or 0–59 and then reassigns
 * Value to itself. Reading Value parses the three strings, counting unparsable text as zero, and
 * stores the result back into ValueProperty.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lanvalor.SS2_Win.DateCorrection.Controls
{
	public partial class TimePicker : UserControl
	{
		/// <summary>
		/// The default is read from the clock once, when the type's statics initialize, so every
		/// instance shares that same default time.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimePicker),
			new UIPropertyMetadata(DateTime.Now.TimeOfDay, new PropertyChangedCallback(OnValueChanged)));

		public TimePicker()
		{
			this.InitializeComponent();
		}

		public TimeSpan Value
		{
			get
			{
				int hours = 0;
				// Unparsable text such as "" or "ab" counts as zero, so Hours "7", Minutes "x" and
				// Seconds "05" give 07:00:05.
				if(int.TryParse(this.Hours, out hours) == false)
				{
					hours = 0;
				}
				int minutes = 0;
				if(int.TryParse(this.Minutes, out minutes) == false)
				{
					minutes = 0;
				}
				int seconds = 0;
				if(int.TryParse(this.Seconds, out seconds) == false)
				{
					seconds = 0;
				}
				TimeSpan _time = new TimeSpan(0, hours, minutes, seconds);
				// The getter writes the parsed time back, so reading Value can itself fire
				// OnValueChanged and reformat the text elements.
				this.SetValue(ValueProperty, _time);
				return _time;
			}
			set { this.SetValue(ValueProperty, value); }
		}

		private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			TimePicker picker = (TimePicker)obj;
			// For example, 9:05:00 becomes "09", "05" and "00".
			picker.hour.Text = _timeStr(((TimeSpan)e.NewValue).Hours);
			picker.min.Text = _timeStr(((TimeSpan)e.NewValue).Minutes);
			picker.sec.Text = _timeStr(((TimeSpan)e.NewValue).Seconds);
		}


		// Using a DependencyProperty as the backing store for Hours.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty HoursProperty =
			DependencyProperty.Register("Hours", typeof(string), typeof(TimePicker),
			new UIPropertyMetadata("00", new PropertyChangedCallback(OnTimeChanged)));

		public string Hours
		{
			get { return (string)GetValue(HoursProperty); }
			set { SetValue(HoursProperty, value); }
		}


		// Using a DependencyProperty as the backing store for Minutes.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty MinutesProperty =
			DependencyProperty.Register("Minutes", typeof(string), typeof(TimePicker),
			new UIPropertyMetadata("00", new PropertyChangedCallback(OnTimeChanged)));

		public string Minutes
		{
			get { return (string)GetValue(MinutesProperty); }
			set { SetValue(MinutesProperty, value); }
		}


		// Using a DependencyProperty as the backing store for Seconds.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty SecondsProperty =
			DependencyProperty.Register("Seconds", typeof(string), typeof(TimePicker),
			new UIPropertyMetadata("00", new PropertyChangedCallback(OnTimeChanged)));

		public string Seconds
		{
			get { return (string)GetValue(SecondsProperty); }
			set { SetValue(SecondsProperty, value); }
		}

		private static string _timeStr(int time)
		{
			if(time == 0)
			{
				return "00";
			}
			return time.ToString("00");
		}

		private static void OnTimeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			TimePicker picker = (TimePicker)obj;
			int hours = 0;
			// Only parsable text is clamped, so minutes "75" become "59" while non-numeric text
			// stays until Value is read.
			if(int.TryParse(picker.Hours, out hours))
			{
				if(hours > 23)
				{
					picker.Hours = "23";
				}
				if(hours < 0)
				{
					picker.Hours = "00";
				}
			}
			int minutes = 0;
			if(int.TryParse(picker.Minutes, out minutes))
			{
				if(minutes > 59)
				{
					picker.Minutes = "59";
				}
				if(minutes < 0)
				{
					picker.Minutes = "00";
				}
			}
			int seconds = 0;
			if(int.TryParse(picker.Seconds, out seconds))
			{
				if(seconds > 59)
				{
					picker.Seconds = "59";
				}
				if(seconds < 0)
				{
					picker.Seconds = "00";
				}
			}
			// 入力された時刻をValue (バインド先) へ反映する
			picker.Value = picker.Value;
		}

	}
}
