namespace MimeTor.Util
{
    /// <summary>
    /// The platform's launcher of other apps, got from DependencyService.
    /// </summary>
    public interface IAppHandler
    {
        void LaunchApp(string url);
    }
}
