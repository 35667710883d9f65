/*
 * Declares the lookups a traversal helper offers over an InfoStore: batched and single queries,
 * fetches by id or parent id, paged Index variants, folder paths, a favorites-folder check and a
 * last-instance lookup.
 */
using System;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using CrystalDecisions.Enterprise;
using System.Collections;

namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// Summary description for TraversalLogic.
	/// </summary>
	public interface ITraversalLogic
	{
        /// <summary>
        /// WebiViewAction reads entries 0 and 1 as the InfoObjects results of its first and second
        /// queries, so it depends on results coming back in the order of the input array.
        /// </summary>
        ArrayList batchQueryInfoObjects(InfoStore infostore, string[] queries);
        Index GetQueryIndex(InfoStore infostore, Query query);
		Index GetQueryIndex(InfoStore infostore, Query query, int objsPerPage, int pagesPerIndex);
		InfoObjects GetInfoObjects(InfoStore infostore, Query query);
		InfoObjects GetInfoObjects(InfoStore infostore, int[] ids, string props);
        InfoObjects GetObjectsByParentId(InfoStore infostore, int parentId, string props);
        Index GetObjectsIndexByParentId(InfoStore infostore, int parentId, string props);
        Index GetObjectsIndexByParentId(InfoStore infostore, int parentId, string props,
            int objsPerPage, int pagesPerIndex);
        InfoObject GetInfoObject(InfoStore infostore, int id, string props);
        
        //each collection should only contain 1 folder(recursively);
        IList[] GetFolderPath(InfoStore infostore, InfoObject obj);
        bool IsFavoritesFolder(InfoStore infostore, int favFolderId, int folderId);
        
        InfoObject GetLastInstance(InfoObject currObj, string props, InfoStore iStore);
	}
}
