// A using directive cannot bring in a nested namespace: the files name these two
// as `StateMachine.States.X` and `ATTConfigPBX.FreeSwitch` beside plain namespace imports.
global using StateMachine = CALBEREL.Atlas.Satellite.StateMachine;
global using ATTConfigPBX = CALBEREL.Atlas.Telephony.Config.ATTConfigPBX;
