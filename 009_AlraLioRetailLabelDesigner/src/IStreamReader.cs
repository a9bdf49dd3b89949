namespace AlraLio.Retail.LabelDesigner
{
    /// <summary>
    /// A text reader opened by IFile. Nothing in the tree reads through it yet, so it has no members.
    /// </summary>
    public interface IStreamReader
    {
    }
}
