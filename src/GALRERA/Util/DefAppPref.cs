namespace GALRERA.Util
{
    /// <summary>
    /// Defaults of the app's preferences, for when none has been stored.
    /// </summary>
    public static class DefAppPref
    {
        public const bool Online = true;
    }
}
