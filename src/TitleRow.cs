/*
 * Holds a title row's text and font; setting Text resolves store placeholders immediately, so the
 * getter returns the substituted text.
 */
using System.Drawing;

namespace MELDADEX.Reports.Core
{
    [Section("TitleRow")]
    public class TitleRow
    {
        string _Text;

        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = StoreInfoSelector.GetStoreFieldName(value);
            }
        }
        Font _font;

        public Font Font
        {
            get { return _font; }
            set { _font = value; }
        }

    }
}
