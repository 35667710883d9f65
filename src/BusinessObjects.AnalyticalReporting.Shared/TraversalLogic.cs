using System;
using System.Collections;

using CrystalDecisions.Enterprise;

using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;

namespace BusinessObjects.AnalyticalReporting.Shared
{
	/// <summary>
	/// The class provides general functions for queries and query results.
	/// </summary>
	public class TraversalLogic : ITraversalLogic
	{
        private static ITraversalLogic instance = null;

        //
        // Constructors
        //
        private TraversalLogic() { }

        //
        // Methods
        //

        public static ITraversalLogic GetInstance()
        {
            // Created on first use and shared by all callers; the class keeps no per-instance
            // state.
            if (instance == null) instance = new TraversalLogic();
            return instance;
        }

        /// Given the first index in the sequence, we extract the first page and use it to derive
        /// the next page.  The process is then repeated for each page being fetched.
        ///
        /// @param infostore
        /// @param query
        /// @param int indexNum - These values are used to assign a page number to each index.  The start index is page 1.
        /// @return
        ///
        private Index GetQueryIndex(
            InfoStore	infostore,
            Query		query,
            int			indexNum
        )
        {
            return GetQueryIndex(infostore, query, indexNum, TraversalLogicConstants.OBJS_PER_PAGE, TraversalLogicConstants.PAGES_PER_INDEX);
        }

		/// Given the first index in the sequence, we extract the first page and use it to derive
		/// the next page.  The process is then repeated for each page being fetched.
		///
		/// @param infostore
		/// @param query
		/// @param int indexNum - These values are used to assign a page number to each index.  The start index is page 1.
		/// @param objsPerPage
		/// @param pagesPerIndex
		/// @return
		///
		private Index GetQueryIndex(
			InfoStore	infostore,
			Query		query, 
			int			indexNum,
			int			objsPerPage,
			int			pagesPerIndex
		)
		{
			// select (props) from (table) where (clause) order by (orderby)
			string props = "";
			int	j;
			// Comma-separated list of the order-by property names. With no order-by entries it
			// stays empty.
			for (j = 0; j < query.OrderByInfos.Length; j++)
			{
				if (j != 0)
					props += " , ";

				props += query.OrderByInfos[j].PropertyName;
			}

			// We need to add the Top query in here to get the first one.
			int indexSize = objsPerPage * pagesPerIndex;
			// Only the order-by columns are selected because a page is described just by the sort
			// values and IDs of its first and last object. TOP caps the fetch at one index: 10 per
			// page and 5 pages per index read at most 50 objects.
			string q = "SELECT TOP " + indexSize + " " + props + " FROM " + query.Table;
			// WhereClause must not be null, since Trim is called on it directly.
			if (!query.WhereClause.Trim().Equals(""))
				q += " WHERE " + query.WhereClause;
			q += " ORDER BY " + query.IndexOrderClause;
			InfoObjects tmpObjs = infostore.Query(q);

			// the pageobjects are the objects and their max/min sort values
			// determined by numpages/indexsize in our object
			int numPages = tmpObjs.Count / objsPerPage;
			if ((tmpObjs.Count % objsPerPage) > 0)
				numPages += 1;
			ArrayList pageObjs = new ArrayList(numPages);
			
			for (int i = 0; i < numPages; i++)
			{
				string[] min = new string[query.OrderByInfos.Length];

				int pageStart = i * objsPerPage;
				int pageEnd = pageStart + (objsPerPage - 1);
				// A short last page ends at its last real object. With 23 objects and 10 per page,
				// page 3 has pageStart 20 and pageEnd 29, cut to 20 + 3 - 1 = 22, i.e. objects 21
				// to 23.
				if (pageEnd >= tmpObjs.Count)
					pageEnd = pageStart + (tmpObjs.Count % objsPerPage) - 1;

				// InfoObjects is 1-based while pageStart and pageEnd are 0-based, hence the +1 on
				// both lookups.
				InfoObject firstObj = tmpObjs[pageStart + 1];
				PopulateOrderByValues(firstObj, query.OrderByInfos, min);

				InfoObject lastObj = tmpObjs[pageEnd + 1];
                string[] max = new string[query.OrderByInfos.Length];
				PopulateOrderByValues(lastObj, query.OrderByInfos, max);

				int minId = firstObj.ID;
				int maxId = lastObj.ID;

				// Page numbers continue across indexes: with 5 pages per index, the first page (i
				// = 0) of index 2 is page (2 - 1) * 5 + 1 = 6.
				int pgNum = (indexNum - 1) * pagesPerIndex + (i+1);

				Page pageObj = new Page(pgNum, minId, maxId, min, max);
				pageObjs.Add(pageObj);
			}

			Index idxObj = new Index(query, objsPerPage, pagesPerIndex, pageObjs);

			// True only when the server matched more objects than the TOP limit let through,
			// meaning another index can follow.
			idxObj.HasNext = tmpObjs.Count > 0 && tmpObjs.ResultCount > tmpObjs.Count;

			// Set the index number for the page.
			idxObj.IndexNum = indexNum;
			return idxObj;
		}


        /// indexes 1 - 20
        ///
        /// @param infostore
        /// @param query
        /// @return
        ///
        public Index GetQueryIndex(
            InfoStore	infostore,
            Query		query
        )
        {
			return GetQueryIndex(infostore, query, 1);
        }

        
		/// indexes 1 - 20
		///
		/// @param infostore
		/// @param query
		/// @param objsPerPage
		/// @param pagesPerIndex
		/// @return
		///
		public Index GetQueryIndex(
			InfoStore	infostore,
			Query		query,
			int			objsPerPage,
			int			pagesPerIndex
			)
		{
			return GetQueryIndex(infostore, query, 1, objsPerPage, pagesPerIndex);
		}

        //
        //  Methods
        //


        /// This method sets up an index object given the parent id and the initial
        /// set of props that we wish to fetch.  It can be used to set up root folder
        /// indexes.  FAVORITES folder filtering is done on a case by case basis.
        ///
        /// @param infostore
        /// @param parent
        /// @param props
        /// @return
        ///
        public InfoObjects GetObjectsByParentId(
            InfoStore		infostore, 
            int				parentId,
            string			props)
        {
            // check if session is up
            if (infostore == null)
                return null;

            // make the first query
            string repQuery = "SI_PARENTID=" + parentId;
            // Folders and favorites folders are excluded so only non-folder children are listed,
            // ordered by SI_NAME.
            repQuery += " and ( SI_PROGID != 'CrystalEnterprise.Folder' and SI_PROGID != 'CrystalEnterprise.FavoritesFolder' )";
            Query q = new Query(props, "CI_INFOOBJECTS, CI_APPOBJECTS", repQuery, "SI_NAME");
            
            return GetInfoObjects(infostore, q);
        }

        public Index GetObjectsIndexByParentId(
            InfoStore       infostore,
            int				parentId,
            string			props
        )
        {
            return GetObjectsIndexByParentId(infostore, parentId, props, TraversalLogicConstants.OBJS_PER_PAGE, TraversalLogicConstants.PAGES_PER_INDEX);
        }

		public ArrayList batchQueryInfoObjects(InfoStore infostore, string[] queries)
		{
			ArrayList cboList = new ArrayList();

			for (int i = 0; i < queries.Length; i += 1)
			{
				// Queries run in array order and empty results are dropped, so a position in the
				// returned list need not match the position of its query.
				InfoObjects tmpObjs = infostore.Query(queries[i]);
				if (tmpObjs.Count > 0)
					cboList.Add(tmpObjs);
			}

			return cboList;
		}

		/// This method sets up an index object given the parent id and the initial
		/// set of props that we wish to fetch.  It can be used to set up root folder
		/// indexes.  FAVORITES folder filtering is done on a case by case basis.
		///
		/// @param infostore
		/// @param parent
		/// @param objsPerPage
		/// @param pagesPerIndex
		/// @param props
		/// @return
		///
		public Index GetObjectsIndexByParentId(
			InfoStore		infostore, 
			int				parentId,
			string			props,
			int				objsPerPage,
			int				pagesPerIndex
			)
		{
			// check if session is up
			if (infostore == null)
				return null;

			// make the first query which will always return n objects
			string repQuery = "SI_PARENTID=" + parentId;
			// Same filter and sort as GetObjectsByParentId, but paged into an Index instead of
			// fetched in full.
			repQuery += " and ( SI_PROGID != 'CrystalEnterprise.Folder' and SI_PROGID != 'CrystalEnterprise.FavoritesFolder' )";
			Query q = new Query(props, "CI_INFOOBJECTS, CI_APPOBJECTS", repQuery, "SI_NAME");

			return GetQueryIndex(infostore, q, objsPerPage, pagesPerIndex);
		}

        /// This method returns a infoobject populated with a limited set of properties.
        /// Since we actually want to see the objects returned as a collection we're
        /// really going to use the GetObjectsByParentId() method to drill down.
        ///
        /// To the extent that we want to make quick dives and possibly return more that one object
        /// GetInfoObjects() can and may be used.  If we want properties to be displayed in
        /// a specific order we'll use GetObjectsByParentId().
        ///
        /// @param infostore
        /// @param ids
        /// @param props
        /// @return
        ///
        public InfoObjects GetInfoObjects(
            InfoStore		infostore, 
            int[]			ids,
            string			props)
        {
            // check if session is up
            if (infostore == null)
                return null;

            string lst = "";
            for (int i = 0; i < ids.Length; i += 1)
            {
                if (!"".Equals(lst))
                    lst += " , ";
                lst += ids[i];
            }

            string tmp;
            // TOP is the number of IDs, which bounds the result to one object per requested ID.
            tmp = "SELECT top " + ids.Length + " " + props 
                + " FROM CI_INFOOBJECTS, CI_SYSTEMOBJECTS,CI_APPOBJECTS "
                + "WHERE SI_ID IN ( " + lst + " )";
                
            Query query = new Query(tmp);
           
            InfoObjects infoObjs = GetInfoObjects(infostore, query);

            return infoObjs;
        }

        /// This method returns a infoobjects populated with a limited set of properties.
        /// Since we actually want to see the objects returned as a collection we're
        /// really going to use the GetObjectsByParentId() method to drill down.
        ///
        /// To the extent that we want to make quick dives and possibly return more that one object
        /// GetInfoObjects() can and may be used.  If we want properties to be displayed in
        /// a specific order we'll use GetObjectsByParentId().
        ///
        /// @param infoStore
        /// @param query
        /// @return
        ///
        public InfoObjects GetInfoObjects(
            InfoStore infoStore,
            Query query
        )
		{
            // Fetches every match in batches. Each pass after the first re-queries with a
            // condition past the last object seen, and paging stops once a batch is empty or holds
            // all of its own ResultCount. The last order-by column has to make the sort key
            // unique: rows that tie with the previous batch's last row on every order-by value
            // fail the strict comparison and are not fetched.
            InfoObject lastObj = null;
            InfoObjects results = null;
            InfoObjects objects = null;

            string tmp = "SELECT " + query.SelectProps + " FROM " + query.Table;
            if (query.WhereClause.Length > 0)
                tmp +=  " WHERE " + query.WhereClause;

            tmp +=  " ORDER BY " + query.IndexOrderClause;

            // we need to break this into batches if there are too many
            // entries that satisfy, in that event we build a hybrid InfoObjects
            // that has all of the initial restraint
            do {
                if (lastObj != null)
                {
                    string pquery;
                    string sq = "( ";
                    string eq = " )";

                    String[] orderByValues = new String[query.OrderByInfos.Length];

                    PopulateOrderByValues (lastObj, query.OrderByInfos, orderByValues);

					// Builds a keyset condition that resumes strictly after the last object of the
					// previous batch. For order-by columns a, b, c with last values va, vb, vc it
					// yields ( a op 'va' OR ( a = 'va' AND ( b op 'vb' OR ( b = 'vb' AND c op 'vc'
					// ) ) ) ), where op is each column's CompOn. With one column it is just ( a op
					// 'va' ).
					for (int i = 0; i < query.OrderByInfos.Length; i++)
					{
						if (i == query.OrderByInfos.Length - 1)
						{
							if (i != 0)
								sq += " AND ";
							sq += query.OrderByInfos[i].PropertyName + " " 
								+ query.OrderByInfos[i].CompOn + " '" 
								+ LogicUtils.QuoteObjectProp(orderByValues[i]) + "'";
						}
						else
						{
							if (i != 0)
							{
								sq += " AND ( ";
								eq += " )";
							}
							sq += query.OrderByInfos[i].PropertyName + " " 
								+ query.OrderByInfos[i].CompOn + " '" 
								+ LogicUtils.QuoteObjectProp(orderByValues[i]) 
								+ "' OR ( " 
								+ query.OrderByInfos[i].PropertyName + " = '" 
								+ LogicUtils.QuoteObjectProp(orderByValues[i]) 
								+ "'";
							eq = " )" + eq;
						}
					}
					// eq collects one closing parenthesis for every opening one added in the loop,
					// so sq balances only after this append.
					sq += eq;

					tmp = "SELECT " + query.SelectProps + " FROM " + query.Table;
					// The caller's own where clause is ANDed in front so every continuation keeps
					// the original filter.
					if (query.WhereClause.Length > 0)
						sq = query.WhereClause + " AND " + sq;
					pquery = tmp + " WHERE " + sq + " ORDER BY " + query.IndexOrderClause;

					tmp = pquery;
                }

                objects = infoStore.Query(tmp);

                // InfoObjects is 1-based, so objects[objects.Count] is the last object of the
                // batch and becomes the resume point.
                if (objects.Count > 0)
                {
                    if (objects.Count == 1)
                        lastObj = objects[objects.Count];
                    else
                        lastObj = objects[objects.Count];

                    // The first non-empty batch becomes the returned collection and later batches
                    // are copied into it, so callers get a single collection. An empty first
                    // result is returned as is, not null.
                    if (results == null)
                        results = objects;
                    else
                    {
                        for (int i = 1; i <= objects.Count; i++)
                        {
                            results.Copy(objects[i], CeCopyObject.None);
                        }
                    }
                }
                else if (results == null)
                {
                    results = objects;					
                }
            }
            while (objects.Count > 0  && objects.Count < objects.ResultCount);
            
            return results;
		}

        protected void PopulateOrderByValues (InfoObject iObj, Query.OrderByInfo[] orderByInfos, String[] orderByValues)
        {
            for (int i = 0; i < orderByInfos.Length; i++)
            {
                string propName = orderByInfos[i].PropertyName;

				if (orderByInfos[i].isByDate)
				{                    
					System.DateTime dt = (System.DateTime) iObj.Properties[propName].Value;
					// Dates become fixed-width, zero-padded text from year down to second, written
					// in the invariant culture. Text order then matches time order and does not
					// depend on the current culture.
					orderByValues[i] = dt.ToString("yyyy.MM.dd.HH.mm.ss", System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
					try
					{
                        // See if this is a dotted name
                        Tokenizer st = new Tokenizer(orderByInfos[i].PropertyName, ".");
                        string token = st.NextToken();

                        Properties props = iObj.Properties;
                        Property prop = null;

                        // SI_SCHEDULEINFO and SI_PROCESSINFO are reached through their own
                        // property bags, and the remaining tokens are looked up in the bag chosen
                        // here.
                        if (token.Equals("SI_SCHEDULEINFO"))
                        {
                            props = iObj.SchedulingInfo.Properties;
                        }
                        else if (token.Equals("SI_PROCESSINFO"))
                        {
                            props = iObj.ProcessingInfo.Properties;
                        }
                        else
                        {
                            // For a plain, undotted name whose value is not a Property bag, this
                            // cast throws and the catch below supplies the value as text. For
                            // simple properties that catch is therefore the usual path.
                            prop = (Property) props[token].Value;
                        }

                        while (st.HasMoreTokens())
                        {
                            token = st.NextToken();
                            prop = (Property)props[token].Value;
                        }

                        if (prop != null)
                            orderByValues[i] = (String)prop.Value;
                        else
                            orderByValues[i] = "";
					}
                    catch (InvalidCastException)
					{
                        // Only InvalidCastException lands here. The full property name is read
                        // from the object's top-level properties and its text form is used. Any
                        // other exception reaches the caller.
                        orderByValues[i] = iObj.Properties[propName].Value.ToString();
					}
				}
			}
        }

		/// Given a folder id, we check its level if we get back to FAVORITES return true else return false 
		/// @param favFolderId, folderId
        public bool IsFavoritesFolder(InfoStore infostore, int favFolderId, int folderId)
        {
            // ID 0 is never a favorites folder, and a direct match needs no query.
            if (folderId == 0)
                return false;
            
            if (folderId == favFolderId)
                return true;
            
            // ret[1] holds the ancestor folder IDs. The folder counts as a favorites folder when
            // any ancestor is favFolderId.
            IList[] ret = GetFolderPath(infostore, GetInfoObject(infostore, folderId, "SI_NAME , SI_ID , SI_PATH"));

            for (int i = 0; i < ret[1].Count; i++)
            {
                int id = (int) (ret[1])[i];

                if (id == favFolderId)
                    return true;
            }

            return false;
        }

        /// This method returns Folder Names and Ids based on Infoobject's SI_PATH
        /// The returned value is a representation of IList [] {IList [] names, IList [] guids}
        public IList[] GetFolderPath(InfoStore infostore, InfoObject obj)
        {
            int i = 0;

            // Create the multipart IList
            IList[] nameguids = new IList[2];
            nameguids[0] = new System.Collections.ArrayList();
            nameguids[1] = new System.Collections.ArrayList();

            bool usePath = true;
            InfoObject o = obj;

            CrystalDecisions.Enterprise.Property prop = null;

            while (prop == null)
            {
                try
                {
                    // If SI_PATH cannot be read, the catch climbs to the parent, fetching only
                    // SI_PATH, and the loop retries upward until a path is found.
                    prop = o.Properties[WebutilConstants.SI_PATH];
                }
                catch (Exception)
                {
                    // We need to go get the path of the parent, minimal cost
                    // This expects the given id to be a folder id at least...
                    o = this.GetInfoObject(infostore, o.ParentID, WebutilConstants.SI_PATH);
                    // The path now belongs to an ancestor, so that ancestor is appended after the
                    // folders below.
                    usePath = false;
                }
            }

            // The infoobject always has one less than the actual returned path
            int folderLength = (int) prop.Properties[WebutilConstants.SI_NUM_FOLDERS].Value;
            int sequence = folderLength;

            if ((folderLength != 0) && (sequence > 0))
            {
                string SI_FOLDER_NAME1 = "SI_FOLDER_NAME";
                string SI_FOLDER_ID1 = "SI_FOLDER_ID";

                // Entries are added from the highest numbered SI_FOLDER_NAMEn down to 1. Names and
                // IDs stay aligned index for index.
                for (i = sequence; i > 0; i--)
                {
                    string folderName = 
                        prop.Properties[SI_FOLDER_NAME1 + i].Value.ToString();

                    // put it in the lowest index of the array of result
                    nameguids[0].Add(folderName);

                    int id = (int) prop.Properties[SI_FOLDER_ID1 + i].Value;

                    nameguids[1].Add(id);
                }
            }

            // This is a defensive programming to avoid the NULL pathes
            if (!usePath)
            {
                // The ancestor whose path was used is not in its own SI_PATH, so its title and ID
                // are added last.
                string name = o.Title;
                nameguids[0].Add(name);

                int folderId = o.ID;
                nameguids[1].Add(folderId);
            }

            return nameguids;
        }

        public InfoObject GetLastInstance(
            InfoObject	currObj,
            string		props,
            InfoStore	iStore
        )
        {
            // Without a recorded last successful instance no query is made.
            if (currObj.Properties[WebutilConstants.SI_LAST_SUCCESSFUL_INSTANCE_ID] == null || currObj.Properties[WebutilConstants.SI_LAST_SUCCESSFUL_INSTANCE_ID].Value == null)
                return null;

            InfoObject lastJobInstance = null;
			
            // only get the successful instances
            string queryLastInstance = "select top 1 " + props 
                + " from CI_INFOOBJECTS where SI_PARENTID=" + currObj.ID
                + " AND SI_INSTANCE=" + 1
                + " AND SI_SCHEDULE_STATUS=" + CeScheduleStatus.ceStatusSuccess
                + " order by SI_ENDTIME DESC";

            // SDK errors are swallowed and give null, the same as when no instance matches. Other
            // exceptions propagate.
            try
            {
                InfoObjects	jobInstances = iStore.Query(queryLastInstance);
                if (jobInstances.Count > 0)
                    lastJobInstance = jobInstances[1];
            }
            catch (BusinessObjects.Enterprise.Exception.SDKException)
            {	
            }

            return lastJobInstance;
        }

        public InfoObject GetInfoObject(
            InfoStore infostore, 
            int id, 
            string props)
        {
            // check if session is up
            if (infostore == null)
                return null;

            // do a query to see if we can find the object
            string query = "SELECT " + props + " FROM CI_INFOOBJECTS, CI_APPOBJECTS WHERE SI_ID = " + id;
            InfoObjects tmpObjs = infostore.Query(query);
            // Returns the first match (1-based), or null when nothing matched.
            if (tmpObjs.Count > 0)
                return tmpObjs[1];
            else
                return null;
        }
    }
}
