/*
 * Lists the PBX objects of the telephony configuration as visual resources for the log explorer
 * and looks up single ones by Guid. GetPBXContextList and GetResource both query the PBX manager
 * from the telephony config manager and build every resource through CreateAVResource, which
 * attaches the name, log path and a readable log mode. The log mode table and the log container
 * Guid are fetched on first use and cached in fields for the life of the instance.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Config;
using CALBEREL.Atlas.Visualization.Config.Log;
using CALBEREL.Atlas.Telephony.Config;
using System;
using System.Collections;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	#region Zugriff auf die Telephonie-Daten
	/// <summary>
	/// Klasse zum Zugriff auf die Telephonieklasse zum Anzeigen im LogExplorer 
	/// </summary>
	internal class CTILogExplorer : ICFGCTILogExplorer
	{
		/// <summary>
		/// Maps a PBX object's LogMode to display text; null until the first CreateAVResource call.
		/// </summary>
		private Hashtable m_logModeList = null;
		/// <summary>
		/// The empty Guid means not fetched yet; GetTelephonyLogContainerGuid fills it on first
		/// call.
		/// </summary>
		private ATGuid m_TelephonyLogContainerGuid = ATGuid.EmptyGuid();

		/// <summary>
		/// Instanz erstellen
		/// </summary>
		public CTILogExplorer()
			: base()
		{
		}

        private ATVisualResource CreateAVResource(ATTPBXObjectSerial a_pbxObject)
        {
            string pbxLogMode = "";

            // The table is loaded on first use only, and later calls reuse it without refreshing.
            if (this.m_logModeList == null)
            {
                IATTPBXManager pbxManager = GetPBXManager();
                if (pbxManager != null)
                {
                    ArrayList pbxErrorList = new ArrayList();
                    this.m_logModeList = pbxManager.PBXLogModeList(ref pbxErrorList);
                }
            }

            // A log mode missing from the table leaves pbxLogMode as an empty string.
            if (this.m_logModeList.ContainsKey(a_pbxObject.LogMode) == true)
            {
                pbxLogMode = (String)this.m_logModeList[a_pbxObject.LogMode];
            }
            // Each resource is placed under the log container Guid and typed "Log.PBX", the same
            // type string GetResource checks for.
            ATVisualResource visResource = new ATVisualResource(a_pbxObject.Name, a_pbxObject.Description,
                this.GetTelephonyLogContainerGuid().ToString(),
                a_pbxObject.Guid.ToString(), "Log.PBX", ActionManagerCTILog.Instance,null);
            visResource.ObjectData = new CFGPBXData(a_pbxObject.Name, a_pbxObject.LogPath, pbxLogMode);
            return visResource;
        }

		/// <summary>
		/// Liefert die TelephonyLogContainerGuid
		/// </summary>
		/// <returns>die Guid</returns>
		private ATGuid GetTelephonyLogContainerGuid()
		{
			// If the container's Guid were itself empty, it would be fetched again on every call.
			if (this.m_TelephonyLogContainerGuid.IsEmptyGuid == true)
			{
				IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();
				this.m_TelephonyLogContainerGuid = configManager.TelephonyLogContainer.ObjectGuid;
			}
			return this.m_TelephonyLogContainerGuid;
		}

		/// <summary>
		/// Liefert den PBXManager
		/// </summary>
		/// <returns>der PBXManager</returns>
		private IATTPBXManager GetPBXManager()
		{
			IATTConfigManager configManager = ConfigVisTelephonyServices.GetTelephonyConfigManager();

            return configManager.PBXManager;
		}

		/// <summary>
		/// Liefert die gesamte PBXContextList
		/// </summary>
		/// <returns>die pbxContextList</returns>
		public IATVisualResourceContainer GetPBXContextList()
		{

            // Both switches are read once per call and decide below which PBX types are listed.
            bool licCt50 = ATInstallation.HasFeature(ATInstallationFeatures.CT50_Addon);
            bool enabledMC = ATConfigFile.MobileControlConfigurationEnabled;

			ATVisualResourceContainer visContainer = new ATVisualTransportContainer();

            IATTPBXManager pbxManager = GetPBXManager();
            if (pbxManager != null)
            {
                ArrayList pbxObjectList = pbxManager.Query(ATTPBXQueryParam.CONFIG_PBX_QRY_ALL, String.Empty);
                foreach (ATTPBXObjectSerial pbxObject in pbxObjectList)
                {
                    // Elion contexts are listed only when mobile control configuration is enabled,
                    // and ContextAll and CT50 contexts only with the CT50 add-on feature; all
                    // other types are always listed.
                    if (pbxObject.PBXType == ATTPBXType.PBX_TYPE_ELION_CONTEXT)
                    {
                        if (enabledMC == false) continue;
                    }
                    if (pbxObject.PBXType == ATTPBXType.PBX_TYPE_CONTEXTALL || pbxObject.PBXType == ATTPBXType.PBX_CONTEXT_CT50)
                    {
                        if (licCt50==false) continue;  //ohne CT50 die Hinweis CT50-Contexte ausblenden
                    }
                    visContainer.AddChildResource(CreateAVResource(pbxObject)); //der CTIContext (nicht der CTISrv)
                }
            }
			
			return visContainer;
		}

		/// <summary>
		/// Liefert den entsprechenden Visuellen Context
		/// </summary>
		/// <param name="a_objectID">die ContextGuid</param>
		/// <param name="a_objectType">der Objecttyp</param>
		/// <returns>der entsprechende CTT-Context</returns>
		public IATVisualObject GetResource(string a_objectID, string a_objectType)
		{
            // Any other object type returns null.
            if (a_objectType == "Log.PBX")
            {
                IATTPBXManager pbxManager = GetPBXManager();
                if (pbxManager != null)
                {
                    ArrayList pbxObjectList = pbxManager.Query(ATTPBXQueryParam.CONFIG_PBX_QRY_BY_GUID, a_objectID);
                    IEnumerator myEnum = pbxObjectList.GetEnumerator();
                    // Only the first query result is used; an empty result falls through to null.
                    if (myEnum.MoveNext())
                    {
                        //es darf genau 1 Eintrag sein
                        ATTPBXObjectSerial pbxObject = (ATTPBXObjectSerial)myEnum.Current;
                        return CreateAVResource(pbxObject);
                    }
                }
		    }
		    return null;
		}
	}
	#endregion
}
