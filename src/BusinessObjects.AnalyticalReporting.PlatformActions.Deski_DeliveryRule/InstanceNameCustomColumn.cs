/*
 * Supplies the explorer's title column, which shows an object's title and, for instances, appends
 * the creation time. The constructor registers SI_NAME and SI_CREATION_TIME as properties to fetch
 * from CI_INFOOBJECTS. PopulateDataNode stores the title it builds under the column's first
 * property. Render reads it back as a link-style cell whose text is HTML-encoded by
 * RenderingUtil.RenderNormalText.
 */
using BusinessObjects.Components.Explorer.Model.Impl;
using BusinessObjects.Components.Explorer.Util;
using BusinessObjects.Components.Explorer.UI.Impl;
using System.Globalization;
using CeKind = CrystalDecisions.Enterprise.InfoStore.CeKind;
using CrystalDecisions.Enterprise;
using System.Collections;
using System;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Deski_DeliveryRule {

	[Serializable]
	public class InstanceNameCustomColumn : BaseColumn {
		private static String SI_NAME = "SI_NAME";
		private static String SI_CREATION_TIME = "SI_CREATION_TIME";
		
		private CultureInfo locale;
		
		public InstanceNameCustomColumn( ColumnInfo info, CultureInfo locale )
			: base( info ) {
			this.locale = locale;
			AddProperty( SI_NAME );
			AddProperty( SI_CREATION_TIME );
			AddAdditionalTable ("CI_INFOOBJECTS");
			
		}

		/// <summary>
		/// Reads the text PopulateDataNode stored; a node it never populated yields a null name.
		/// </summary>
		public override CellValue Render( UINode node ) {
			String name = ( String ) node.GetProperty( Properties[0] );
			return new CellValue( CellValue.ValueType.HyperlinkWithOutParentheses, RenderingUtil.RenderNormalText( name ) );
	
		}
		
		/// <summary>
		/// Objects that are not InfoObjects, or are null, are skipped and leave the node without a
		/// title.
		/// </summary>
		public override void PopulateDataNode(DataNode node, Object infoObject, Hashtable infoObjects) {
			if ( infoObject != null && infoObject is CrystalDecisions.Enterprise.InfoObject ) {
				InfoObject crystalInfoObject = ( InfoObject ) infoObject;
				String title = crystalInfoObject.Title;

				//----------------------------------------------------------------
				//append the instance time to the title when rendering an instance.
				
				if (node.Instance == true) {
					Property InstanceTime_prop = crystalInfoObject.Properties[BusinessObjects.Enterprise.Infostore.CePropertyID.SI_CREATION_TIME];
					if (InstanceTime_prop != null) {
						Object InstanceTime_Obj = InstanceTime_prop.Value;
						if (InstanceTime_Obj is DateTime) {
							title = title + " - ("+ ((DateTime)InstanceTime_Obj).ToString(locale.DateTimeFormat) +")";
						}
					}
				}
				
				
			
				//-----------------------------------------------------------------
							
				node.AddProperty( Properties[0], title );
			}
		}

	}

}//end namespace
