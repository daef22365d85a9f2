namespace MimeTor.Manager
{
    /// <summary>
    /// The app's one popup manager, held by App.popupManagerInstance.
    /// </summary>
    public class PopupManager
    {
    }
}
