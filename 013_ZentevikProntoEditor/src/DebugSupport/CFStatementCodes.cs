namespace DebugSupport
{
    /// <summary>Control flow statement codes of a CF action list (S_CFCONTROLFLOW).</summary>
    public enum enumAction
    {
        ACT_IF_THEN = 1,
        ACT_END_IF = 2
    }

    /// <summary>IO statement codes (S_CFIOCOMMAND.IOStatementType).</summary>
    public enum enumControlType
    {
        CF_IO_COMMAND = 1,
        CF_IO_COMMAND_RESTRICTED = 2,
        CF_IO_COMMAND_RESTRICTED_TOGGLE = 3
    }

    /// <summary>Boolean as written in CF records.</summary>
    public enum enumBool
    {
        CFFALSE = 0,
        CFTRUE = 1
    }
}
