namespace ZenreMex.DataBase
{
    /// <summary>
    /// The platform's hold on the database file: on a damaged database the app deletes the file and
    /// quits, to start clean next time.
    /// </summary>
    public interface ISqLite
    {
        void DropDataBaseFileAndExit();
    }
}
