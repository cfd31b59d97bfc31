/// <summary>
/// The login bonus sheet of a player back after a long absence; it works as the normal one.
/// </summary>
public class LoginBonusComebackContainer : LoginBonusNomalContainer
{
}
