namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{
	/// <summary>
	/// Summary description for CeInfoViewViewer.
	/// </summary>
	public enum CeInfoViewViewer {
        ceViewerAdvancedDhtml = 6,
        ceViewerDhtml = 1,
        ceViewerActiveX = 0,
        ceViewerJava = 4
    }
}
