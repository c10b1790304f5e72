using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config.Base;
using CALBEREL.Atlas.Visualization;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [ATVisualActionType(ActionType = ATVisualActionTypes.ModifyContainer, ActionAuthorizationLevel = default(ATVisualActionAuthorizationLevels), IsContainerAction = true)] // Muss verändert werden wenn die Aktion auf eine Aktion Container angewendet wird.
    internal class ActionConferencingDiagnostic : ActionLineDiagnostic
    {
        internal ActionConferencingDiagnostic()
            : base()
        {
        }

        public override string ActionID
        {
            get { return "Conferencing.Settings.ActionConferencingDiagnostic "; }
        }


        /// <summary>
        /// Das hier ist keine sichtbare Aktion => deshalb keinen DisplayName
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Führt die Diagnose-Aktion für die Konferenzleitung aus.
        /// </summary>
        /// <param name="a_containerID">ID des Containers.</param>
        /// <param name="a_objectID">Objekt-ID.</param>
        /// <param name="a_param">Container.</param>
        public override IATVisualActionResult Execute(string a_containerID, string a_objectID, IATVisualParamObject a_param)
        {
            // The object ID from the caller is ignored; the diagnostic always targets the
            // conferencing line's Guid, or the empty Guid as in GetParameter when there is none.
            return base.Execute(a_containerID, (CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine?.Guid ?? ATGuid.Empty).ToString(), a_param);
        }

        public override ATVisualActionInfo GetActionInfo(string a_objectID, string a_objectType, object a_objectInfo)
        {
            ATVisualActionInfo actionInfo = new ATVisualActionInfo(ActionID, DisplayName);
            // Marks the action as hidden, which fits the empty display name.
            actionInfo.AddProperty("Hidden", true);
            return actionInfo;
        }

        /// <summary>
        /// Liefert die Container für diese Aktion.
        /// </summary>
        /// <param name="a_containerID">ID des Containers.</param>
        /// <param name="a_objectID">Objekt-ID.</param>
        public override IATVisualParamObject GetParameter(string a_containerID, string a_objectID)
        {
            ATTPBXLineObjectSerial con = null;
            // Without a conferencing line, the empty Guid is passed so the base action still gets
            // an object ID.
            if ((con = CALBEREL.Atlas.Config.Base.Telephony.ConferencingLine) != null) return base.GetParameter(a_containerID, con.Guid.ToString());
            else return base.GetParameter(a_containerID, ATGuid.Empty.ToString());
        }
    }

}
