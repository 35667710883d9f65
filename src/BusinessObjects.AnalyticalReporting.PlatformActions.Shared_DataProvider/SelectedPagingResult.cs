/*
 * Pages an in-memory Hashtable of row texts for the explorer paging interface, turning each
 * visible entry into a DataNode. The row count and page size fix the page count. The Move methods
 * change a zero-based page index within that range. CurrentPage rebuilds the nodes for that index
 * on every read, letting each column in Columns fill in its data on every node.
 */
using System;
using System.Collections;
using BusinessObjects.Components.Explorer.Model;
using BusinessObjects.Components.Explorer.Model.Impl;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_DataProvider
{

    public class SelectedPagingResult : IPagingResult
    {
        private IList columns;
        /// <summary>
        /// Zero-based index of the page that CurrentPage builds.
        /// </summary>
        private int currentPage = 0;

        private static long serialVersionUID = 1L;
        private int pageSize = 0;
        public Hashtable rowText = null;

        public SelectedPagingResult(int pageSize, Hashtable rowText, IList columns)
        {
            this.pageSize = pageSize;
            this.rowText = rowText;
            this.columns = columns;
        }

        public bool MoveToPreviousPage()
        {
            //no previous but first
            if (currentPage > 0)
            {
                currentPage--;
                return true;
            }
            // Already on the first page: the index is held at 0, and false tells the caller
            // nothing moved.
            currentPage = 0;

            return false;
        }

        public bool MoveToNextPage()
        {
            // Example: 25 rows at page size 10 give 3 pages, so moving forward stops once the
            // index reaches 2.
            if (currentPage < GetNumPages() - 1)
            {
                currentPage++;
                return true;
            }

            return false;
        }

        public int CurrentPageNumber
        {
            get
            {
                return currentPage;
            }

        }

        public bool MoveToPage(int pageNumber)
        {
            if (pageNumber >= 0 && pageNumber < GetNumPages())
            {
                currentPage = pageNumber;
                return true;
            }

            return false;
        }

        public int PageCount
        {
            get
            {
                return GetNumPages();
            }

        }

        public IList CurrentPage
        {
            get
            {
                if (rowText != null)
                {

                    IList dtnList = new ArrayList(pageSize);
                    //+1 because IDs from 1 rather than from 0
                    int startIDCurrentPage = pageSize * currentPage + 1;
                    // Pages follow the Hashtable's key enumeration order, not insertion order, so
                    // the enumerator is advanced past every key on earlier pages. Example: page
                    // size 10 on page 2 gives start ID 21 and skips 20 keys.
                    IEnumerator it = rowText.Keys.GetEnumerator();

                    for (int i = 0; i < (startIDCurrentPage - 1); i++ )
                    {
                        it.MoveNext();
                    }

                    // Takes at most pageSize keys, fewer on the last page when the enumerator runs
                    // out. Each node gets a 1-based ID that continues from the start ID, 21 to 30
                    // in the example.
                    for (int i = 0; it.MoveNext() && (i < pageSize); i++)
                    {
                        int dtnID = startIDCurrentPage + i;

                        //key in hashtable is dtn name 
                        string key = (string)it.Current;
                        //kind not set for datanodes, because items are normal universe/column/value
                        DataNode dtn = new DataNode(null);
                        dtn.ID = dtnID;
                        dtn.Kind = "";
                        dtn.Name = key;
                        // Keys and values must both be strings, or the casts throw.
                        dtn.AddProperty("text", (string)rowText[key]);


                        if (Columns != null)
                        {
                            for (int j = 0; j < Columns.Count; j++)
                            {
                                IColumn currentColumn = (IColumn)Columns[j];
                                // Each column in turn fills in the same node.
                                currentColumn.PopulateDataNode(dtn, null, null);
                            }
                        }

                        dtnList.Add(dtn);
                    }
                    return dtnList;
                }

                // With no table, an empty list is returned instead of null.
                return new ArrayList();
            }

        }

        public int ResultSize
        {
            get
            {
                if (rowText != null)
                    return rowText.Count;

                return 0;
            }

        }

        public bool HasNextPage()
        {
            return (currentPage < GetNumPages() - 1);
        }

        public bool MoveToFirstPage()
        {
            currentPage = 0;
            return true;
        }

        public bool HasPreviousPage()
        {
            return (currentPage > 0);
        }

        private int GetNumPages()
        {
            try
            {
                // Rounding up counts a partial last page, and with no rows this yields 0 pages.
                return  (int)Math.Ceiling((double)(this.ResultSize) / (double)(this.pageSize));
            }
            catch (System.ArithmeticException)
            {
                return 0;
            }
        }

        public bool MoveToLastPage()
        {
            // With no rows GetNumPages is 0, so the index becomes -1, and true is returned either
            // way.
            currentPage = GetNumPages() - 1;
            return true;
        }
        public IList Columns
        {
            get
            {
                return columns;
            }
        }



        public bool IsLastPageReached {
            get {
                return true;
            }
        }
    }
}
