/*
 * Binds a boolean property of any object, found by name through reflection, to a checkable entry
 * with a display label. The constructor copies the property's value into IsChecked, and each
 * IsChecked assignment raises PropertyChanged and then writes the value back to that property.
 */
namespace Quamero.SKiaUI.WPF
{
	using System;
	using System.ComponentModel;
	using Drasavo.Data.General;

	public class DisplaySetting<T> : INotifyPropertyChanged, IDisplaySetting
	{
		private readonly T item;
		private bool isChecked;
		private readonly string displayName;
		private readonly string propertyName;

		public event PropertyChangedEventHandler PropertyChanged;

		public DisplaySetting() { }
        
		public DisplaySetting(T item, string propertyName, string displayName)
		{
			this.propertyName = propertyName;
			this.displayName = displayName;

			var type = item.GetType();
			var p = type.GetProperty(propertyName);
			if (p != null)
			{
				var v = p.GetValue(item);
				// The property must be a bool or this cast throws; when no property has that name,
				// IsChecked starts false.
				this.isChecked = (bool)v;
			}

			this.item = item;
		}

		public T Item
		{
			get
			{
				return this.item;
			}
		}

		public bool IsChecked
		{
			get
			{
				return this.isChecked;
			}

			set
			{
				this.isChecked = value;
				
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("IsChecked"));
				}

				this.updateSetting();
			}
		}

		public string Name
		{
			get
			{
				return this.displayName;
			}
		}

		private void updateSetting()
		{
			try
			{
				var target = this.item;
				var type = target.GetType();
				var property = type.GetProperty(this.propertyName);
				property.SetValue(this.item, this.isChecked, null);
			}
			catch (Exception ex)
			{
                // Failures while writing back go to a new ExceptionHandler instead of escaping the
                // IsChecked setter.
                new ExceptionHandler(ex);
			}
		}
	}
}
