/*
 * Kinds of visual action, read from the ActionType of an action's ATVisualActionType attribute.
 */
namespace CALBEREL.Atlas.Visualization
{
    /// <summary>
    /// Kind of a visual action, given by its ATVisualActionType attribute.
    /// </summary>
    public enum ATVisualActionTypes
    {
        /// <summary>
        /// None is 0, so an attribute that never sets ActionType reports None.
        /// </summary>
        None = 0,
        /// <summary>
        /// From here the values count up by one in declaration order (ActionGetVarTable is 1,
        /// ActionLock 2), so inserting or moving a member changes the value of every later member.
        /// </summary>
        ActionGetVarTable,
        ActionLock,
        ActionTypeContainerNew,
        ActionTypeDialParamProperty,
        ActionTypeExecuteComplexOperation,
        ActionUnlock,
        ActivationAction,
        AdministratorAction,
        CallCommand,
        CFGFMCConfigurationActivateFMC,
        CFGFMCConfigurationClearFMC,
        CFGFMCUserState,
        CFGMobileControlDeviceUnlockMultiple,
        ClientOnly,
        Collabel,
        Container,
        ContainerAction,
        CreateNew,
        Delete,
        /// <summary>
        /// EDIT and Edit are separate members with separate values, since C# names are
        /// case-sensitive.
        /// </summary>
        EDIT,
        Edit,
        EXECUTE,
        LongTerm,
        Modify,
        ModifyContainer,
        New,
        NewAction,
        ObjectDisplayAction,
        ObjectEditAction,
        ObjectSerialGet,
        ObjectSerialProperties,
        OpenObject,
        Properties,
        PropertySheets,
        Refresh,
        Selection,
        Send,
        Show,
        Status,
        Touch,
        TypeNormalAsync,
        VarConfigQuery
    }
}
