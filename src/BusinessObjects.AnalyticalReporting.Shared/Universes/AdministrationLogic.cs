using System;
using System.Globalization;
using CrystalDecisions.Enterprise;
using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Lib.Collections;
using CrystalDecisions.Enterprise.Utils;

namespace BusinessObjects.AnalyticalReporting.Shared
{
    /// <summary>
    /// This class is used to implement the Admin tasks all together with the JavaBeans.
    /// </summary>
    public class AdministrationLogic : IAdministrationLogic
    {
        /// <summary>
        /// Interface for class that acts as a callback from upload command.
        /// </summary>
        public interface IUploadCommitCallback
        {
            /// <summary>
            /// Called with the new object before it is committed, so any changes made here are
            /// saved by the same commit.
            /// </summary>
            void doCallback(InfoObject obj);
        }

        /// <summary>
        /// Creates a new instance of AdministrationLogic object. 
        /// </summary>
        private AdministrationLogic() {}

        /// <summary>
        /// Created on the first GetInstance call. The constructor is private, so that call is the
        /// only place an instance is made.
        /// </summary>
        private static AdministrationLogic instance = null;

        /// <summary>
        /// Returns always the same instance of AdministrationLogic object.
        /// </summary>
        /// <returns>A reference to the instance of AdministrationLogic object.</returns>
        public static AdministrationLogic GetInstance()
        {
            if (instance == null)
                instance = new AdministrationLogic();
            return instance;
        }

        /// <summary>
        /// Pauses the delivery of the objects, for which the IDs are specified.
        /// This acts only on objects that have an SI_SCHEDULEINFO object. As a result the object will no longer be delivered
        /// to its target destinations, regardless of whether the parent or its children are currently being delivered
        /// </summary>
        /// <param name="infostore"> InfoStore object to perform the task. </param>
        /// <param name="ids"> Object IDs as indices, to pause the scheduling of the objects. </param>
        public void PauseScheduledObjects(InfoStore infostore, int[] ids)
        {
            ITraversalLogic infoStoreLogic = TraversalLogic.GetInstance();

            // Only SI_ID and SI_SCHEDULEINFO are fetched, which is enough to change and commit the
            // schedule flags. The returned collection is 1-based, so the loop reads items 1 to
            // Count.
            InfoObjects infoObjectSelected = infoStoreLogic.GetInfoObjects(infostore, ids, "SI_ID , SI_SCHEDULEINFO");

            //Change the "SchedulingInfo" through all the instances in the current page
            for (int i = 0; i < infoObjectSelected.Count; i++)
                infoObjectSelected[i + 1].SchedulingInfo.Flags = CeScheduleFlags.ceScheduleFlagPause;

            // Each object's flags are replaced with the pause flag rather than combined with it.
            // All objects are then committed in a single call.
            infostore.Commit(infoObjectSelected);
        }

        /// <summary>
        /// Resumes the delivery of the objects that are paused.
        /// </summary>
        /// <param name="infostore"> InfoStore object to perform the task. </param>
        /// <param name="ids">
        /// The IDs of the objects to resume receiving the delivery.
        /// </param>
        public void ResumePausedObjects(InfoStore infostore, int[] ids)
        {
            ITraversalLogic infoStoreLogic = TraversalLogic.GetInstance();

            // Same query as PauseScheduledObjects. Each object's flags are replaced with the
            // resume flag.
            InfoObjects infoObjectSelected = infoStoreLogic.GetInfoObjects(infostore, ids, "SI_ID , SI_SCHEDULEINFO");
            //Reset the "SchedulingInfo" through all the instances in the current page
            for (int i = 0; i < infoObjectSelected.Count; i++)
                infoObjectSelected[i + 1].SchedulingInfo.Flags = CeScheduleFlags.ceScheduleFlagResume;

            infostore.Commit(infoObjectSelected);
        }
          
        /// <summary>
        /// Determines whether the certain type of preference is allowed for the system
        /// </summary>
        /// <param name="session">The current EnterpriseSession</param>
        /// <param name="propertyID">The property ID of the preference</param>
        public bool IsAllowedBySystem(EnterpriseSession session, string propertyID)
        {
            // A null session, a missing property, or a value that does not cast to bool all return
            // false.
            if (session == null)
                return false;
            try
            {
                // The cast throws if the property is not a boolean, and the catch below then
                // returns false.
                bool retVal = (bool)session.SystemInfoProperties[propertyID].Value;
                return retVal;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether current user can scheduel a document to a destination
        /// by system.
        /// </summary>
        /// <param name="session">The current EnterpriseSession</param>
        public bool CanScheduleToDestinationBySystem(EnterpriseSession session )
        {
            return IsAllowedBySystem(session, WebutilConstants.SI_CAN_SCHEDULE_TO_DEST);
        }

        /// <summary>
        /// Filter out localized objects which are not in the accept languages in the browser.
        /// </summary>
        /// <param name="infostore">
        /// An Infostore object.
        /// </param>
        /// <param name="obj">
        /// A localized object which contains all languages.
        /// </param>
        /// <param name="locale">The locale to look for.</param>
        /// <returns>
        /// An InfoObject which contains a specified language.
        /// </returns>
        public static InfoObject HandleLocalizedObjects(InfoStore infostore, InfoObject obj, CultureInfo locale)
        {
            // Objects that are not localized are returned unchanged, with no title lookup and no
            // property removal.
            if (!LanguageUtils.IsLocalizedObject(obj))
                return obj;
            // The title is set on the object passed in. If a matching localized object replaces it
            // below, that object keeps its own title.
            obj.Title = LanguageUtils.GetLocalizedTitle(obj, locale); //Get localized title for browser locale
            // Look for localized objects only by asking the original objects
            if (LanguageUtils.IsLocalizedChildObject(obj))
                return null;
            // Callers must handle null, which means the object is a localized child and the lookup
            // only goes through original objects.
            if (!LanguageUtils.IsMatch(LanguageUtils.GetLanguageCode(obj), locale.ToString()))
            {
                int locObjID = LanguageUtils.GetLocalizedObjectID(obj.ID, infostore, locale); //Get corresponding localized object
                InfoObject locObj = TraversalLogic.GetInstance().GetInfoObject(infostore, locObjID, "*");
                // If no object exists for this locale, the original is kept. Either way, the
                // SI_LOC_* properties are then deleted from the object returned.
                if (locObj != null)
                    obj = locObj;
            }
            // Remove following properties before return for migration 
            obj.Properties.Delete("SI_LOC_DESCRIPTIONS");
            obj.Properties.Delete("SI_LOC_CHILD");
            obj.Properties.Delete("SI_LOC_NAMES");
            obj.Properties.Delete("SI_LOC_ORIGINAL_LOCALE");
            return obj;
        }

        /// <summary>
        /// Set Categories for an infoObject.
        /// </summary>
        /// <param name="obj">
        /// A given infoObject.
        /// </param>
        /// <param name="corpCatIds">
        /// A comma separated list of corporate category IDs.
        /// </param>
        /// <param name="persCatIds">
        /// A comma separated list of personal category IDs.
        /// </param>
        protected void SetCategories(IInfoObject obj, string corpCatIds, string persCatIds)
        {

            // Objects that do not support categories are left unchanged.
            if (obj is ICategoryContent)
            {
                ICategoryContent catcontent = (ICategoryContent)obj;
                Set objset = catcontent.CorporateCategories;
                // Existing corporate categories are replaced, not merged. For example, "3,7"
                // leaves exactly {3, 7}.
                objset.Clear();

                Tokenizer toks1 = new Tokenizer(corpCatIds, ",");
                int id;
                while (toks1.HasMoreTokens())
                {
                    // int.Parse throws on a non-numeric token. Because the set was already
                    // cleared, the categories are left partly filled and the personal set is never
                    // reached.
                    id = int.Parse(toks1.NextToken());
                    objset.Add(id);
                }

                Set objset2 = catcontent.PersonalCategories;
                // Personal categories are replaced in the same way as the corporate ones.
                objset2.Clear();

                Tokenizer toks2 = new Tokenizer(persCatIds, ",");
                int id2;
                while (toks2.HasMoreTokens())
                {
                    id2 = int.Parse(toks2.NextToken());
                    objset2.Add(id2);
                }
            }
        }

        private InfoObjects UploadHelper(InfoStore iStore, string progID, string title, string desc, string localFileName, string destFileName, string keywords, int parentID, bool assignCategories, string corpCatIds, string persCatIds)
        {
            // The collection holds only this one new object, so callers read it as item 1.
            InfoObjects infos = iStore.NewInfoObjectCollection();

            PluginInfo pluginInfo = iStore.PluginManager.GetPluginInfo(progID);
            IInfoObject infoObj = infos.Add(pluginInfo);

		    infoObj.Title = title;
		    infoObj.Description = desc;
		    infoObj.Keyword = keywords;
            infoObj.ParentID = parentID;

            if (assignCategories)
                SetCategories(infoObj, corpCatIds, persCatIds);

            // The local file is attached under destFileName and is sent to the server when the
            // collection is committed.
            infoObj.Files.AddFile(localFileName, null, null, destFileName, null, false);

            return infos;
        }

        /// <summary>
        /// Uploads to the CMS.
        /// </summary>
        /// <param name="iStore">
        /// An infoStore object.
        /// </param>
        /// <param name="title">
        /// A title of the uploaded object.
        /// </param>
        /// <param name="desc">
        /// A description of the uploaded object.
        /// </param>
        /// <param name="localFileName">
        /// A local file of the uploaded object
        /// </param>
        /// <param name="destFileName">
        /// A destination file name of the uploaded object.
        /// </param>
        public InfoObject uploadDoc(InfoStore iStore, string progID, string title, string desc, string localFileName, string destFileName, string keywords, int parentID, bool assignCategories, string corpCatIds, string persCatIds, IUploadCommitCallback callback)
        {
            InfoObjects infos = UploadHelper(iStore, progID, title, desc, localFileName, destFileName, keywords, parentID, assignCategories, corpCatIds, persCatIds);
            // The callback runs before Commit, so its edits are stored with the upload.
            if (callback != null)
                callback.doCallback(infos[1]);

            iStore.Commit(infos);

            // This is the same object the callback received, now committed.
            return infos[1];
        }

    }
}
