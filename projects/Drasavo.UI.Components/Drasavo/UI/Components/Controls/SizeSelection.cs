/*
 * Defines a three-value size choice; an unset field defaults to Small.
 */
namespace Drasavo.UI.Components.Controls
{
    public enum SizeSelection
    { 
        Small,
		Medium,
        Large
    }
}
