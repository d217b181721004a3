namespace IInterOp
{
    /// <summary>
    /// How the user of the session logged on, as the single sign-on service tells it. It lives
    /// here, beside IRenriLix.getLogonMode, because the scripts compile against this assembly
    /// alone, and IInterOp.dll (whose VallaNia takes a Log) builds on this one.
    /// </summary>
    public enum LogonMode
    {
        Unknown = 0,
        Password = 1,
        SmartCard = 2
    }
}
