/*
 * Declares a contract that receives one property as a name and string value.
 */
namespace MELDADEX.Reports.Core
{
	interface IPropertyResolver
	{
		void ResolveProperty(string PropertyName, string PropertyValue);
	}
}
