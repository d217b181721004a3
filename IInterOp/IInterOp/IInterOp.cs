namespace IInterOp;

/// <summary>
/// What the single sign-on service tells a session (VallaNia is its client).
/// </summary>
public interface IInterOp
{
	LogonMode getLogonMode();
}
