/*
 * Holds one selectable entry as a name, an optional description and a value, each a read/write
 * string property backed by its own field.
 */
using System;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
    public class SelectItem
    {
        private string name;
        private string description;
        private string val;

        /// <summary>
        /// Values are stored as given, with no checks, so a null argument stays null.
        /// </summary>
        public SelectItem(string Name, string Description, string Value)
        {
            this.Value = Value;
            this.Name = Name;
            this.Description = Description;
        }

        /// <summary>
        /// This form sets Description to an empty string instead of leaving it null, so the
        /// property starts out non-null.
        /// </summary>
        public SelectItem(string Name, string Value)
        {
            this.Value = Value;
            this.Name = Name;
            this.Description = String.Empty;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string Value
        {
            get
            {
                return val;
            }
            set
            {
                val = value;
            }
        }
    }
}
