using Drasavo.Data.ValueConverters;

namespace Drasavo.UI.Utils.ValueConverters
{
	/// <summary>
	/// Hands the UI's enum display-name converter to the data layer, so alerts and reports built
	/// there name enum values as the UI does.
	/// </summary>
	public static class ConverterManager
	{
		// ---------------------------------------------------------------------------------------
		public static void InitialiseConverters()
		{
			ValueConverter.OnEnumToDisplayNameConverter = (value, targetType) => EnumToDisplayNameConverter.DisplayName(value);
		}
	}
}
