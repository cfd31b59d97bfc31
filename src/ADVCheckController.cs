/// <summary>
/// Starts a story from the story list. The story player is not part of this code: starting marks
/// the story read.
/// </summary>
public class ADVCheckController : SimpleSingleton<ADVCheckController>
{
    public void StartADV(Models.MasterData_Adv advData)
    {
        PlayerPrefsHelper.SetADVRead(advData);
    }
}
