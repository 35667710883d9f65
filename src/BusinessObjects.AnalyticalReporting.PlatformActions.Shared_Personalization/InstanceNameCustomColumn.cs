namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_Personalization
{
	using System;
	using System.Collections;
	using BusinessObjects.Components.Explorer.Model;
	using BusinessObjects.Components.Explorer.UI;
	using CrystalDecisions.Enterprise;
    using System.Globalization;
    using BusinessObjects.Components.Explorer.Model.Impl;

    /// <summary>
    /// instance name custom column
    /// </summary>
    [Serializable]
    public class InstanceNameCustomColumn : BaseColumn
    {
	    private CultureInfo locale;
        public InstanceNameCustomColumn(ColumnInfo info, CultureInfo locale): base(info)
        {
            this.locale = locale;
            // SI_NAME must be added first, because Render and PopulateDataNode both use
            // Properties[0]. Reordering these calls would key the title under SI_CREATION_TIME.
            AddProperty (SI_NAME );
            AddProperty ( SI_CREATION_TIME );
            AddAdditionalTable ( "CI_INFOOBJECTS" );
        }

        /// <summary>
        /// Render the cell for the instance name and instance description columns, SEE SUPER class BaseColumn for more explanation
        /// </summary>
        /// <param name="node">
        /// the node that renders the instance name
        /// </param>
        /// <returns></returns>
        public Components.Explorer.UI.Impl.CellValue Render(Components.Explorer.UI.Impl.UINode node)
        {
            // Reads back what PopulateDataNode stored, the object's Title under the SI_NAME key.
            // The cast assumes a string.
            string s = (string) node.GetProperty(Properties[0]);
            return new Components.Explorer.UI.Impl.CellValue(Components.Explorer.UI.Impl.CellValue.ValueType.Html, RenderingUtil.RenderNormalText(s));
        }

        /// <summary>
        /// These are static, so they are set before the constructor passes them to AddProperty.
        /// </summary>
        private static string SI_NAME = "SI_NAME";
		private static string SI_CREATION_TIME = "SI_CREATION_TIME";

        /// <summary>
        /// Populates properties of the instance name and instance description. See super class BaseColumn for more explanation. 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="infoObject"></param>
        /// <param name="infoObjects"></param>
        public override void PopulateDataNode(DataNode node, object infoObject, Hashtable infoObjects)
        {
            // Null or non-InfoObject input leaves the node without this property.
            if (infoObject != null && infoObject is InfoObject )
            {
                InfoObject io = (InfoObject) infoObject;

                string title = io.Title;
                node.AddProperty(Properties[0], title);
            }
        }

    }
}
