/*
 * Lets a section class take one named property value as two strings.
 */
namespace MELDADEX.Reports.Core
{
    internal interface ISection
    {
        void ResolveProperty(string PropertyName, string PropertyValue);
    }
}
