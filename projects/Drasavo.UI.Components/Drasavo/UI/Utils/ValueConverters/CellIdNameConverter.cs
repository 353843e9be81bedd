using System;
using System.Globalization;
using System.Windows.Data;
using Drasavo.Data.ENC;

namespace Drasavo.UI.Utils.ValueConverters
{
    /// <summary>
    /// Shows an ENC cell ID as its cell name, looked up through S57CellFinder (RoutePointPanel sets
    /// it to ENCManager.CellFinder); an ID it cannot find is shown as it is.
    /// </summary>
    public class CellIdNameConverter : IValueConverter
    {
        public IENCFinder S57CellFinder { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && S57CellFinder != null)
            {
                try
                {
                    var enc = S57CellFinder.LookUpENCEntity(System.Convert.ToInt64(value));
                    if (enc != null)
                        return enc.CellName;
                }
                catch (Exception ex)
                {
                    new Drasavo.Data.General.ExceptionHandler(ex);
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
