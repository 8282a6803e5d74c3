/*
 * Holds one profile whose fields map to the JSON keys id, image, name, description and age, while
 * Status has no JsonProperty, so Newtonsoft.Json uses its member name. Each setter compares the
 * new value with the stored one and returns early when they are equal. Otherwise it stores the
 * value and raises PropertyChanged with that property's name, so bound views update only on real
 * changes.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Dating
{
	public class TreeProfile : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private int _id;
		[JsonProperty(PropertyName = "id")]
		public int Id
		{
			get { return _id; }

			set
			{
				// Assigning the value already held returns here, so no event fires.
				if (_id == value)
					return;

				_id = value;
				HandlePropertyChanged();
			}
		}

		private string _image_url;
		[JsonProperty(PropertyName = "image")]
		public string ProfilePic
		{
			get { return _image_url; }

			set
			{
				// String == compares contents, so an equal string held in a different instance
				// also raises nothing.
				if (_image_url == value)
					return;

				_image_url = value;
				HandlePropertyChanged();
			}
		}

		private string _name;
		[JsonProperty(PropertyName = "name")]
		public string Name
		{
			get { return _name; }

			set
			{
				if (_name == value)
					return;

				_name = value;
				HandlePropertyChanged();
			}
		}

		private string _description;
		[JsonProperty(PropertyName = "description")]
		public string Description
		{
			get { return _description; }

			set
			{
				if (_description == value)
					return;

				_description = value;
				HandlePropertyChanged();
			}
		}

		private int _age;
		[JsonProperty(PropertyName = "age")]
		public int Age
		{
			get { return _age; }

			set
			{
				if (_age == value)
					return;

				_age = value;
				HandlePropertyChanged();
			}
		}

		private bool _status;
		public bool Status
		{
			get { return _status; }

			set
			{
				if (_status == value)
					return;

				_status = value;
				HandlePropertyChanged();
			}
		}

		/// <summary>
		/// CallerMemberName fills propertyName with the calling setter's property, for example
		/// "Name" from the Name setter, so setters pass no argument.
		/// </summary>
		private void HandlePropertyChanged( [CallerMemberName] string propertyName = "")
		{
			// Copying the event into a local first means a handler removed between the null check
			// and the call cannot make the call fail.
			var changed = PropertyChanged;
			if (changed != null) changed(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
