using System;

namespace MELDADEX.Reports.Core
{
    /// <summary>
    /// Provides a Section header name.
    /// </summary>
    public class Section : Attribute
    {
        public Section(string name)
        {
            // Name may be a regex pattern rather than a literal header, as on PreQueries.
            this.Name = name;
        }

        /// <summary>
        /// Gets and sets the section name.
        /// </summary>
        public string Name { get; set; }
    }   
}
