/// <summary>
/// The orb shop dialog. Whoever shows orbs listens to OnShopActionFinished, raised when the dialog
/// closes after the player's shopping.
/// </summary>
public class DialogShopController : ADialog
{
    public event System.Action OnShopActionFinished;

    public void OpenDialog()
    {
        Open();
    }

    public override void Close()
    {
        base.Close();
        if (OnShopActionFinished != null)
        {
            OnShopActionFinished();
        }
    }
}
