/*
 * Turns one scheduled object instance into a list of label/value pairs for a history-status view,
 * covering times, duration, owner, formats, events, destination, recurrence and failure settings.
 * Each public Add method reads one aspect from the InfoObject's Properties or SchedulingInfo and
 * appends a LabelValuePair, keyed by a resource name, to the caller's list; many of them skip the
 * entry when the property is missing or reading it throws. Localized text comes from rSet, which
 * the constructors load for a locale. The four-argument constructor also supplies the InfoStore
 * that GetDestPlugin, AddEventsInfo, AddParentObjectPath and AddRecurrence pass to their traversal
 * queries. Destination text flows AddDestinations → GetDestPlugin → GetDestInfoString, which fills
 * %…% filename placeholders, and AddRecurrence can keep the calendar template it looks up in
 * CalendarTemplate.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Collections.Generic;
using System.Resources;
using System.Globalization;

using BusinessObjects.AnalyticalReporting.Shared;

using BusinessObjects.Enterprise.WebUtil;
using BusinessObjects.Enterprise.WebUtil.clientaction;
using BusinessObjects.CELIB.Conversion;

using BusinessObjects.Enterprise.Exception;
using Set = BusinessObjects.Enterprise.Lib.Collections.Set;
using CrystalDecisions.Enterprise;
using CrystalDecisions.Enterprise.Dest;

namespace BusinessObjects.AnalyticalReporting.PlatformActions.Shared_HistoryStatus
{
	public class HistoryStatusHelper
	{
		/// <summary>
		/// Query text that selects the program ID and schedule options of objects under the parent
		/// ID 29; GetDestPlugin builds its own query with the same columns and parent filter plus a
		/// name filter.
		/// </summary>
		private const string DESTINATION_FORMAT_PREFIX = "SELECT SI_PROGID,SI_DEST_SCHEDULEOPTIONS FROM CI_SYSTEMOBJECTS WHERE SI_PARENTID=29";

		// Used in the calculation of filename place-holders in the names of files saved on unmanaged disk and FTP
		private static string[] SUPPORTED_PLACEHOLDERS = { "SI_NAME", "SI_ID", "SI_OWNER", "SI_STARTTIME", "SI_EMAIL_ADDRESS", "SI_USERFULLNAME" };
		/// <summary>
		/// Used to format DateTime placeholder values. The pattern is 24-hour with dashes instead
		/// of colons, so 14:05:09 becomes 14-05-09, and the result contains no characters that
		/// Windows forbids in file names.
		/// </summary>
		private static readonly string DATE_FORMAT = "yyyy-MM-dd-HH-mm-ss";

		/// <summary>
		/// Resource set for localized labels. Both constructors fill it; AddRecurrence uses its own
		/// local set built from its locale instead.
		/// </summary>
		public ActionResourceSet rSet = null;

		/// <summary>
		/// Loads fixed en-US resources but leaves infoStore, locale and timeZone null, so traversal
		/// queries made later pass a null store, and AddRecurrence must get the locale from the
		/// request.
		/// </summary>
		public HistoryStatusHelper()
		{
			CultureInfo locale = new CultureInfo("en-US");
			rSet = Utility.GetResourceSet(locale);
		}

		public HistoryStatusHelper(string bundle, CultureInfo locale, InfoStore infoStore, TimeZone timeZone)
		{
			this.RESOURCE_BUNDLE = bundle;
			this.locale = locale;
			this.timeZone = timeZone;
			this.infoStore = infoStore;
			rSet = Utility.GetResourceSet(locale);
		}

		/// <summary>
		/// Maps a program ID or format name to a file extension for %EXT%; it stays null until
		/// InitExtTable first runs.
		/// </summary>
		private static Hashtable EXT_MAP_TABLE = null;

		/// <summary>
		/// Synchronized on a static method locks the type, so concurrent first callers build the
		/// table only once. The null check inside the lock stops later calls from re-adding keys,
		/// which Hashtable.Add would reject as duplicates.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private static void InitExtTable()
		{
			if (EXT_MAP_TABLE == null)
			{
				EXT_MAP_TABLE = new Hashtable();
				EXT_MAP_TABLE.Add("CrystalEnterprise.Webi", "wid");
				EXT_MAP_TABLE.Add("CrystalEnterprise.FullClient", "rep");
				EXT_MAP_TABLE.Add("CrystalEnterprise.WebIntelligence", "wid");
				EXT_MAP_TABLE.Add("CrystalEnterprise.busobjReporter", "rep");
				EXT_MAP_TABLE.Add("CrystalEnterprise.Pdf", "pdf");
				EXT_MAP_TABLE.Add("CrystalEnterprise.Excel", "xls");
				EXT_MAP_TABLE.Add("CrystalEnterprise.Word", "doc");
				EXT_MAP_TABLE.Add("CrystalEnterprise.Txt", "txt");
				EXT_MAP_TABLE.Add("CrystalEnterprise.Rtf", "rtf");
				// "FullClient" is also the fallback format name that FillFileExtPlaceHolder uses
				// when a full-client object has no SI_FORMAT_INFO, so it resolves to "rep".
				EXT_MAP_TABLE.Add("FullClient", "rep");
				EXT_MAP_TABLE.Add("HTML", "htm");
			}
		}

		/// <summary>
		/// Finds a destination plugin object by name and returns its PluginInterface, or null when
		/// no object matches. Single quotes are doubled so the name can sit inside the quoted
		/// literal in the query; for example, a name containing O'Hare is sent as O''Hare.
		/// </summary>
		protected DestinationPlugin GetDestPlugin(string pluginName, HttpRequest request)
		{
			ITraversalLogic traversal = TraversalLogic.GetInstance();
			string safeName = pluginName == null ? null : pluginName.Replace("'", "''");
			Query q = new Query(
				"SI_PROGID , SI_DEST_SCHEDULEOPTIONS",
				"CI_SYSTEMOBJECTS",
				"SI_PARENTID = 29" + // Objects directly under the "destination" plugin object folder
				" and SI_NAME = '" + safeName + "'", // must be specific to the desired plugin
				"" //no order by
			);
			CrystalDecisions.Enterprise.InfoObjects iObjs = traversal.GetInfoObjects(infoStore, q);
			// These collections are indexed from 1 in this code (AddEventsInfo reads iObjs[i +
			// 1]), so iObjs[1] is the first match.
			if (iObjs.Count > 0) return (DestinationPlugin)iObjs[1].PluginInterface;
			return null;
		}

		/// <summary>
		/// Replaces %EXT% with the extension for the object's type. A name without %EXT% is
		/// returned unchanged. For example, "out.%EXT%" on a Pdf program ID becomes "out.pdf". When
		/// no extension is known, ".%EXT%" is removed, so "out.%EXT%" becomes "out", but a %EXT%
		/// with no dot before it stays in the name.
		/// </summary>
		private static string FillFileExtPlaceHolder(string filename, InfoObject obj)
		{
			string newFileName = filename;
			if (filename.IndexOf("%EXT%") == -1) return filename;

			InitExtTable();
			string ext;

			// Requires SI_PROGID to be present on the object, because ToString is called on the
			// lookup result without a null check.
			string progid = obj.Properties["SI_PROGID"].ToString();
			if (progid.Equals("CrystalEnterprise.FullClient"))
			{
				CrystalDecisions.Enterprise.Properties props = obj.ProcessingInfo.Properties;
				CrystalDecisions.Enterprise.Property format_info = props["SI_FORMAT_INFO"];
				// Full-client documents are mapped by their processing format instead of their
				// program ID. If that format name is not in the table, ext is null and the dotted
				// placeholder is stripped.
				string format = format_info != null ? format_info.Properties["SI_FORMAT"].ToString() : "FullClient";
				ext = (String)EXT_MAP_TABLE[format];
			} else ext = (String)EXT_MAP_TABLE[progid];

			if (ext != null) return newFileName.Replace("%EXT%", ext);
			else return newFileName.Replace(".%EXT%", "");
		}

		//
		// Fills in the placeholders in the filename with the values set for the various properties.
		//
		protected string FillFileNamePlaceHolders(string filename, InfoObject iObj, HttpRequest request)
		{
			// Each supported name is wrapped in percent signs and replaced with the object's
			// property value. Tokens whose property is absent stay as they are, and %EXT% is left
			// for FillFileExtPlaceHolder. Example: "%SI_NAME%-%SI_ID%.%EXT%" with name Sales and
			// ID 42 gives "Sales-42.%EXT%".
			string newFileName = filename;
			for (int i = 0; i < SUPPORTED_PLACEHOLDERS.Length; i++)
			{
				// I only plane to replace properties I know about
				string pName = "%" + SUPPORTED_PLACEHOLDERS[i] + "%";

				// The presence check uses the original filename, while replacements build up in
				// newFileName.
				if (filename.IndexOf(pName) == -1)
				{
					continue;
				}

				CrystalDecisions.Enterprise.Property prop = iObj.Properties[SUPPORTED_PLACEHOLDERS[i]];
				if (prop == null)
				{
					continue;
				}

				object propValue = prop.Value;
				string pStr = "";
				if (propValue is DateTime)
				{
					// A new DateTimeFormatInfo is culture-invariant, so the formatted date does
					// not depend on the thread's current culture.
					DateTimeFormatInfo info = new DateTimeFormatInfo();
					info.FullDateTimePattern = DATE_FORMAT;
					pStr = ((DateTime)propValue).ToString(info.FullDateTimePattern, info);
				}
				else
					pStr = propValue.ToString();
				newFileName = newFileName.Replace(pName, pStr);
			}

			return newFileName;
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddExpiry(ArrayList result, InfoObject iObj)
		{
			// DateTime.MinValue is treated as "no end date set", and then no expiry entry is
			// added.
			DateTime propValue = iObj.SchedulingInfo.EndDate;
			if (!propValue.Equals(DateTime.MinValue))
				result.Add(new LabelValuePair("history.status.expiry", propValue, LabelValuePair.DATE));
		}

		public void AddCreationTime(IList result, InfoObject obj)
		{
			// If reading or converting SI_CREATION_TIME throws (for example when the property is
			// absent and prop is null), the exception is swallowed and the list is left unchanged.
			// AddNextRunTime, AddStartTime and AddEndTime follow the same pattern.
			try
			{
				CrystalDecisions.Enterprise.Property prop = obj.Properties[WebutilConstants.SI_CREATION_TIME];
				DateTime propValue = Convert.ToDateTime(prop.Value);
				if (!propValue.Equals(null))
					result.Add(new LabelValuePair("history.status.creationtime", propValue, LabelValuePair.DATE));
			} catch { }
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddNextRunTime(IList result, InfoObject obj)
		{
			try
			{
				CrystalDecisions.Enterprise.Property prop = obj.Properties[WebutilConstants.SI_NEXTRUNTIME];
				DateTime propValue = Convert.ToDateTime(prop.Value);
				if (!propValue.Equals(null))
					result.Add(new LabelValuePair("history.status.nextRunTime", propValue, LabelValuePair.DATE));
			} catch { }
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddStartTime(IList result, InfoObject obj)
		{
			try
			{
				CrystalDecisions.Enterprise.Property prop = obj.Properties[WebutilConstants.SI_STARTTIME];
				DateTime propValue = Convert.ToDateTime(prop.Value);
				if (!propValue.Equals(null))
					result.Add(new LabelValuePair("history.status.starttime", propValue, LabelValuePair.DATE));
			} catch { }
		}

		/// <summary>
		/// Adds the run length in whole seconds, computed from the difference in ticks and
		/// truncated by integer division. Example: start 10:00:00.0 and end 10:01:30.5 give
		/// 905,000,000 ticks / 10,000,000 = 90, shown as "90 sec". Nothing is added if either time
		/// is missing.
		/// </summary>
		public void AddDuration(ArrayList result, InfoObject iObj, HttpRequest request)
		{

			CrystalDecisions.Enterprise.Property startTime = iObj.Properties[WebutilConstants.SI_STARTTIME];

			if (startTime != null)
			{
				// The start value is cast directly, so it must be a DateTime. This cast is outside
				// any try block.
				DateTime startDt = (DateTime)startTime.Value;

				CrystalDecisions.Enterprise.Property endTime = null;

				// A failed end-time lookup is treated the same as a missing end time.
				try
				{
					endTime = iObj.Properties[WebutilConstants.SI_ENDTIME];
				}
				catch { }

				if (endTime != null)
				{
					DateTime endDt = (DateTime)endTime.Value;
					long ticks = endDt.Ticks - startDt.Ticks;

					// Convert from 100 ns to seconds.
					long durSec = ticks / TimeSpan.TicksPerSecond;

					String durStr = durSec + " sec";
					result.Add(new LabelValuePair("history.status.duration", durStr, LabelValuePair.STRING));
				}
			}
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddPID(ArrayList result, InfoObject iObj)
		{
			CrystalDecisions.Enterprise.Property prop;
			try
			{
				// A lookup that throws is treated as "no PID", and then no entry is added.
				prop = iObj.SchedulingInfo.Properties["SI_PID"];
			}
			catch
			{ prop = null; }
			if (prop != null)
				result.Add(new LabelValuePair("history.status.pid", prop.Value));
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddEndTime(IList result, InfoObject obj)
		{
			try
			{
				CrystalDecisions.Enterprise.Property prop = obj.Properties[WebutilConstants.SI_ENDTIME];
				DateTime propValue = Convert.ToDateTime(prop.Value);
				if (!propValue.Equals(null))
					result.Add(new LabelValuePair("history.status.endtime", propValue, LabelValuePair.DATE));
			} catch { }
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddEventsInfo(IList result, InfoObject obj, HttpRequest request)
		{

			CrystalDecisions.Enterprise.Events events = obj.SchedulingInfo.Dependencies;
			// Only objects that depend on at least one event get an entry.
			if (events != null && events.Count > 0)
			{
				// Builds a comma-separated ID list for the IN clause; dependencies 12 and 15 give
				// "SI_ID in (12,15)".
				StringBuilder strBuilder = new StringBuilder();
				IEnumerator eventIds = events.GetEnumerator();
				while (eventIds.MoveNext())
				{
					if (strBuilder.Length > 0)
						strBuilder.Append(",");
					strBuilder.Append(((int)eventIds.Current).ToString());
				}
				ITraversalLogic traversal = TraversalLogic.GetInstance();
				Query q = new Query(
					"SI_NAME, SI_ID",
					"CI_SYSTEMOBJECTS",
					"SI_ID in (" + strBuilder.ToString() + ")",
					"");

				CrystalDecisions.Enterprise.InfoObjects iObjs;
				try
				{
					iObjs = traversal.GetInfoObjects(infoStore, q);
				}
				catch (BusinessObjects.Enterprise.Exception.SDKException e)
				{
					// Trapping for SKDExceptions here lets the action continue even if
					// we don't find a title for an event.
					iObjs = null;
				}
				// The builder is reused for the display text. Found titles come first, joined by
				// ", ". Each dependency ID without a title is then added as "[label id]". Example:
				// events 12 and 15 with only 12 titled Nightly gives "Nightly, [label 15]".
				Set titled_ids = new Set(); // Set of Ids's that we got titles for
				strBuilder = new StringBuilder();
				if (iObjs != null)
				{
					for (int i = 0; i < iObjs.Count; i++)
					{
						InfoObject eventObject = iObjs[i + 1];
						if (strBuilder.Length > 0)
							strBuilder.Append(", ");
						strBuilder.Append(eventObject.Title);
						titled_ids.Add(eventObject.ID);
					}
				}

				// Find the locale in order to localize the DOS exception.
				CultureInfo locale;
				try
				{
					CrystalDecisions.Enterprise.EnterpriseSession session = ActionHelper.GetEnterpriseSession(request);
					locale = ActionHelper.GetLocale(request, session);
				}
				catch (BusinessObjects.Enterprise.Exception.SDKException e)
				{
					locale = LocaleConversion.ENGLISH;
				}

				// If we didn't get titles for some or all of the Ids, just list the Id.
				// If an Id is sitll on the list the event is a dos one.
				string eventLabel = rSet.GetString("history.status.eventWithID");
				// A second pass over the same dependencies, made with a fresh enumerator because
				// the first one is exhausted.
				eventIds = events.GetEnumerator();
				while (eventIds.MoveNext())
				{
					if (!titled_ids.Contains((int)eventIds.Current))
					{
						if (strBuilder.Length > 0)
							strBuilder.Append(", ");
						strBuilder.Append("[").Append(eventLabel).Append(" ").Append(((int)eventIds.Current).ToString()).Append("]");
					}
				}

				result.Add(new LabelValuePair("history.status.events", strBuilder.ToString(), LabelValuePair.LABEL_ONLY));
			}
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddServerGroupInfo(IList result, InfoObject obj)
		{
			// Should only display the label if it's set.
			string label = "";
			// Only a preferred or required server group produces an entry; any other choice
			// returns without adding one. The value is itself a resource key, so it is passed with
			// the KEY type.
			switch (obj.SchedulingInfo.ServerGroupChoice)
			{
				case CeGroupChoice.PreferredGroup: label = "history.status.prefGroup"; break;
				case CeGroupChoice.RequiredGroup: label = "history.status.reqGroup"; break;
				default: return;
			}
			result.Add(new LabelValuePair("history.status.servergrouptitle", label, LabelValuePair.KEY));
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddMachineUsedInfo(IList result, InfoObject obj)
		{

			// If the lookup throws, the catch adds SI_MACHINE_USED with value true to the
			// scheduling properties. prop is still null in that case, so this call adds no entry.
			CrystalDecisions.Enterprise.Property prop = null;
			try
			{
				prop = obj.SchedulingInfo.Properties[WebutilConstants.SI_MACHINE_USED];
			}
			catch (Exception e)
			{
				if (prop == null)
					obj.SchedulingInfo.Properties.Add(WebutilConstants.SI_MACHINE_USED, true);
			}
			if (prop != null)
				result.Add(new LabelValuePair("history.status.serverused", prop.Value));
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddErrorMsg(IList result, InfoObject obj, HttpRequest request)
		{

			// Always adds exactly one error-message entry, with an empty value when the message is
			// null or empty.
			string message = obj.SchedulingInfo.ErrorMessage;

			if (message != null && !message.Equals(""))
				result.Add(new LabelValuePair("history.status.errMsg", message));
			else result.Add(new LabelValuePair("history.status.errMsg", ""));
		}

		public object GetPropertyValue(CrystalDecisions.Enterprise.Properties properties,
			object key)
		{
			// Returns null when the key is absent, so callers can test the result without handling
			// a missing Property.
			object val = null;
			CrystalDecisions.Enterprise.Property prop = properties[key];
			if (prop != null)
				val = prop.Value;
			return val;
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddDestinations(IList result, InfoObject iObj, HttpRequest request)
		{
			string value = "";

			CrystalDecisions.Enterprise.Destination dest = iObj.SchedulingInfo.Destination;
			// External destination. If none is specified, must be the Inbox.
			string destName = dest.Name;
			// An empty or null destination name is shown with the default-destination text, and no
			// plugin lookup is made.
			if (destName == null || destName.Length <= 0)
			{
				value = rSet.GetString("history.status.default");
				result.Add(new LabelValuePair("history.status.externaldest", value));
				return;
			}

			// Get the format (scheduled options) of the destination plugin. OpenOptions unbinds, so make sure
			// you do this before copying destination info.
			DestinationPlugin dPlugin = GetDestPlugin(dest.Name, request);
			if (dPlugin == null)
			{
				value = rSet.GetString("history.status.unknownDest");
				result.Add(new LabelValuePair("history.status.externaldest", value));
				return;
			}
			// This copy must come before ScheduleOptions is read, so that the options reflect this
			// instance's destination settings.
			dest.CopyToPlugin(dPlugin);

			// Destination options determine what kind of message to display
			CrystalDecisions.Enterprise.DestinationOptions destOptions = dPlugin.ScheduleOptions;

			// With no schedule options, the text is chosen by matching the destination name
			// against the known program IDs, falling back to the unknown-destination text.
			if (destOptions == null) // Default destinations
			{
				if (CeProgID.SMTP.Equals(dest.Name))
					value = rSet.GetString("history.status.defaultSmtp");
				else if (CeProgID.FTP.Equals(dest.Name))
					value = rSet.GetString("history.status.defaultFtp");
				else if (CeProgID.DISKUNMANAGED.Equals(dest.Name))
					value = rSet.GetString("history.status.defaultUdisk");
				else if (CeProgID.MANAGED_DEST.Equals(dest.Name))
					value = rSet.GetString("history.status.inbox");
				else value = rSet.GetString("history.status.unknownDest");
			}
			else
			{
				// Externalized smtp, unmanaged disk, ftp
				// we lump together anything that can print out more than one filename.
				value = GetDestInfoString(destName, destOptions, iObj, rSet, request);
			}

			result.Add(new LabelValuePair("history.status.externaldest", value));
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddOwner(IList result, InfoObject iObj)
		{
			// The cast requires SI_OWNER to hold a string; a missing property gives null, and then
			// no entry is added.
			string owner = (string)GetPropertyValue(iObj.Properties, WebutilConstants.SI_OWNER);

			if (owner != null)
				result.Add(new LabelValuePair("history.status.owner", owner));
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddTitle(IList result, InfoObject iObj)
		{

			string title = iObj.Title;
			if (title != null)
				result.Add(new LabelValuePair("history.status.objtitle", title));

		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddFormats(IList result, InfoObject iObj, CultureInfo locale)
		{
			string formats = Utility.GetFormatStr(iObj, locale);
			if (formats != null)
				result.Add(new LabelValuePair("history.status.formats", formats));
		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddParameters(IList result, InfoObject iObj, CultureInfo locale)
		{
			string parameters = null;
			try
			{
				// An SDKException while building the parameter text is treated as "no parameters".
				parameters = Utility.GetParametersStr(iObj, locale);
			}
			catch (SDKException e) { }

			if (parameters != null)
				result.Add(new LabelValuePair("history.status.parameters", parameters));
		}


		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddDocumentType(IList result, InfoObject iObj)
		{

			// The label text is looked up under the key "history.format." followed by the program
			// ID. SI_PROGID must exist, because .Value is read without a null check.
			string docType = (string)iObj.Properties[WebutilConstants.SI_PROGID].Value;
			if (docType != null)
				result.Add(new LabelValuePair("history.status.documenttype", rSet.GetString("history.format." + docType)));

		}

		//
		// Add the properties that will be returned by the call to
		// this handler
		public void AddParentObjectPath(IList result, InfoObject iObj, ITraversalLogic traversal)
		{
			// Joins the non-null entries of the first list from GetFolderPath, each followed by
			// "/", so folders A and B give "A/B/". An exception keeps whatever was appended so
			// far, and the entry is always added with the StringBuilder as its value.
			StringBuilder path = new StringBuilder();

			try
			{
				IList[] ret = traversal.GetFolderPath(infoStore, iObj);
				for (int i = 0; i < ret[0].Count; i++)
				{
					if (ret[0][i] == null) // no folders to get path from
					{
						continue;
					}
					path.Append(ret[0][i]).Append("/");
				}
			}
			catch (Exception) { }

			result.Add(new LabelValuePair("history.status.parentobjectpath", path));

		}

		public void AddIsRemoteInstanceInFederatedCluster(IList result, InfoObject iObj)
		{
			// A null SchedulingInfo is reported as "yes" (remote) and a present one as "no". If
			// either step throws, value stays "".
			string value = "";

			try
			{
				SchedulingInfo schedulingInfo = iObj.SchedulingInfo;
				if (schedulingInfo != null)
				{
					value = rSet.GetString("history.status.no");
				}
				else
				{
					value = rSet.GetString("history.status.yes");
				}
			}
			catch (Exception e) { };

			result.Add(new LabelValuePair("history.status.isremoteincluster", value));
		}

		////////////////////////////////////////
		// Destination-specific Display Methods
		////////////////////////////////////////

		//
		// Collect Destination Expand data by instance type.
		//
		protected string GetDestInfoString(string destName, DestinationOptions destOptions, InfoObject iObj, ActionResourceSet rSet, HttpRequest request)
		{
			String value = null;
			string style = null;
			object[] args = null;

			try
			{
				if (destName == "CrystalEnterprise.Smtp")
				{
					SmtpOptions options = new SmtpOptions(destOptions);
					String subject = options.Subject;
					subject = FillFileNamePlaceHolders(subject, iObj, request);
					subject = FillFileExtPlaceHolder(subject, iObj);
					// When CC addresses exist, the three-argument cc format is used; otherwise the
					// two-argument one.
					if (options.CCAddresses.Count > 0)
					{
						style = rSet.GetString("history.status.smtp.cc");
						args = new Object[] { options.ToAddresses, options.CCAddresses, subject };
					}
					else
					{
						style = rSet.GetString("history.status.smtp");
						args = new Object[] { options.ToAddresses, subject };
					}
				}
				else if (destName == "CrystalEnterprise.Ftp")
				{
					FtpOptions options = new FtpOptions(destOptions);
					style = rSet.GetString("history.status.ftp");
					FtpDestFiles filenames = options.DestinationFiles;
					// Only the first configured destination file is described, read with index 1.
					String filename = filenames[1];
					String[] path_name = SplitPathFilename(filename);
					// A configured path ending in a separator has an empty name part, so the name
					// is taken from the instance's first file.
					if (path_name[1].Length == 0 && iObj.Files.Count > 0)
						path_name[1] = SplitPathFilename(iObj.Files[1].Name)[1];
					// Placeholders are filled only once the instance is no longer Pending; a
					// pending instance shows the configured template as it is.
					if (iObj.SchedulingInfo.Status != CeScheduleStatus.Pending)
					{
						path_name[1] = FillFileNamePlaceHolders(path_name[1], iObj, request);
						path_name[1] = FillFileExtPlaceHolder(path_name[1], iObj);
					}
					// The argument order (file name, directory, server) must match the
					// placeholders in the "history.status.ftp" resource.
					args = new object[] { path_name[1], path_name[0], options.ServerName };
				}
				else if (destName == "CrystalEnterprise.DiskUnmanaged")
				{
					DiskUnmanagedOptions options = new DiskUnmanagedOptions(destOptions);
					style = rSet.GetString("history.status.udisk");
					DiskUnmanagedDestFiles filenames = options.DestinationFiles;
					// With no configured files, the default unmanaged-disk text is returned at
					// once and String.Format is skipped.
					if (filenames.Count == 0)
					{
						value = rSet.GetString("history.status.defaultUdisk");
						return value;
					}
					String[] path_name = SplitPathFilename(filenames[1]);
					if (path_name[1].Length == 0 && iObj.Files.Count > 0)
						path_name[1] = SplitPathFilename(iObj.Files[1].Name)[1];
					if (iObj.SchedulingInfo.Status != CeScheduleStatus.Pending)
					{
						path_name[1] = FillFileNamePlaceHolders(path_name[1], iObj, request);
						path_name[1] = FillFileExtPlaceHolder(path_name[1], iObj);
					}
					args = new object[] { path_name[1], path_name[0] };
				}
				else if (destName == "CrystalEnterprise.Managed")
				{
					BusinessObjects.Enterprise.Dest.ManagedOptions options = new BusinessObjects.Enterprise.Dest.ManagedOptions(destOptions);
					// The default text is used only when CreateNewObject and InstanceAsParent are
					// both set; every other combination reads as inbox.
					if (options.CreateNewObject && options.InstanceAsParent)
						value = rSet.GetString("history.status.default");
					else
						value = rSet.GetString("history.status.inbox");
				}
				else
				{
					value = rSet.GetString("history.status.unknownDest");
				}
			}
			catch (Exception e)
			{
				value = rSet.GetString("history.status.unknownDest");
				args = null;
			}

			if (args != null)
				value = String.Format(style, args);

			return value;
		}

		/// <summary>
		/// Splits at the last "/" or "\" and returns {directory, name}. Examples: "C:\out\r.pdf"
		/// gives {"C:\out", "r.pdf"}, "r.pdf" gives {"", "r.pdf"}, and "dir/" gives {"dir", ""}.
		/// </summary>
		protected string[] SplitPathFilename(string fullPath)
		{
			string name = "";
			string path = "";

			int i = Math.Max(fullPath.LastIndexOf("/"), fullPath.LastIndexOf("\\"));
			if (i == -1)
			{
				name = fullPath;
			}
			else
			{
				name = fullPath.Substring(i + 1);
				path = fullPath.Substring(0, i);
			}

			string[] retStr = new string[2];
			retStr[0] = path;
			retStr[1] = name;

			return retStr;
		}

		/// <summary>
		/// Returns "" for any value outside the seven listed days.
		/// </summary>
		protected string GetWeekDay(CeDayOfWeek dayOfWeek)
		{
			String value = "";
			switch (dayOfWeek)
			{
				case CeDayOfWeek.dayOfWeekMonday: value = rSet.GetString("schedule.runtime.monday"); break;
				case CeDayOfWeek.dayOfWeekTuesday: value = rSet.GetString("schedule.runtime.tuesday"); break;
				case CeDayOfWeek.dayOfWeekWednesday: value = rSet.GetString("schedule.runtime.wednesday"); break;
				case CeDayOfWeek.dayOfWeekThursday: value = rSet.GetString("schedule.runtime.thursday"); break;
				case CeDayOfWeek.dayOfWeekFriday: value = rSet.GetString("schedule.runtime.friday"); break;
				case CeDayOfWeek.dayOfWeekSaturday: value = rSet.GetString("schedule.runtime.saturday"); break;
				case CeDayOfWeek.dayOfWeekSunday: value = rSet.GetString("schedule.runtime.sunday"); break;
			}
			return value;
		}

		/// <summary>
		/// The first run day decides the layout. A week number of 0 or less gives the weekly text
		/// followed by every day name joined by "," (for example "…Monday,Wednesday"). Otherwise
		/// only the first day and its week number are formatted. Needs at least one run day and a
		/// non-null locale.
		/// </summary>
		protected string GetCalScheduleString(SchedulingInfo scinfo, CalendarDays runDays, ActionResourceSet rSet, HttpRequest request)
		{
			String value = "";
			String timezone_str = String.Empty;

			GregorianCalendar calendar = new GregorianCalendar();
			CalendarDay calDay = runDays[1];
			DateTimeFormatInfo dateInfo = locale.DateTimeFormat;

			object[] args = null;

			// not "week number"
			if (calDay.WeekNumber <= 0)
			{
				value = rSet.GetString("history.status.weekly");
				for (int i = 1; i < runDays.Count + 1; i++)
				{
					calDay = runDays[i];
					CeDayOfWeek week_day = calDay.DayOfWeek;
					String day = GetWeekDay(week_day);
					if (i > 1) value += ",";
					value += day;
				}
			}
			else // days with week number
			{
				value = rSet.GetString("history.status.nthDayOfXWeek");
				String weekDay = GetWeekDay(calDay.DayOfWeek);
				args = new object[] { weekDay, calDay.WeekNumber };
				value = string.Format(value, args);
			}
			return value;
		}

		public void AddRecurrence(IList result, InfoObject iObj, HttpRequest request)
		{
			SchedulingInfo sch_info = iObj.SchedulingInfo;
			// The locale found here is stored in the field, so later calls and
			// GetCalScheduleString reuse it.
			if (locale == null)
			{
				EnterpriseSession es = ActionHelper.GetEnterpriseSession(request);
				locale = ActionHelper.GetLocale(request, es);
			}

			ActionResourceSet rSet = Utility.GetResourceSet(locale);

			String type = "";
			String intervalStr = "";
			int hours, minutes, days, months, nthday;
			object[] args = null;

			switch (sch_info.Type)
			{
				case CeScheduleType.once:
					type = rSet.GetString("history.status.once");
					break;
				case CeScheduleType.minutes:
					hours = sch_info.IntervalHours;
					minutes = sch_info.IntervalMinutes;
					days = 0;
					// Intervals of a day or more are split up; integer division already truncates,
					// so 50 hours gives days 2 and hours 2.
					if (hours >= 24)
					{
						days = (int)Math.Floor((double)(sch_info.IntervalHours / 24));
						hours = hours % 24;
					}
					intervalStr = rSet.GetString("history.status.every");
					args = new object[] { days, hours, minutes };
					break;
				case CeScheduleType.daily:
					days = sch_info.IntervalDays;
					intervalStr = rSet.GetString("history.status.eachDay");
					args = new object[] { days };
					break;
				case CeScheduleType.weekly:
					type = rSet.GetString("history.status.eachWeek");
					break;
				case CeScheduleType.monthly:
					months = sch_info.IntervalMonths;
					intervalStr = rSet.GetString("history.status.months");
					args = new object[] { months };
					break;
				case CeScheduleType.firstWeekdayOfMonth:
					type = rSet.GetString("history.status.1MonOfMonth");
					break;
				case CeScheduleType.lastDayOfMonth:
					type = rSet.GetString("history.status.lastOfMonth");
					break;
				case CeScheduleType.nthDayOfMonth:
					nthday = sch_info.IntervalNthDay;
					intervalStr = rSet.GetString("history.status.dayOfMonth");
					args = new object[] { nthday };
					break;
				case CeScheduleType.nthDayOfWeek:
					CalendarDays current_calendarrundays = sch_info.CalendarRunDays;
					type = GetCalScheduleString(sch_info, current_calendarrundays, rSet, request);
					break;
				case CeScheduleType.calendar:
					// If the template query fails or finds nothing, the name stays "" but the
					// calendar entry is still added.
					int templateId = sch_info.CalendarTemplate;
					String template_name = "";
					ITraversalLogic traversal = TraversalLogic.GetInstance();
					try
					{
						Query q = new Query(
							"SI_NAME, SI_DESCRIPTION, SI_TEMPLATE_DAYS",
							"CI_SYSTEMOBJECTS",
							"SI_ID = " + templateId,
							null /* No Order By */
						);
						CrystalDecisions.Enterprise.InfoObjects iObjs = traversal.GetInfoObjects(infoStore, q);
						if (iObjs.Count > 0)
						{
							CrystalDecisions.Enterprise.InfoObject obj = iObjs[1];
							template_name = obj.Title;
							// Keeps the template object so callers can read it through
							// CalendarTemplate after this method returns.
							this.CalendarTemplate = obj;
						}
					}
					catch (Exception e) { }
					intervalStr = rSet.GetString("history.status.calendar");
					args = new object[] { template_name };
					break;
			}

			// Interval cases format intervalStr with their args. The other cases use type
			// directly, and a type left empty (for example an unlisted schedule type) adds no
			// entry.
			if (args != null)
				type = String.Format(intervalStr, args);
			if (type != string.Empty)
				result.Add(new LabelValuePair("history.status.recurrenceType", type));
		}

		public void AddFailedOnComponent(IList result, InfoObject iObj)
		{
			CrystalDecisions.Enterprise.Property prop = null;
			try
			{
				// As in AddMachineUsedInfo, a failed lookup adds the property with value true
				// before it is read again below.
				prop = iObj.SchedulingInfo.Properties[WebutilConstants.SI_FAIL_ON_A_COMPONENT];
			}
			catch (Exception e)
			{
				if (prop == null)
					iObj.SchedulingInfo.Properties.Add(WebutilConstants.SI_FAIL_ON_A_COMPONENT, true);
			}

			// Defaults to true, so a missing SI_FAIL_ON_A_COMPONENT property is reported as "yes".
			// The value added is a resource key of the KEY type.
			bool is_chain = Convert.ToBoolean(Boolean.TrueString);
			CrystalDecisions.Enterprise.Property chain = iObj.SchedulingInfo.Properties[WebutilConstants.SI_FAIL_ON_A_COMPONENT];
			if (chain != null)
				is_chain = Convert.ToBoolean(chain.Value);

			result.Add(new LabelValuePair("history.status.failoncomponent", is_chain ? "history.status.yes" : "history.status.no", LabelValuePair.KEY));
		}

		/// <summary>
		/// Set only by AddRecurrence for calendar schedules whose template is found; otherwise it
		/// keeps its earlier value, null at first.
		/// </summary>
		public InfoObject CalendarTemplate
		{
			get { return calTemplate; }
			set { calTemplate = value; }
		}
		private InfoObject calTemplate;
		private CultureInfo locale;
		private string RESOURCE_BUNDLE;
		private TimeZone timeZone;

		private InfoStore infoStore;

	}

}
