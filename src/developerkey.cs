namespace BelveDex
{
    /// <summary>
    /// The key is static and writable, so any code can read or replace it at runtime.
    /// </summary>
    public static class DeveloperKey
    {
        public static string Key = "YOUR_YOUTUBE_API_KEY";
    }
}
