using System;
using System.Globalization;
using System.Windows.Data;
using Drasavo.Data.ENC;

namespace Drasavo.UI.Utils.ValueConverters
{
	/// <summary>
	/// Shows a chart cell id by its cell name, looked up in the cell finder the panel hands in.
	/// </summary>
	public class CellIdNameConverter : IValueConverter
	{
		// ---------------------------------------------------------------------------------------
		public IENCFinder S57CellFinder { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return string.Empty;
			}

			long id = System.Convert.ToInt64(value, culture);
			var cell = this.S57CellFinder?.LookUpENCEntity(id);
			return cell != null ? cell.CellName : id.ToString(culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
