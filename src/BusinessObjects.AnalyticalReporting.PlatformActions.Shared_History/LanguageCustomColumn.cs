/*
 * Adds the language column to the history list. It requests the original-locale property from the
 * info objects table, and for each row that is an InfoObject it stores the text from
 * Utility.GetFormatStr for the product locale under that property name.
 */
using System;
using System.Collections;
using System.Globalization;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Localization;
using BusinessObjects.AnalyticalReporting.Shared;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.Database.Query;
using BusinessObjects.Components.Explorer.UI.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_History
{
    [Serializable()]
    public class LanguageCustomColumn : BaseColumn
    {
        private static string LANGUAGE_PROPERTY_STRING = "SI_LOC_ORIGINAL_LOCALE";
        private CultureInfo m_locale;

        public LanguageCustomColumn(ColumnInfo info, CultureInfo locale) : base(info)
        {
            m_locale = locale;

            AddProperty(LANGUAGE_PROPERTY_STRING);
            AddAdditionalTable(SqlConstants.CI_INFOOBJECTS);

        }


        /// <summary>
        /// Rows whose object is null or not an InfoObject get no language property at all.
        /// </summary>
        public override void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
        {
            if (infoObject != null && infoObject is InfoObject)
            {
                InfoObject io = ((InfoObject)infoObject);

                string localeStr = Utility.GetFormatStr(io, Localizable.ProductLocale);

                // Properties[0] is the single property registered in the constructor.
                node.AddProperty(Properties[0], localeStr);
            }
        }
    }

}
