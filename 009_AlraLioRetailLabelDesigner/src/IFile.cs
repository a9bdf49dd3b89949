namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// Opens text files, so that file reading can be replaced in tests.
    /// </summary>
    public interface IFile
    {
        IStreamReader OpenText(string name);
    }
}
